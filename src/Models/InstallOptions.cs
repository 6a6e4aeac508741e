/*
 * Applies an installer configuration inside a Windows Installer session.
 * InstallOptions.ProceedOptions takes the configuration file's path, gets its directory, and
 * passes that directory first to DockConfig and then to DockAppOpt, skipping either part that is
 * null. DockConfig writes dock behaviour options and a license server path through
 * OptionsController and ConfigurationModel. DockAppOpt resolves each listed tool file, relative to
 * the configuration directory when it is not found as given, installs the found ones through
 * MsiAppInstaller, and then sets Favorites and ribbon visibility through
 * RegisterAppToRegistryController. Each step catches and logs its own exceptions when a session is
 * given, so one failing setting does not stop the others.
 */
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models.NLM;
using Ixvira.SmartRevit.Utils;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// Root of the configuration; both parts are optional and a null part is skipped.
    /// </summary>
    public class InstallOptions
    {
        public DockConfig DockConfiguration { get; set; }
        public DockAppOpt DockAppOptions { get; set; }


        public InstallOptions()
        {          
        }

        /// <summary>
        /// The directory is needed only for resolving relative tool paths, but nothing is applied
        /// without one: a bare name such as "config.xml" gives an empty directory, so the whole
        /// block is skipped with no log entry.
        /// </summary>
        public void ProceedOptions(Session session, string configPathReadFrom)
        {          
            try
            {
                var configDirectory = Path.GetDirectoryName(configPathReadFrom);
                if (!string.IsNullOrWhiteSpace(configDirectory))
                {
                    if (session != null)
                        session.Log(string.Format("TOOlS4BIM DOCK : Configuration file directory : {0}", configDirectory));
                    // DockConfiguration runs before DockAppOptions, so its settings, including
                    // SettingsModel.InstallAppsInProgramData, are already written when the tools
                    // are installed.
                    if (DockConfiguration != null)
                    {
                        DockConfiguration.ProceedSettings(session, configDirectory);
                    }
                    if (DockAppOptions != null)
                    {
                        DockAppOptions.ProceedDockAppOptions(session, configDirectory);
                    }

                    // The "empty" error is logged only when both parts are null, and only when a
                    // directory was found.
                    if (DockAppOptions == null && DockConfiguration == null && session != null)
                        session.Log("ERROR TOOlS4BIM DOCK : Configuration file seems to be empty");
                }
            }
            catch (Exception ex)
            {
                // Any exception here is only logged; the method never rethrows, so the installer
                // session carries on.
                if (session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{0}.\nStack trace:\n{1}",
                    ex.Message, ex.StackTrace));
            }
        }
    }

    /// <summary>
    /// One tool entry, read from XML attributes; FinalLocation is excluded from serialization and
    /// is filled in only when the file is found for installation.
    /// </summary>
    public class App
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string File { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Url { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IncludeInRibbonMenu { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IncludeInFavoriteToolsTab { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string FinalLocation { get; set; }

        public App() { }
    }

    /// <summary>
    /// InstallTools lists files to install; the two visibility lists are passed together to the
    /// registry controller.
    /// </summary>
    public class DockAppOpt
    {
        public List<App> InstallTools { get; set; }
        public List<App> VisibleToolsInFavorites { get; set; }
        public List<App> VisibleToolsInRevitRibbonMenu { get; set; }


        public DockAppOpt() { }

        /// <summary>
        /// The visibility step runs even when InstallTools is null or empty, and always after any
        /// installation.
        /// </summary>
        internal void ProceedDockAppOptions(Session session,string directory)
        {
            //install tools 
            if (!CollectionUtils.IsNullOrEmptyIList(InstallTools))
            {
                if (session != null)
                    session.Log("TOOlS4BIM DOCK : Reading tools for additional installation");
                InstallToolsFromList(session, directory);              
            }
            SetVisibleInFavoritesAndRibbonMenu(session, directory);
        }

        private void SetVisibleInFavoritesAndRibbonMenu(Session session, string directory)
        {
            // Runs only if at least one list has items; both lists are passed on as they are, so
            // one of them may be null or empty.
            if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) || !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
            {
                if (session != null)
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) && !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                        session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools' and 'Revit ribbon menu'");
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites))
                        session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools'");
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                        session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Revit ribbon menu'");
                }
                try
                {
                    RegisterAppToRegistryController.SetVisibleInFavoritesAndRibbonMenu(session, VisibleToolsInFavorites, VisibleToolsInRevitRibbonMenu);
                }
                catch (Exception ex)
                {
                    // Picks the same message wording as the log before the call, based on which
                    // lists have items.
                    if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites) && !CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                        session.Log(string.Format("TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' and 'Revit ribbon menu' error message:\n{0}.\nStack trace:\n{1}",
                            ex.Message, ex.StackTrace));
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInFavorites))
                        session.Log(string.Format("TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' error message:\n{0}.\nStack trace:\n{1}",
                            ex.Message, ex.StackTrace));
                    else if (!CollectionUtils.IsNullOrEmptyIList(VisibleToolsInRevitRibbonMenu))
                        session.Log(string.Format("TOOlS4BIM DOCK : Setting apps visibility in 'FRevit ribbon menu' error message:\n{0}.\nStack trace:\n{1}",
                            ex.Message, ex.StackTrace));
                }             
            }
        }

        /// <summary>
        /// For File "Tools\A.msi" that does not exist relative to the current directory and a
        /// config directory D, the path tried is D\Tools\A.msi; an absolute File that is missing
        /// stays missing, because Path.Combine returns it unchanged. Entries with null or empty
        /// File, and files found in neither place, are skipped after at most a "Reading File" log.
        /// </summary>
        private void InstallToolsFromList(Session session, string configDirectory)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(InstallTools))
            {
                try
                {
                    MsiAppInstaller appInstaller = new MsiAppInstaller();

                    var appsListForInstall = new List<App>();
                    foreach (var toolToInstall in InstallTools)
                    {
                        if (toolToInstall != null && !string.IsNullOrEmpty(toolToInstall.File))
                        {
                            string file = "";
                            try
                            {
                                if (session != null)
                                    session.Log(string.Format("TOOlS4BIM DOCK : Reading File - {0}", toolToInstall.File));
                                // File.Exists first checks the path as given, which for a relative
                                // path means relative to the process's current directory.
                                if (!System.IO.File.Exists(toolToInstall.File) && !string.IsNullOrWhiteSpace(configDirectory))
                                {
                                    file = Path.Combine(configDirectory, toolToInstall.File);
                                    if (System.IO.File.Exists(file))
                                    {
                                        if (session != null)
                                            session.Log(string.Format("TOOlS4BIM DOCK : Adding File - {0} for install", file));
                                        toolToInstall.FinalLocation = file;
                                        appsListForInstall.Add(toolToInstall);
                                    }
                                }
                                else if (System.IO.File.Exists(toolToInstall.File))
                                {
                                    if (session != null)
                                        session.Log(string.Format("TOOlS4BIM DOCK : Adding File - {0} for install", toolToInstall.File));
                                    toolToInstall.FinalLocation = toolToInstall.File;
                                    appsListForInstall.Add(toolToInstall);
                                }
                            }
                            catch (Exception ex)
                            {
                                if (session != null)
                                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Additional app read error message:\n{0}.\nStack trace:\n{1}",
                                    ex.Message, ex.StackTrace));
                            }
                        }
                    }

                    // The installer is called once with all resolved apps, and not at all when
                    // none were found.
                    if(!CollectionUtils.IsNullOrEmptyIList(appsListForInstall))
                        appInstaller.InstallApps(appsListForInstall, new ReadAppFromDtxController(), new RegisterAppToRegistryController(), session);
                }
                catch (Exception ex)
                {
                    if (session != null)
                        session.Log(string.Format("ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
                }
            }
        }
    }

    /// <summary>
    /// Field defaults apply when the XML omits them: apps are not put in ProgramData, the dock
    /// starts with Revit, the store tab is visible, and UpdateSettings keeps the enum's default
    /// value.
    /// </summary>
    public class DockConfig
    {
        public bool InstallAppsInProgramData = false;
        public string NetworkLicensePath { get; set; }
        public bool StartDockOnRevitStartup = true;
        public bool StoreTabVisibility = true;
        public UpdateAction UpdateSettings;

        public DockConfig() { }

        /// <summary>
        /// configDirectory is not used here. Appearance settings are applied before the license
        /// path.
        /// </summary>
        public void ProceedSettings(Session session, string configDirectory)
        {
            if (session != null)
                session.Log("TOOlS4BIM DOCK : Reading dock options");
            SetDockAppearanceAndBehaviourSettings(session);
            SetNetworkLicensePath(session);
        }


        /// <summary>
        /// Four independent try blocks: a failure in one setting is logged and the following
        /// settings are still written.
        /// </summary>
        internal void SetDockAppearanceAndBehaviourSettings(Session session)
        {
            //tools4bim dock settings
            try
            {
                // UpdateSettings is passed as its enum member name.
                OptionsController.SetUpdatePermissions(UpdateSettings.ToString());
            }
            catch (Exception ex)
            {
                if(session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
            }
            try
            {
                OptionsController.SetStoreTabVisible(StoreTabVisibility);
            }
            catch (Exception ex)
            {
                if (session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
            }
            try
            {
                OptionsController.SetDockDefaultVisible(StartDockOnRevitStartup);
            }
            catch (Exception ex)
            {
                if (session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
            }
            try
            {
                // Only a true value is acted on; with false, OptionsController is never called.
                // SettingsModel is updated only when the controller reports success.
                if (InstallAppsInProgramData && OptionsController.SetInstallAppsInProgramData(InstallAppsInProgramData, session))
                    SettingsModel.InstallAppsInProgramData = InstallAppsInProgramData;
            }
            catch (Exception ex)
            {
                if (session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
            }
        }      

        /// <summary>
        /// A blank path is skipped silently, an invalid one is logged, and network use is turned on
        /// only when SetDefaultUri returns true.
        /// </summary>
        internal void SetNetworkLicensePath(Session session)
        {
            //license server network path
            try
            {
                if (!string.IsNullOrWhiteSpace(NetworkLicensePath))
                {
                    if (ConfigurationModel.IsValidDistributorUrl(NetworkLicensePath))
                    {
                        if (ConfigurationModel.SetDefaultUri(NetworkLicensePath, null))
                        {
                            OptionsController.SetUseNetwork(true);
                        }
                    }
                    else if(session != null)
                        session.Log(string.Format("ERROR TOOlS4BIM DOCK : License server network path {0} is invalid",
                            NetworkLicensePath));
                }
            }
            catch (Exception ex)
            {
                if (session != null)
                    session.Log(string.Format("ERROR TOOlS4BIM DOCK : License server network path set error:\n{0}.\nStack trace:\n{1}",
                        ex.Message, ex.StackTrace));
            }
        }
    }
}
