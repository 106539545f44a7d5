using System;
using System.IO;

namespace rsk.Executors
{
    /// <summary>
    /// Paths of MAX_PATH (260) characters or more are opened on Windows only with the long-path
    /// prefix; shorter paths, and every path elsewhere, stay as they are.
    /// </summary>
    public static class LongPathHelper
    {
        public const string LongPathPrefix = @"\\?\";

        private const int MaxPath = 260;

        public static string GetCompatibleLongOrShortPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < MaxPath || path.StartsWith(LongPathPrefix) || !OperatingSystem.IsWindows())
                return path;
            return LongPathPrefix + Path.GetFullPath(path);
        }
    }
}
