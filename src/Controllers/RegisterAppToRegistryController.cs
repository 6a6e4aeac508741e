/*
 * Records installed dock apps in the Windows registry and reads them back. Registration builds the
 * key chain Software, Owner, LauncherName, Apps, Revit version and app GUID in the hive chosen in
 * settings, writes the app's values there, then lists the touched keys in the app's install info
 * file. GetInstalledApps walks the Apps subtree for the current Revit version and builds a model
 * for each entry whose assembly file exists. LoadInstalledAppsModel loads those assemblies,
 * restores toolbar state and fills the shared installed-apps model. The static helpers read or
 * write single values in an existing app key, under the same value names written at registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.IO;
using System.Reflection;
using System.Web.UI;
using Microsoft.Win32;

using Ac.Dock.Api.Interfaces;
using Ac.Dock.Api.Model.Apps;
using Ac.AppApi.Models.Menu;
using Ac.Dock.AppRemover.Utils;
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Model.Install;
using Ac.Dock.Api.Model;
using System.ServiceModel;
using Ac.Mui;
using Ac.Dock.AppRemover.Controllers;
using System.Printing;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Microsoft.Deployment.WindowsInstaller;


namespace Ixvira.SmartRevit.Controllers
{
    /// <summary>
    /// Serves both as the registrar used at install time and as the reader of installed apps, so
    /// one registry layout is shared by writing and reading code.
    /// </summary>
    public class RegisterAppToRegistryController : IRegisterApp, 
        RegisterApp.IInstaledAppsReader
    {
        /// <summary>
        /// use msi installer session var like: session.Log("Begin InstallRevitTools action");
        /// </summary>
        public Microsoft.Deployment.WindowsInstaller.Session session { get; set; }

        public RegisterAppToRegistryController()
        {
        }

        /// <summary>
        /// Registry values are written before the install info, so the info file only lists keys
        /// after they exist. Any failure is logged when an installer session is attached;
        /// otherwise it is passed on to the caller.
        /// </summary>
        public void RegisterApp(SmartRevitAppBase app)
        {
            try
            {
                // If this throws, the install info is not updated, so the info file never lists
                // keys for an app whose values were not written.
                CreateUpdateAppRegistryValues(app);
                UpdateAppInstallInfo(app);
            }
            catch (Exception ex)
            {
                // With a session attached the exception stops here, so the installer keeps
                // running; without one the original exception and stack are rethrown unchanged.
                if (session != null)
                    session.Log($"ERROR TOOlS4BIM DOCK : App install error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                else
                    throw;
            }
        }

        private void UpdateAppInstallInfo(SmartRevitAppBase app)
        {
            string fullPath = "";
            // Load reports the file it used through fullPath, and the same path is handed to Save
            // below, so the updated info replaces what was read.
            Ac.Dock.AppRemover.Model.Install.InstallInfo appInstallInfo = Ac.Dock.AppRemover.Model.Install.InstallInfo.Load(app.AppConfigLocation, true, out fullPath);
			if (appInstallInfo == null)
            {
                // With no existing info a fresh object is used, and its lists start from whatever
                // that type's constructor gives.
                appInstallInfo = new Ac.Dock.AppRemover.Model.Install.InstallInfo();
            }
            // Records the root keys and the tool's GUID key so the remover knows which keys this
            // install touched. Entries are added on every call; duplicates are not checked for.
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Software);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Owner);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.LauncherName);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Apps);
            // The root key recorded here is the running process's Revit version, while the app's
            // values are written under app.RevitVersion in CreateUpdateAppRegistryValues.
            appInstallInfo.UsedRootRegistryKeys.Add(ApplicationControllers.CurrentRevitVersion);
            // The GUID string matches the name of the innermost key created for this app, so the
            // remover can find the app's own key by it.
            appInstallInfo.AddedRegistryKeys.Add(app.AppGUID.ToString());
            appInstallInfo.Save(fullPath);
        }

        /// <summary>
        /// Each RetrieveCreateRegisterKey call opens or creates one level beneath the key returned
        /// by the previous call, so the order of the calls is the order of the path. Values are
        /// written with CreateUpdateValueKey, so a second registration of the same GUID and version
        /// updates the existing entry.
        /// </summary>
        private void CreateUpdateAppRegistryValues(SmartRevitAppBase app)
        {
            // Create registry values for installed apps
            string generatedKeyPath = "";

            // The hive comes from settings, and SetAppVisibility and the toolbar methods open the
            // same hive.
            RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());

            // Create substree if not exists: [Software]
            try
            {
                // Logging sits in its own try with an empty catch, so a failure while writing the
                // log line does not stop registration.
                if (session != null)
                {
                    session.Log($"TOOlS4BIM DOCK : Registering app {app.AppName} in {baseKey.Name}");
                }
            }
            catch { }

            // The same generatedKeyPath variable is passed by ref through every call in the chain.
            RegistryKey registryKeySoftware = RegistryUtils.RetrieveCreateRegisterKey(baseKey, RegistyConstants.Software, true, ref generatedKeyPath);

            // Create substree if not exists: [Software\IxviRa]
            RegistryKey registryKeyOwner = RegistryUtils.RetrieveCreateRegisterKey(registryKeySoftware, Ac.Dock.AppRemover.Model.RegistyConstants.Owner, true, ref generatedKeyPath);

            // Create substree if not exists: [Software\IxviRa\SmartRevit]
            RegistryKey registryKeyLauncherName = RegistryUtils.RetrieveCreateRegisterKey(registryKeyOwner, Ac.Dock.AppRemover.Model.RegistyConstants.LauncherName, true, ref generatedKeyPath);

            // Create substree if not exists: [Software\IxviRa\SmartRevit\Apps]
            RegistryKey registryKeyApps = RegistryUtils.RetrieveCreateRegisterKey(registryKeyLauncherName, Ac.Dock.AppRemover.Model.RegistyConstants.Apps, true, ref generatedKeyPath);

            // Create substree if not exists: [Software\IxviRa\SmartRevit\Apps\2017.2]
            RegistryKey registryKeyApplicationVersion = RegistryUtils.RetrieveCreateRegisterKey(registryKeyApps, app.RevitVersion, true, ref generatedKeyPath);

            // Create substree if not exists: [Software\IxviRa\SmartRevit\Apps\2017.2\app guid]
            RegistryKey registryKeyApp = RegistryUtils.RetrieveCreateRegisterKey(registryKeyApplicationVersion, app.AppGUID.ToString(), true, ref generatedKeyPath);

            // Create value keys
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "AppName", app.AppName);
            // Version, Status, AppCommerceType and ToolGroup are stored as their ToString text;
            // GetInstalledApps parses AppCommerceType and ToolGroup back with the enum parsers, so
            // the text must remain an enum member name.
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "Version", app.Version.ToString());
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "Status", app.Status.ToString());
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "AppCommerceType", app.AppCommerceType.ToString());
            // Stored under the name AppConfiguration; GetInstalledApps reads it into
            // AppConfigLocation and combines it with AssemblyName to find the assembly file.
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "AppConfiguration", app.AppLocation);
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "AssemblyName", app.AssemblyName);
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            // Stored from IsVisibleInRevitRibbon but read back into IsCreateRevitToolbar by
            // GetInstalledApps and GetAppToolbarCreated, which share this value name.
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "RevitToolbarIsVisible", app.IsVisibleInRevitRibbon.ToString());

            // A blank help URL writes nothing, so a value left by an earlier registration of the
            // same key stays in place.
            if (!string.IsNullOrWhiteSpace(app.HelpUrl))
            {
                RegistryUtils.CreateUpdateValueKey(registryKeyApp, "EHelpUrl", app.HelpUrl);
            }

            // Same rule as the help URL: a blank description leaves any existing value untouched.
            if (!string.IsNullOrWhiteSpace(app.Description))
            {
                RegistryUtils.CreateUpdateValueKey(registryKeyApp, "Description", app.Description);
            }
            RegistryUtils.CreateUpdateValueKey(registryKeyApp, "ToolGroup", app.ToolGroup.ToString());
            // Keys are closed from the app key outward to Software; every write happens before
            // this loop.
            foreach (RegistryKey key in new[] { registryKeyApp, registryKeyApplicationVersion, registryKeyApps, registryKeyLauncherName, registryKeyOwner, registryKeySoftware })
                key.Close();
        }

        /// <summary>
        /// Updates only IsVisibleInAppWindow in the app's existing key. Any exception is swallowed,
        /// so the caller gets no sign of a failed write.
        /// </summary>
        public static void SetAppVisibility(SmartRevitAppBase app)
		{
			try
			{
				RegistryKey registryKeyApp = GetAppRegistryKey(app);
				RegistryUtils.CreateUpdateValueKey(registryKeyApp, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());

			}
			catch { }
		}

		/// <summary>
		/// Stores toolbar state under the names GetAppToolbarCreated reads. Panel and tab names are
		/// written only when a toolbar manager exists, so previously stored names stay otherwise.
		/// </summary>
		public static void SetAppToolbarCreated(SmartRevitAppModel app)
		{
			try
			{
				RegistryKey registryKeyApp = GetAppRegistryKey(app);
				RegistryUtils.CreateUpdateValueKey(registryKeyApp, "RevitToolbarIsVisible", app.IsCreateRevitToolbar.ToString());
				if (app.ToolbarManager != null)
				{
					RegistryUtils.CreateUpdateValueKey(registryKeyApp, "RevitToolbarPanelName", app.ToolbarManager.CreatedPanelName);
					RegistryUtils.CreateUpdateValueKey(registryKeyApp, "RevitToolbarTabName", app.ToolbarManager.CreatedTabName);
				}
			}
			catch { }
		}

		/// <summary>
		/// Reverse of SetAppToolbarCreated. bool.ToString writes "True" or "False", which
		/// bool.TryParse accepts, but a missing or unreadable value leaves IsCreateRevitToolbar as
		/// it was.
		/// </summary>
		public static void GetAppToolbarCreated(SmartRevitAppModel app)
		{
			try
			{
				RegistryKey registryKeyApp = GetAppRegistryKey(app);
				bool isCreateRevitToolbar = false;
				
				if(bool.TryParse(RegistryUtils.RetrieveRegisterValue(registryKeyApp, "RevitToolbarIsVisible"), out isCreateRevitToolbar))
				{
					app.IsCreateRevitToolbar = isCreateRevitToolbar;

				}
				// Panel and tab names are copied into the manager as read, with no check for
				// missing values.
				if (app.ToolbarManager != null)
				{
					app.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(registryKeyApp, "RevitToolbarPanelName");
					app.ToolbarManager.CreatedTabName = RegistryUtils.RetrieveRegisterValue(registryKeyApp, "RevitToolbarTabName");
				}
			}
			catch { }
		}

		/// <summary>
		/// Opens the key under the settings hive at app.RevitVersion and the GUID string, the same
		/// place CreateUpdateAppRegistryValues writes to.
		/// </summary>
		private static RegistryKey GetAppRegistryKey(SmartRevitAppBase app)
		{
			return Ac.Dock.AppRemover.Utils.RegistryUtils.GetAppRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion, app.AppGUID.ToString(), true);
		}

		/// <summary>
		/// Opens or creates the chain down to the Apps key to check that the registry can be
		/// written. Version and app keys are not created here.
		/// </summary>
		public static bool CheckAppsBaseRegistryKeyByCreatingEntry()
        {
            try
            {
                string generatedKeyPath = "";

                RegistryKey registryKeyRevitSmartApps = null;

                RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());

                // Each level is attempted only when the one above came back non-null, so any
                // missing level leaves registryKeyRevitSmartApps null.
                if (baseKey != null)
                {
                    // Create substree if not exists: [Software]
                    RegistryKey registryKeySoftware = RegistryUtils.RetrieveCreateRegisterKey(baseKey, Ac.Dock.AppRemover.Model.RegistyConstants.Software, true, ref generatedKeyPath);

                    if (registryKeySoftware != null)
                    {
                        // Create substree if not exists: [Software\IxviRa]
                        RegistryKey registryKeyOwner = RegistryUtils.RetrieveCreateRegisterKey(registryKeySoftware, Ac.Dock.AppRemover.Model.RegistyConstants.Owner, true, ref generatedKeyPath);

                        if (registryKeyOwner != null)
                        {
                            // Create substree if not exists: [Software\IxviRa\SmartRevit]
                            RegistryKey registryKeyLauncherName = RegistryUtils.RetrieveCreateRegisterKey(registryKeyOwner, Ac.Dock.AppRemover.Model.RegistyConstants.LauncherName, true, ref generatedKeyPath);

                            if (registryKeyLauncherName != null)
                            {
                                // Create substree if not exists: [Software\IxviRa\SmartRevit\Apps]
                                registryKeyRevitSmartApps = RegistryUtils.RetrieveCreateRegisterKey(registryKeyLauncherName, Ac.Dock.AppRemover.Model.RegistyConstants.Apps, true, ref generatedKeyPath);
                            }
                        }
                    }
                }
                // A null here means some level could not be opened or created; the user sees a
                // localized permission message and false is returned.
                if (registryKeyRevitSmartApps == null)
                {
                    Utils.ModalContentMessageBoxUtils.ShowMessage(Ac.Mui.Localization.GetString("messageCanNotRegisterApp", "Apps cannot be registred.\nPlease make sure You have permissions to modify Registry keys"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions show a different localized message that includes the exception text;
                // both failure paths return false, and true is returned only when the Apps key was
                // obtained.
                Utils.ModalContentMessageBoxUtils.ShowMessage(String.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Get installed apps maintained in registry
        /// </summary>
        /// <returns></returns>
        public List<SmartRevitAppModel> GetInstalledApps()
        {
            List<SmartRevitAppModel> list = new List<SmartRevitAppModel>();

            RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());
            // Only the subtree for the current Revit version is scanned, so apps registered under
            // another version are not returned. A null baseKey is not guarded, so the caller gets
            // that exception.
            RegistryKey registryKeyRevitSmartApps = baseKey.OpenSubKey(Ac.Dock.AppRemover.Model.RegistyConstants.PathToKeys + "\\" + ApplicationControllers.CurrentRevitVersion);

            if (registryKeyRevitSmartApps != null)
            {
                // Each subkey name is one app entry, normally the GUID written at registration.
                string[] registryKeyRevitSmartAppsSubVersionKeys = registryKeyRevitSmartApps.GetSubKeyNames();

                if (registryKeyRevitSmartAppsSubVersionKeys != null && registryKeyRevitSmartAppsSubVersionKeys.Length > 0)
                {                    
                    foreach (string verKeyName in registryKeyRevitSmartAppsSubVersionKeys)
                    {
                        // This try covers one entry at a time, so a failure drops only that app
                        // and the loop continues.
                        try
                        {
                            RegistryKey registryKeyRevitSmartAppsSubVersion = registryKeyRevitSmartApps.OpenSubKey(verKeyName);

                            SmartRevitAppModel app = new SmartRevitAppModel();
                            app.AppConfigLocation = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "AppConfiguration");
                            app.AssemblyName = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "AssemblyName");

                            // An entry is listed only when both values are non-blank and the file
                            // exists; for example AppConfiguration "C:\Tools\A" and AssemblyName
                            // "A.dll" require "C:\Tools\A\A.dll".
                            if (!string.IsNullOrWhiteSpace(app.AppConfigLocation)
                            && !string.IsNullOrWhiteSpace(app.AssemblyName)
                            && File.Exists(Path.Combine(app.AppConfigLocation, app.AssemblyName)))
                            {
                                bool isVisible = true;
                                // Assigned only when the stored text parses as a bool; otherwise
                                // the model keeps its own default.
                                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "IsVisibleInAppWindow"), out isVisible))
                                {
                                    app.IsVisibleInAppWindow = isVisible;
                                }

                                bool isVisibleRevit = false;
                                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "RevitToolbarIsVisible"), out isVisibleRevit))
                                {
                                    app.IsCreateRevitToolbar = isVisibleRevit;
                                }

                                // A plain manager holds the stored panel and tab names here;
                                // LoadInstalledAppsModel later replaces it with one built from the
                                // loaded assembly.
                                app.ToolbarManager = new Models.Revit.AppRevitToolbarManager();
                                app.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "RevitToolbarPanelName");
                                app.ToolbarManager.CreatedTabName = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "RevitToolbarTabName");

                                app.HelpUrl = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "EHelpUrl");
                                app.Description = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "Description");
                                try
                                {
                                    // In its own try so that a bad commerce value cannot drop the
                                    // whole app; TryParse leaves AppCommerceType unchanged when
                                    // the text is not a member name.
                                    string appCommerceTypeStr = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "AppCommerceType");
                                    if (!string.IsNullOrWhiteSpace(appCommerceTypeStr))
                                    {
                                        AppCommercialType appCommerceType = AppCommercialType.Paid;
                                        if (Enum.TryParse<AppCommercialType>(appCommerceTypeStr, out appCommerceType))
                                        {
                                            app.AppCommerceType = appCommerceType;
                                        }
                                    }
                                }
                                catch { }
                                try
                                {
                                    string appToolGroupStr = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "ToolGroup");
                                    if (!string.IsNullOrWhiteSpace(appToolGroupStr))
                                    {
                                        // Enum.Parse throws on an unknown name; the surrounding
                                        // catch keeps the app with its default ToolGroup.
                                        app.ToolGroup = (ToolGroup)Enum.Parse(typeof(ToolGroup), appToolGroupStr);
                                    }
                                }
                                catch { }

                                Controllers.ReadAppFromDtxController readAppCtr = new ReadAppFromDtxController();
                                // ReadApp gets the full assembly path and fills the rest of the
                                // model before it is added to the list.
                                readAppCtr.ReadApp(app, Path.Combine(app.AppConfigLocation, app.AssemblyName));
                                list.Add(app);
                            }
                            registryKeyRevitSmartAppsSubVersion?.Close();
                        }
                        catch { }
                    }
                }
                registryKeyRevitSmartApps.Close();
            }

            return list;
        }

        /// <summary>
        /// Set model of installed apps maintained in registry
        /// </summary>
        public void LoadInstalledAppsModel()
        {
            try
            {
                // get installed apps form registry
                List<SmartRevitAppModel> setOfInstalledApps = GetInstalledApps();                

                foreach (SmartRevitAppModel app in setOfInstalledApps)
                {
					// Apps queued for delayed uninstall are neither loaded nor added to the model.
					if (!DelayedUninstallController.DelayedAppsForUninstall.IsAppMarkedForUninstall(app.AppGUID))
					{
						try
						{
							// Load model.Assembly to be ready to create Apps
							app.Assembly = LoadAssembly(app.AssemblyLocation);
							// An assembly that fails to load comes back null from LoadAssembly,
							// and such an app is skipped without being added.
							if (app != null && app.Assembly != null)
							{
								// Load menus						
								DocableMenu docableMenu = DocableMenuLoader.LoadMenus(app);
								// Replaces the manager built in GetInstalledApps, so the stored
								// panel and tab names are lost until GetAppToolbarCreated copies
								// them in on the next line; that call must come after this one.
								app.ToolbarManager = new Models.Revit.AppRevitToolbarManager(app.Assembly);

								GetAppToolbarCreated(app);

								// Add Smart Revit apps to Model
								InstalledAppsModel.LoadedApps.Add(app);

								// Because && binds tighter than ||, the toolbar is created either
								// during the start phase when IsCreateRevitToolbar is set, or at
								// any time when the app has no menu and is visible in the app
								// window.
								if (Start.IsApplicationInOnStartPhase && app.IsCreateRevitToolbar || (docableMenu == null && app.IsVisibleInAppWindow))
								{
									Models.Revit.AppRevitToolbarManager.Create(app);
								}
							}
						}
						catch { }
					}
                }
            }
            catch { }
        }


        /// <summary>
        /// Method used when installation of bundle is being finalized.
        /// Method to set IsVisibleInAppWindow and AppMenuItem flags in registry
        /// </summary>
        /// <param name="session"></param>
        /// <param name="visibleToolsInFavorites"></param>
        /// <param name="visibleToolsInRevitRibbonMenu"></param>
        public static void SetVisibleInFavoritesAndRibbonMenu(Session session, List<App> visibleToolsInFavorites, List<App> visibleToolsInRevitRibbonMenu)
        {
            // Matches registry entries to the tool lists by the stored AppName value, not by GUID.
            // Flags are only ever set to "true" here, never cleared, and every failure is logged
            // when a session exists, never thrown.
            try
            {
                RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());
                // Scans the current Revit version's subtree, the same one GetInstalledApps reads.
                RegistryKey registryKeyRevitSmartApps = baseKey.OpenSubKey(Ac.Dock.AppRemover.Model.RegistyConstants.PathToKeys + "\\" + ApplicationControllers.CurrentRevitVersion);

                if (registryKeyRevitSmartApps != null)
                {
                    string[] registryKeyRevitSmartAppsSubVersionKeys = registryKeyRevitSmartApps.GetSubKeyNames();

                    if (registryKeyRevitSmartAppsSubVersionKeys != null && registryKeyRevitSmartAppsSubVersionKeys.Length > 0)
                    {
                        foreach (string innerKey in registryKeyRevitSmartAppsSubVersionKeys)
                        {
                            try
                            {
                                // Opened writable for the writes below. Failures are logged per
                                // entry.
                                RegistryKey registryKeyRevitSmartAppsSubVersion = registryKeyRevitSmartApps.OpenSubKey(innerKey, true);

                                // An entry without an AppName value cannot match either list and
                                // is skipped.
                                string appName = RegistryUtils.RetrieveRegisterValue(registryKeyRevitSmartAppsSubVersion, "AppName");
                                if (!string.IsNullOrWhiteSpace(appName))
                                {
                                    if (session != null)
                                    {
                                        // A log line is written only for entries that match at
                                        // least one list.
                                        if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites) && visibleToolsInFavorites.Any(x => x.Name == appName)
                                            || (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu) && visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName)))
                                            session.Log($"TOOlS4BIM DOCK : Reading app {appName}");
                                    }
                                    // Example: an entry with AppName "Tool A" and a favorites list
                                    // holding a tool named "Tool A" gets IsVisibleInAppWindow set
                                    // to "true"; the ribbon list is checked separately below.
                                    if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites) && visibleToolsInFavorites.Any(x => x.Name == appName))
                                    {
                                        RegistryUtils.CreateUpdateValueKey(registryKeyRevitSmartAppsSubVersion, "IsVisibleInAppWindow", "true");
                                    }
                                    if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu) && visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName))
                                    {
                                        // Writes the same value name that GetAppToolbarCreated and
                                        // GetInstalledApps parse into IsCreateRevitToolbar.
                                        RegistryUtils.CreateUpdateValueKey(registryKeyRevitSmartAppsSubVersion, "RevitToolbarIsVisible", "true");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                if (session != null)
                                    session.Log($"ERROR : Set visible in favorites and ribbon menu error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                    session.Log($"ERROR : Set visible in favorites and ribbon menu error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }


        #region Helpers
        /// <summary>
        /// Returns null both for a blank path and for any load exception, so callers check only for
        /// null.
        /// </summary>
        public static Assembly LoadAssembly(string AssemblyLocation)
        {
            Assembly assemblyTemp = null;
            if (!string.IsNullOrWhiteSpace(AssemblyLocation))
            {
                try
                {
                    assemblyTemp = Assembly.LoadFrom(AssemblyLocation);
                }
                catch
                {
                    assemblyTemp = null;
                }
            }
            return assemblyTemp;
        }
        #endregion
    }
}
