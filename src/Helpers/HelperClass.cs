using System;
using System.Reflection;
using System.IO;

namespace Ixvira.SmartRevit.Helpers
{
    class HelperClass
    {
        private static Uri furlAssemblyPath;
        private static Uri durlInstallFolder;

        /// <summary>
        /// Gets the AssemblyPath
        /// </summary>
        /// <returns></returns>
        internal static Uri GetAssemblyPath()
        {
            // Recomputed on every call and cached for GetInstallLocation.
            furlAssemblyPath = new Uri(Assembly.GetExecutingAssembly().Location);
            return furlAssemblyPath;
        }

        /// <summary>
        /// Gets the install location
        /// </summary>
        /// <returns></returns>
        internal static Uri GetInstallLocation()
        {
            if (furlAssemblyPath == null)
                GetAssemblyPath();

            // The trailing backslash matters. new Uri(base, relative) replaces the last segment
            // unless the base ends in a separator. With it, "Config\x.xml" lands inside this
            // folder; without it, the file lands beside the folder.
            durlInstallFolder = new Uri(Path.GetDirectoryName(furlAssemblyPath.LocalPath) + "\\");
            return durlInstallFolder;
        }

        /// <summary>
        /// Copies a file. If the folder structure
        /// does not exist, creates it.
        /// </summary>
        /// <param name="OriginalFile"></param>
        /// <param name="NewFile"></param>
        internal static void CopyFile(Uri OriginalFile, Uri NewFile)
        {
            string NewFileDirectory = System.IO.Path.GetDirectoryName(NewFile.LocalPath);
            if (!Directory.Exists(NewFileDirectory))
                Directory.CreateDirectory(NewFileDirectory);

            // Without the overwrite flag, File.Copy throws if the target file already exists.
            File.Copy(OriginalFile.LocalPath, NewFile.LocalPath);
        }
    }
}
