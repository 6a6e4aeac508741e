using System;
using System.IO;

namespace Ixvira.SmartRevit.Utils
{
    public static class InputOutputUtils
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
    }
}
