/*
 * Reads file-association strings for an extension, such as the open command or executable, through
 * the Shlwapi AssocQueryString function. The two enums mirror its native flag and string-kind
 * values.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace BELRORA.Helpers
{
    public static class CRegistryHelper
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// Uses the two-call pattern. The first call passes a null buffer so length receives the
        /// required size in characters, which the function signals with S_FALSE (1). The second
        /// call fills a buffer of that size and must return S_OK (0). Any other result throws
        /// InvalidOperationException.
        /// </summary>
        public static string AssocQueryString(AssocStr association, string extension)
        {
            uint length = 0;
            uint ret = AssocQueryString(AssocF.None, association, extension, null, null, ref length);
            if (ret != 1)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            var sb = new StringBuilder((int)length); 
            ret = AssocQueryString(AssocF.None, association, extension, null, sb, ref length);
            if (ret != 0)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Flags can be combined; Init_ByExeName and Open_ByExeName share the value 0x2.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            None = 0,
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
            Init_IgnoreUnknown = 0x400,
            Init_Fixed_ProgId = 0x800,
            Is_Protocol = 0x1000,
            Init_For_File = 0x2000
        }

        /// <summary>
        /// Numbering starts at 1 to match the native values; Max marks the end of the range rather
        /// than a queryable string.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
            DropTarget,
            DelegateExecute,
            Supported_Uri_Protocols,
            ProgID,
            AppID,
            AppPublisher,
            AppIconReference,
            Max
        }
    }
}
