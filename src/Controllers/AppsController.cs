/*
 * Static helpers around installed apps: ReloadInstalledApps clears InstalledAppsModel.LoadedApps
 * and has the shared InstalledAppReader fill it again, while the other methods read values from
 * app config XML, the registry or loaded assemblies.
 */
using System;
using System.Windows.Interop;
using System.Windows.Controls;
using Microsoft.Win32;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Controllers.RegisterApp;
using System.Reflection;

namespace Ixvira.SmartRevit.Controllers
{
    class AppsController
    {
        #region Properties
        public static int duplicateFactor = 1;
        static IInstaledAppsReader _installedAppReder;
        internal static IInstaledAppsReader InstalledAppReader
        {
            get
            {
                return _installedAppReder;
            }
            set
            {
                _installedAppReder = value;
            }
        }
        #endregion

        #region Controllers

        /// <summary>
        /// Clearing comes first, so with no reader set the list stays empty; a swallowed exception
        /// can leave it partly loaded.
        /// </summary>
        internal static void ReloadInstalledApps()
        {
            try
            {
                InstalledAppsModel.LoadedApps.Clear();
                LoadInstalledAppsModel();
            }
            catch
            {

            }
        }

        static void LoadInstalledAppsModel()
        {
            if (InstalledAppReader != null)
            {
                InstalledAppReader.LoadInstalledAppsModel();
            }
        }

        /// <summary>
        /// Removes every "AppConfig.xml" from the path and appends the icon name:
        /// C:\Apps\A\AppConfig.xml with icon.png gives C:\Apps\A\icon.png.
        /// </summary>
        static String RetrieveIconLocation(String AppConfigLocation, String IconFileName)
        {
            if (IconFileName == "") return "";

            return AppConfigLocation.Replace("AppConfig.xml", "") + IconFileName;
        }

        /// <summary>
        /// Reads forward to the first element of that name and leaves the reader past it, so
        /// successive calls must follow document order; not found gives "".
        /// </summary>
        public static String RetrieveXmlElementValue(System.Xml.XmlReader AppConfigReader, String ElementName)
        {
            if (AppConfigReader != null)
            {
                while (AppConfigReader.Read())
                {
                    if (AppConfigReader.NodeType == System.Xml.XmlNodeType.Element && AppConfigReader.Name == ElementName)
                    {
                        return AppConfigReader.ReadElementContentAsString();
                    }
                }
            }
            return "";
        }

        public static Assembly LoadAssembly(string AssemblyLocation)
        {
            return Assembly.LoadFrom(AssemblyLocation);
        }

        /// <summary>
        /// Matches the AssemblyResolve handler signature; returns an already loaded assembly whose
        /// full name equals the requested one exactly, or null.
        /// </summary>
        private static System.Reflection.Assembly CheckLoaded(System.Object sender, System.ResolveEventArgs args)
        {
            // Check for already loaded Assembly

            // Get all Assemblies in Current Domain.
            foreach (System.Reflection.Assembly ThisAssembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                // identify our Loaded Assembly
                if (ThisAssembly.FullName.Equals(args.Name))
                {
                    return ThisAssembly;
                }
            }
            return null;
        }

        /// <summary>
        /// A null key or missing value throws inside the try, giving "".
        /// </summary>
        static String RetrieveRegisterValue(RegistryKey RegisterKey, String ValueName)
        {
            String RegisterValue = "";

            try
            {
                RegisterValue = RegisterKey.GetValue(ValueName).ToString();
            }
            catch { }

            return RegisterValue;
        }


        #endregion
    }
}
