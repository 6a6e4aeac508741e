using System;
using System.IO;

namespace Ixvira.SmartRevit.Utils
{
    public static class IOUtils
    {
        /// <summary>
        /// False for an empty path and for a path that cannot be checked.
        /// </summary>
        public static bool FileExists(string path)
        {
            try
            {
                return !String.IsNullOrWhiteSpace(path) && File.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the file when it is there, read-only files included. A missing file or a
        /// failed delete is ignored.
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }
    }
}
