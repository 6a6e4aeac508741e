/*
 * Keeps a persisted list of app GUIDs whose older installed versions are to be deleted after a
 * newer version has been installed. A single shared instance is loaded lazily from an XML file in
 * the dock tools folder for the current Revit version, and every change to the list is saved back
 * to that file. ClearOlderAppVersions looks each listed GUID up among the installed apps, removes
 * that app's older version folders, then empties the list and saves it. All failures are
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Microsoft.Win32;
using System.IO;
using Ac.Dock.AppRemover.Controllers;
using Ac.Dock.AppRemover.Utils;

namespace Ixvira.SmartRevit.Controllers.UpdateApp
{
    public class DelayedClearOlderAppVersionsController
    {
        // Singleton instance
        private static DelayedClearOlderAppVersionsController _singletonInstance;

        /// <summary>
        /// Public so the XML serializer writes and restores it; holds GUID strings.
        /// </summary>
        public List<string> AppsToClearOlderAfterInstall = new List<string>();

        public static DelayedClearOlderAppVersionsController DelayedAppsForUpdate
        {
            get
            {
                if (_singletonInstance == null)
                {
                    // Created lazily from disk on first use; there is no locking.
                    _singletonInstance = DelayedClearOlderAppVersionsController.Load();
                }
                return _singletonInstance;
            }
        }


        public bool IsAppMarkedForUpdate(string appGuid)
        {
            // Exact, case-sensitive string comparison with the stored GUID text.
            return AppsToClearOlderAfterInstall.Any(x => x == appGuid);
        }

        public bool IsAppInstalledAndMarkedForUninstall(string appGuid)
        {
            // Answers the same way as IsAppMarkedForUpdate.
            return IsAppMarkedForUpdate(appGuid);
        }

        public void MarkAppForClearOlderAfterInstall(string appGuid)
        {
            try
            {
                // Duplicates are ignored, and the file is written only when the list actually
                // changes.
                if (!AppsToClearOlderAfterInstall.Contains(appGuid))
                {
                    AppsToClearOlderAfterInstall.Add(appGuid);
                    Save();
                }
            }
            catch { }
        }

        public void Save()
        {            
            try
            {
                // The file sits in <install root>\<FolderDockTools>\<current Revit version>, the
                // same path Load reads; a failed write is swallowed, leaving the change only in
                // memory.
                string path = Path.Combine(Path.Combine(SettingsModel.GetRooFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion), "DelayedAppsForClearAfterUpdate.xml");
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                XmlSerializerUtils.SerializeXml(this, path);
            }
            catch { }
        }

        public static DelayedClearOlderAppVersionsController Load()
        {
            string path = Path.Combine(Path.Combine(SettingsModel.GetRooFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion), "DelayedAppsForClearAfterUpdate.xml");

            DelayedClearOlderAppVersionsController controller = null;
            
            try
            {
                controller = XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedClearOlderAppVersionsController), path) as DelayedClearOlderAppVersionsController;
            }
            catch { }

            if (controller == null)
            {
                controller = new DelayedClearOlderAppVersionsController();
            }
            return controller;
        }


        #region Uninstall

        public void ClearOlderAppVersions()
        {
            try
            {
                // Empty list: nothing is loaded and the file is not rewritten.
                if (AppsToClearOlderAfterInstall != null && AppsToClearOlderAfterInstall.Count > 0)
                {
                    List<SmartRevitAppModel> listInstalledApps = AppsController.InstalledAppReader.GetInstalledApps();
                    
                    if (!CollectionUtils.IsNullOrEmptyIList(listInstalledApps))
                    {
                        foreach(var appGuid in AppsToClearOlderAfterInstall)
                        {
                            // GUIDs with no matching installed app are skipped.
                            var app = listInstalledApps.FirstOrDefault(x => x.AppGUID == appGuid);
                            if(app != null)
                            {
                                ClearOlderAppVersions(app);
                            }
                        }
                    }

                    // Clear Apps
                    AppsToClearOlderAfterInstall.Clear();
                    // The list is emptied and saved even when no app matched or the installed list
                    // was empty, so each GUID is processed at most once.
                    Save();
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes older app versions
        /// </summary>
        /// <param name="app"></param>
        private void ClearOlderAppVersions(SmartRevitAppModel app)
        {
            try
            {
                if (app != null && !string.IsNullOrWhiteSpace(app.AppName) && !string.IsNullOrWhiteSpace(app.Version))
                {
                    string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // The root follows the install location setting, ApplicationData by default or
                    // CommonApplicationData when apps go to ProgramData.
                    if(SettingsModel.InstallAppsInProgramData)
                    {
                        appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    }
                    UninstallAppController.GetOlderVersionFoldersAndRemove(appDataFolder, MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion, app.AppName, app.Version, MsiAppInstaller.FolderDockToolsAlternative);

                    // Clear for SmartRevit folders
                    try
                    {
                        // The alternative folder always lives under the user's ApplicationData,
                        // whatever the install setting; for app "Tool" and Revit version "2019"
                        // the folder is "Tool 2019".
                        string directoryToApps = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MsiAppInstaller.FolderDockToolsAlternative, ApplicationControllers.CurrentRevitVersion, app.AppName + " " + ApplicationControllers.CurrentRevitVersion);
                        if (!string.IsNullOrWhiteSpace(directoryToApps) && Directory.Exists(directoryToApps))
                        {
                            // Recursive delete removes the folder and everything in it; failures
                            // are ignored.
                            Directory.Delete(directoryToApps, true);
                        }
                    }
                    catch { }
                }
            }
            catch { }

        }
        #endregion

    }
}
