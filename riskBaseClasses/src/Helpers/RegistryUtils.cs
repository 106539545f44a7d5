/*
 * Finds an extension's program with two lookups in HKEY_CLASSES_ROOT. The extension key's default
 * value names a file type, and that type's shell\open\command default value holds the command
 * line. Only the executable part of that command is kept.
 */
using Microsoft.Win32;

namespace rsk.Helpers
{
    public static class RegistryUtils
    {
        /// <summary>
        /// The program that opens files of the extension (".pth"), from the open command registered
        /// for its file type; empty when none is registered.
        /// </summary>
        public static string GetProgramByExtension(string extension)
        {
            using (RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(extension))
            {
                string fileType = extensionKey == null ? null : extensionKey.GetValue(string.Empty) as string;
                if (string.IsNullOrEmpty(fileType))
                    return string.Empty;
                using (RegistryKey commandKey = Registry.ClassesRoot.OpenSubKey(fileType + @"\shell\open\command"))
                {
                    string command = commandKey == null ? null : commandKey.GetValue(string.Empty) as string;
                    if (string.IsNullOrEmpty(command))
                        return string.Empty;
                    command = command.Trim();
                    // For "\"C:\Program Files\app.exe\" \"%1\"" the text between the first two
                    // quotes gives C:\Program Files\app.exe. An unquoted "app.exe %1" is cut at
                    // its first space, giving app.exe.
                    if (command.StartsWith("\""))
                        return command.Substring(1, command.IndexOf('"', 1) - 1);
                    int space = command.IndexOf(' ');
                    return space < 0 ? command : command.Substring(0, space);
                }
            }
        }
    }
}
