/*
 * Keeps a saved list of app GUIDs that are queued for removal, and later removes those apps. One
 * shared instance is loaded lazily from an XML file in the tools folder for the current Revit
 * version. Marking an app adds its GUID and rewrites that file at once. UninstallApps is the
 * second phase: it reads the installed apps, removes each queued app's registry information and
 * then its folders, and finally empties and saves the list and reloads the app view. installedApps
 * is filled only by UninstallApps, so UninstallApp relies on being called from there.
 */
using Ac.Dock.Api.Model.Apps;
using Ac.Dock.AppRemover.Controllers;
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Utils;
using Ac.Mui;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace Ixvira.SmartRevit.Controllers.UninstallApp
{
    /// <summary>
    /// Load can also create separate instances besides the shared one. Each Save writes whichever
    /// instance it is called on to the same file, so the last saver wins.
    /// </summary>
    public class DelayedUninstallController
    {
        #region fields
        /// <summary>
        /// Public, and the whole instance is passed to the XML serializer on Save. Lookups compare
        /// GUIDs with exact, case-sensitive equality, so "ABC" and "abc" count as different apps.
        /// </summary>
        public List<String> AppsToUninstall = new List<string>();
        private static DelayedUninstallController _singletonInstance;
        #endregion

        #region singleton

        /// <summary>
        /// That's the instance of DelayedUninstallController: only this instance (static)
        /// should be used from the whole application.
        /// </summary>
        public static DelayedUninstallController DelayedAppsForUninstall
        {
            get
            {
                // The file is read only on first access. Later reads return the same object, so
                // the file's contents are not read again.
                if (_singletonInstance == null)
                {
                    //Load apps to uninstall from file.
                    _singletonInstance = Load();
                }

                return _singletonInstance;
            }
        }
        #endregion


        #region functions

        /// <summary>
        /// Returns bool (yes/no) is an app marked for uninstall depending on app's GUID.
        /// </summary>
        /// <param name="appGuid"></param>
        /// <returns></returns>
        public bool IsAppMarkedForUninstall(string appGuid)
        {
            return AppsToUninstall.Any(x => x == appGuid);
        }


        /// <summary>
        /// Returns bool (yes/no) is an app marked for uninstall depending on app's GUID.
        /// </summary>
        /// <param name="appGuid"></param>
        /// <returns></returns>
        public bool IsAppInstalledAndMarkedForUninstall(string appGuid)
        {
            // Gives the same answer as IsAppMarkedForUninstall; installed state is not consulted
            // here.
            return IsAppMarkedForUninstall(appGuid);
        }


        /// <summary>
        /// Mark specified app to the list of uninstall, if app is not already there.
        /// </summary>
        /// <param name="appGuid"></param>
        public bool MarkAppForUninstall(string appGuid)
        {
            try
            {
                // An already-marked GUID skips the save and falls through to false. False
                // therefore means the app was already queued, the save failed, or an exception
                // occurred.
                if (!AppsToUninstall.Contains(appGuid))
                {
                    AppsToUninstall.Add(appGuid);

                    //Save the DelayedAppsForUninstall to the file
                    //and if it fails, remove the AppGUID from the list
                    if (Save(true))
                    {
                        return true;

                    }
                    else
                    {
                        // Undoes the Add so the in-memory list matches what the file still holds.
                        // Save has already shown its error dialog because showError was true.
                        AppsToUninstall.RemoveAll(x => x == appGuid);
                    }
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Save the singleton instance of this class to the file
        /// </summary>
        public bool Save(bool showError = false)
        {
            try
            {
                // Save and Load must build the same path: the root install folder, then the Dock
                // tools folder, then the current Revit version. Each Revit version therefore keeps
                // its own queue.
                string folderPath = Path.Combine(SettingsModel.GetRooFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion);
                string filePath = Path.Combine(folderPath, "DelayedAppsForUninstall.xml");

                // Creates the tools and version subfolders when they are missing; CreateDirectory
                // builds every missing level in one call.
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                XmlSerializerUtils.SerializeXml(this, filePath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Missing write rights are reported with a run-as-administrator hint, and other
                // failures show the exception text. With showError false, both cases return false
                // without a dialog.
                if (showError)
                    MessageBoxUtils.ShowErrorMessage(Ac.Mui.Localization.GetString("messageNoRightsToUninstall", "You have no permissions to uninstall applications.\nPlease run Revit as Administrator"));
            }
            catch (Exception e)
            {
                if (showError)
                    MessageBoxUtils.ShowErrorMessage(String.Format(Ac.Mui.Localization.GetString("messageUnexpectedUninstallError", "Unexpected error occurred:\n{0}"), e.Message));
            }

            return false;
        }


        /// <summary>
        /// Load the singleton instance of this class from the file.
        /// If the file does not exist or cannot be read, a new instance is created and returned.
        /// </summary>
        /// <returns></returns>
        public static DelayedUninstallController Load()
        {
            string folderPath = Path.Combine(SettingsModel.GetRooFolderForInstall(Environment.SpecialFolderOption.Create), MsiAppInstaller.FolderDockTools, ApplicationControllers.CurrentRevitVersion);
            string filePath = Path.Combine(folderPath, "DelayedAppsForUninstall.xml");
            DelayedUninstallController deserializedDelayedAppsForUninstall = null;

            try
            {
                // A missing, unreadable or malformed file is swallowed here and treated like an
                // empty queue.
                deserializedDelayedAppsForUninstall = XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), filePath) as DelayedUninstallController;
            }
            catch { }

            if (deserializedDelayedAppsForUninstall == null)
            {
                deserializedDelayedAppsForUninstall = new DelayedUninstallController();
            }

            return deserializedDelayedAppsForUninstall;
        }

        #endregion


        #region uninstaller-related

        /// <summary>
        /// UninstallApps is started after Revit is closed
        /// </summary>
        public void UninstallApps()
        {
            try
            {
                // An empty list skips the installed-app read, the save and the reload.
                if (this.AppsToUninstall != null && this.AppsToUninstall.Count > 0)
                {
                    //load registred apps
                    this.installedApps = AppsController.InstalledAppReader.GetInstalledApps();

                    foreach (string appGuid in this.AppsToUninstall)
                    {
                        // UninstallApp catches and reports its own errors, so one failing app does
                        // not stop the rest.
                        this.UninstallApp(appGuid);
                    }

                    //Clear the list of apps to uninstall
                    AppsToUninstall.Clear();
                    // The queue is emptied whether or not each removal succeeded, so a failed app
                    // is not tried again on a later run. Save runs here without dialogs.
                    Save();

                    //reload myapps
                    ApplicationControllers.ReloadMyAppsFull();
                }
            }
            catch { }
        }

        private List<Models.SmartRevitAppModel> installedApps;

        private void UninstallApp(string appGuid)
        {
            SmartRevitAppModel app = null;

            try
            {
                app = this.installedApps.FirstOrDefault(x => x.AppGUID == appGuid);
                if (app != null)
                {
                    var foldersToDelete = new List<string>();

                    // The setting picks which install location is cleaned. Only folders that
                    // already exist are collected, and nothing is deleted until the registry step
                    // succeeds.
                    if (SettingsModel.InstallAppsInProgramData)
                    {
                        //0.1 take the folders for application (AppsName.Version) in designated folder (so far program data)
                        string appPath_ProgramData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            MsiAppInstaller.FolderDockTools,
                            ApplicationControllers.CurrentRevitVersion,
                            app.AppName);

                        if (Directory.Exists(appPath_ProgramData))
                        {
                            foldersToDelete.Add(appPath_ProgramData);
                        }
                    }
                    else
                    {
                        //0.2  Delete from AppData
                        string appPath_Roaming =
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            MsiAppInstaller.FolderDockTools,
                            ApplicationControllers.CurrentRevitVersion,
                            app.AppName);

                        // Second layout: the alternative tools folder, with the version appended
                        // to the app name. For example, app "BIM Tree" under version "2022" gives
                        // ...\2022\BIM Tree 2022.
                        string appPath_RoamingAlternative = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            MsiAppInstaller.FolderDockToolsAlternative,
                            ApplicationControllers.CurrentRevitVersion,
                           app.AppName + " " + ApplicationControllers.CurrentRevitVersion);

                        if (Directory.Exists(appPath_Roaming))
                            foldersToDelete.Add(appPath_Roaming);

                        if (Directory.Exists(appPath_RoamingAlternative))
                            foldersToDelete.Add(appPath_RoamingAlternative);
                    }

                    //1. Check the apps registry key
                    string errorMessage = String.Empty;
                    // Only probes the apps key. Any returned error text aborts this app before its
                    // registry entries or folders are touched.
                    RegistryUtils.GetAppsRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion, false, ref errorMessage);
                    if (!String.IsNullOrWhiteSpace(errorMessage))
                    {
                        if (!String.IsNullOrWhiteSpace(app.AppName))
                        {
                            MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUninstallError", "Unexpected app's {0} uninstall error occurred:\n{1}"), app.AppName, errorMessage));
                        }
                        else
                        {
                            MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedUninstallError", "Unexpected app uninstall error occurred:\n{0}"), errorMessage));
                        }

                        return;
                    }

                    var uninstaller = new UninstallAppController();
                    var guidList = new List<String>() { app.AppGUID };

                    //remove registry key of the app
                    var listRegistryAppSubKeys = new List<String>() { RegistyConstants.Software, RegistyConstants.Owner, RegistyConstants.LauncherName, RegistyConstants.Apps, app.RevitVersion };

                    // Folders are removed only after the registry entries are deleted
                    // successfully, so a failed registry step leaves the files in place.
                    if (uninstaller.DeleteRegistryInformation(false, SettingsModel.InstallAppsInProgramData, guidList, listRegistryAppSubKeys) == InstallResult.Success)
                    {
                        DeleteFolders(foldersToDelete, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown by DeleteFolders also land here, for example when
                // Directory.Delete throws on a locked file.
                if (app != null && !String.IsNullOrWhiteSpace(app.AppName))
                {
                    MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUninstallError", "Unexpected app {0} uninstall error occurred:\n{1}"), app.AppName, e.Message));
                }
                else
                {
                    MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messageUnexpectedUninstallError", "Unexpected app uninstall error occurred:\n{0}"), e.Message));
                }
            }
        }


        public void DeleteFolders(List<string> foldersToDelete, bool showExceptionMessage)
        {
            // Null or empty lists are ignored, and blank entries and folders that no longer exist
            // are skipped. Each remaining folder is deleted with all its contents.
            if (foldersToDelete != null && foldersToDelete.Count > 0)
            {
                //0.1 Delete the folders for application (AppsName.Version)
                foreach (string folder in foldersToDelete)
                {
                    if (!String.IsNullOrWhiteSpace(folder))
                    {
                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
            }
        }
        #endregion




    }


}
