using System.IO;

namespace telrara.Utils
{
    public static class PathHelper
    {
        /// <summary>
        /// The path relative to the folder of the project file; empty while the project has no
        /// file.
        /// </summary>
        public static string GetRelativePath(string projectFileName, string path)
        {
            if (string.IsNullOrEmpty(projectFileName) || string.IsNullOrEmpty(path))
                return string.Empty;
            return Path.GetRelativePath(Path.GetDirectoryName(Path.GetFullPath(projectFileName)), path);
        }

        /// <summary>
        /// The full path of a path relative to a folder.
        /// </summary>
        public static string GetAbsolutePath(string folder, string relativePath)
        {
            return Path.GetFullPath(Path.Combine(folder, relativePath));
        }
    }
}
