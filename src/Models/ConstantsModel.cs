using System;
using Ixvira.SmartRevit.Helpers;

namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// Static fields initialize in the order they are written. icDefaultUserConfig needs
    /// icInstallFolder. If these are moved below their users, the values they provide are still null
    /// when read. RevitVersion and UserConfig are read when asked, so they follow the version
    /// that Start sets after this class may already have been initialised.
    /// </summary>
    internal static class ConstantsModel
    {
        //Program name
        private static string icProgramName = "SmartRevit";
        internal static string ProgramName
        {
            get { return icProgramName; }
        }

        //Company/Autor name
        private static string icManufacturerName = "Ixvira";
        internal static string ManufacturerName
        {
            get { return icManufacturerName; }
        }

        //Revit version of this installation
        internal static string RevitVersion
        {
            get { return ApplicationControllers.CurrentRevitVersion; }
        }

        //Path information
        private static Uri icAssemblyPath = HelperClass.GetAssemblyPath();
        internal static Uri AssemblyPath
        {
            get { return icAssemblyPath; }
        }

        private static Uri icInstallFolder = HelperClass.GetInstallLocation();
        internal static Uri InstallFolder
        {
            get { return icInstallFolder; }
        }

        private static Uri icDefaultUserConfig = new Uri(icInstallFolder, "Config\\DefaultUserConfig.xml");
        internal static Uri DefaultUserConfig
        {
            get { return icDefaultUserConfig; }
        }

        /// <summary>
        /// Each user and each Revit version gets its own file, under
        /// ApplicationData\manufacturer\program\version\UserConfig.xml.
        /// </summary>
        internal static Uri UserConfig
        {
            get { return new Uri(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ManufacturerName + "\\" +
        icProgramName + "\\" + RevitVersion + "\\UserConfig.xml"); }
        }

        //Use this Guid for extensions
        private static Guid icSmartRevitDockGuid = new Guid("{3688F901-5DF7-4251-827B-47976FF5EF5A}");
        /// <summary>
        /// Identifies the dockable pane to Revit. Changing it registers the pane as a different
        /// one.
        /// </summary>
        internal static Guid SmartRevitDockGuid
        {
            get { return icSmartRevitDockGuid; }
        }
    }
}
