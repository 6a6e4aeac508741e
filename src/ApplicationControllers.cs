/*
 * Acts as the static hub between the store UI, the app downloader and the MSI installer.
 * Constructing it with ApplicationControllers(true) creates the shared AppDownloader and
 * MyAppsModel and subscribes to the downloader and installer events; most static methods here use
 * MyApps or AppsDownloader and fail until that has run. A click is routed by the app's install
 * status to download, activation, opening or update. The downloader then hands files to
 * MsiAppInstaller, whose completion events come back to AppInstalled, AppsInstalled or
 * AppsInstalledUpdate. Apps updated or marked for uninstall during the session are kept in a
 * restart state that blocks further actions on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ac.Dock.Api.Model;
using Ac.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Controllers.AppStore;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Models.MyApps;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views;
using Ixvira.SmartRevit.Views.Themes;
using Ixvira.SmartRevit.Views.WPF;

namespace Ixvira.SmartRevit
{
    public class ApplicationControllers
    {
        /// <summary>
        /// GUIDs of apps updated in this session; AppUpdated adds each GUID at most once, and
        /// IsAppInRestartState reads the list to block further clicks until Revit restarts.
        /// </summary>
        public static List<string> AppsUpdatedInThisRevitSession = new List<string>();
        /// <summary>
        /// The app a trial was requested for
        /// </summary>
        public static AppDescription AppForTrial;
        /// <summary>
        /// Defaults to DocVendor.AGA; nothing in this class reads or changes it.
        /// </summary>
        public static DocVendor Vendor = DocVendor.AGA;
        private static Action appsReloaded;
        public static Action AfterUninstall;
        static AppDownloader _appsDownloader;
        static MyAppsModel _myApps;
        static UpdateCheckController _dockUpdateChecker;
        /// <summary>
        /// Set to true by OpenMyToolsTab before it navigates to the store window; nothing in this
        /// class resets it.
        /// </summary>
        public static bool OpenMyTools = false;
        public static string CurrentRevitVersion = "2015";
        /// <summary>
        /// Used to store a message that will be displayed on connection error at startup when checking activation status
        /// </summary>
        public static string ErrorMessageOnConnection { get; set; }

        /// <summary>
        /// Plain multicast event, unlike ActivateAppClick and StoreTabLoaded, so every subscriber
        /// runs each time the apps list is reloaded.
        /// </summary>
        public static event Action AppsReloaded
        {
            add { appsReloaded += value; }
            remove { appsReloaded -= value; }
        }

        /// <summary>
        /// Called when an app is activated from within email link or double cliked in imported folder in AppStore
        /// </summary>
        public static event Action<AppDescription> ActivateAppClick
        {
            add
            {
                // Keeps at most one handler: adding a handler already present does nothing, and
                // adding any other clears the delegate first, so the newest subscriber replaces
                // the old one.
                if (activateAppClick == null || !activateAppClick.GetInvocationList().Contains(value))
                {
                    activateAppClick = null;
                    activateAppClick += value;
                }
            }
            remove { activateAppClick -= value; }
        }

        public static event Action StoreTabLoaded
        {
            add
            {
                // Same single-handler rule as ActivateAppClick: a new handler replaces the
                // previous one, and adding the current handler again is a no-op.
                if (storeTabLoaded == null || !storeTabLoaded.GetInvocationList().Contains(value))
                {
                    storeTabLoaded = null;
                    storeTabLoaded += value;
                }
            }
            remove { storeTabLoaded -= value; }
        }

        static System.Action<AppDescription> activateAppClick;

        private static NewsModel news = new NewsModel();

        /// <summary>
        /// Holds news and rss feeds
        /// </summary>
        public static NewsModel News
        {
            get { return news; }
            set { news = value; }
        }
        /// <summary>
        /// Hosts the dock pages; OpenApp, OpenMyToolsTab and GetTrialClicked work through it, and
        /// the two navigation methods do nothing while it is null.
        /// </summary>
        public static System.Windows.Controls.Frame MainFrame;
        static Action storeTabLoaded;

        /// <summary>
        /// Hold collection of apps in My tools tab: installed, activated and expired apps
        /// </summary>
        public static MyAppsModel MyApps
        {
            get { return _myApps; }
            set { _myApps = value; }
        }

        /// <summary>
        /// Checks for dock updates
        /// </summary>
        public static UpdateCheckController DockUpdateChecker
        {
            get { return _dockUpdateChecker; }
            set { _dockUpdateChecker = value; }
        }
                       
        /// <summary>
        /// Used to download and install apps from the store
        /// </summary>
        public static AppDownloader AppsDownloader
        {
            // Read-only; it stays null until ApplicationControllers(true) has been constructed.
            get { return _appsDownloader; }
        }      

        /// <summary>
        /// Creates an instance without wiring anything; the static state stays as it was.
        /// </summary>
        public ApplicationControllers()
        {
        }

        /// <summary>
        /// Builds the pipeline download, then MSI install, then this class's completion handlers.
        /// Each call creates a new downloader and MyApps model, replacing the earlier ones.
        /// </summary>
        public ApplicationControllers(bool init) : this()
        {
            _appsDownloader = new AppDownloader();
            _appsDownloader.AppDownloaded+=MsiAppInstaller.InstallApp;
            _appsDownloader.AppsDownloaded += MsiAppInstaller.InstallApps;
            _appsDownloader.AppsDownloadedForUpdate += MsiAppInstaller.InstallAppsForUpdate;
            MsiAppInstaller.AppInstalled += AppInstalled;
            MsiAppInstaller.AppsInstalled += AppsInstalled;
            MsiAppInstaller.AppsUpdateInstalled += AppsInstalledUpdate;
            _myApps = new MyAppsModel();
            // Assigned rather than added, so store clicks reach only AppStoreButtonClick,
            // replacing any earlier handler.
            AppCommands.AppClicked = AppStoreButtonClick;
            AppCommands.GetTrialRequested += GetTrialClicked;
        }

        /// <summary>
        /// Rereads the valid licences once the activation check has completed
        /// </summary>
        /// <param name="uiContext"></param>
        public static void ActivationCompleted(System.Threading.Tasks.TaskScheduler uiContext)
        {
            // The uiContext argument is not used; only the shared licence singleton is reread.
            ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
        }

        /// <summary>
        /// Unlike ReloadMyAppsLite, this also rereads licences and lets exceptions reach the
        /// caller.
        /// </summary>
        public static void ReloadMyAppsFull()
        {
            MyApps.ReadLicences();
            MyApps.ReLoadMyApps();
            // The update checker is created only on the first full reload, from the newest dock
            // version listed in the shop; later reloads keep it.
            if(_dockUpdateChecker == null)
            {
                _dockUpdateChecker = new UpdateCheckController(MyApps.GetLattestDockFromShop());
            }
            if (appsReloaded != null)
            {
                appsReloaded();
            }
        }

        /// <summary>
        /// Reloads the app list without rereading licences, then notifies AppsReloaded subscribers;
        /// any error is swallowed so the caller goes on.
        /// </summary>
        public static void ReloadMyAppsLite()
        {
            try
            {
                MyApps.ReLoadMyApps();
                if (appsReloaded != null)
                {
                    appsReloaded();
                }
            }
            catch
            { }
        }

        public static void RefreshActivationInShop()
        {
            // Both the shop list and the My tools list are refreshed, so either view shows the new
            // activation state.
            ActivatedAppsController.RefreshStatusOfActivatedApps(MyApps.GetAvailableShopApps());
            ActivatedAppsController.RefreshStatusOfActivatedApps(MyApps.MyApps);
            try
            {
                // Raising the change notification lets views bound to MyApps redraw; a failure
                // here is ignored because the status is already refreshed.
                MyApps.MyApps.RaiseOnCollectionChanged();
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Returns true when at least one My tools app whose short name is in the list can be
        /// installed. Example: with ["A"] and app A installable it is true; an empty or null list,
        /// or an empty MyApps, gives false.
        /// </summary>
        internal static bool CheckIfAnyAppCouldBeInstalledAfterActivation(List<string> activatedApps)
        {
            var result = false;
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(activatedApps) && MyApps != null && MyApps.MyApps != null && MyApps.MyApps.Count > 0)
                {
                    // Works on a snapshot so the LINQ query walks a copy rather than the live
                    // collection.
                    var myApps = MyApps.MyApps.ToList();
                    
                    result = myApps.Any(x => activatedApps.Any(app => app == x.AppShortName && x.CanBeInstalled()));
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Starts installing every activated app that can be installed and is not waiting for a
        /// restart. The result is false on every path, so callers cannot read success from it.
        /// </summary>
        internal static bool InstallAllAfterActivation(List<string> activatedApps)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(activatedApps) && MyApps != null && MyApps.MyApps != null && MyApps.MyApps.Count > 0)
                {
                    var myApps = MyApps.MyApps.ToList();

                    var appsToInstall = myApps.FindAll(x => activatedApps.Any(app => app == x.AppShortName && x.CanBeInstalled() && !IsAppInRestartState(x.AppGUID)));

                    if (!CollectionUtils.IsNullOrEmptyIList(appsToInstall))
                    {
                        InstallAppsClicked(appsToInstall);
                    }
                }   
            }
            catch
            {

            }
            return false;
        }

        public static void AppClicked(AppDescription app)
        {
            try
            {
                // Apps marked for uninstall or updated in this session are blocked until Revit
                // restarts. Since IsAppInRestartState is the OR of these two checks, exactly one
                // of the two messages is shown.
                if (IsAppInRestartState(app.AppGUID))
                {
                    if (DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall(app.AppGUID))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppMarkedForUninstalInSessionPleaseRestartReviToComplete", "\"{0}\" was marked for uninstall in this Revit session.\n\nPlease restart Revit to complete the uninstall first."), app.AppName));
                    }
                    else if (IsAppUpdatedInThisRevitSession(app.AppGUID))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppWasUpdatedInSessionPleaseRestartRevit", "\"{0}\" was updated in this Revit session.\n\nPlease restart Revit to start using the updated version."), app.AppName));
                    }
                    return;
                }

                // With no installer URL there is nothing to download; an installed app needs none.
                if (String.IsNullOrWhiteSpace(app.InstallerUrl) && app.AppInstallStatus != AppStoreStatus.Installed)
                {
                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppIsNotAvailableInStore", "App \"{0}\" is not available at this moment. Please contact provider for detailed information."), app.AppName));
                    return;
                }

                switch (app.AppInstallStatus)
                {
                    // Other statuses than the three handled here leave the click without any
                    // action.
                    case AppStoreStatus.NotInstalled:
                        // For a pack, only tools not yet installed are downloaded. A tool that
                        // FindApp does not find among the shop's apps is skipped.
                        if (app is Pack)
                        {
                            var pack = app as Pack;
                            AvailableApps apps = MyApps.GetAvailableShopApps();
                            foreach (string tool in pack.ToolsInPack)
                            {
                                AppDescription installApp = apps.FindApp(tool);
                                if (installApp != null && !installApp.IsAppInstalled())
                                {
                                    DownloadAndInstallApp(installApp);
                                }
                            }
                        }
                        else
                        {
                            DownloadAndInstallApp(app);
                        }                        
                        break;
                    // A commercial app that is neither in trial nor activated goes to the
                    // activation handler instead of opening; with no handler attached nothing
                    // happens.
                    case AppStoreStatus.Installed:
                        //if not activated and commercial open the activation
                        if (app.AppCommerceType == AppCommercialType.Commercial && !app.IsAppTrialOrActivated())
                        {
                            //check if activation window must be opened
                            if (activateAppClick != null)
                            {
                                activateAppClick(app);
                            }
                        }
                        else
                        {
                            OpenApp(app);
                        }
                        break;
                    case AppStoreStatus.Updatable:
                        // UpdateApp has no catch of its own; its exceptions end in the catch of
                        // this method.
                        UpdateApp(app);
                        break;
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Checks write access to the temp download folder and the base registry key before
        /// downloading a batch through AppsDownloader.DownloadApps.
        /// </summary>
        public static void InstallAppsClicked(List<AppDescription> apps)
        {
            try
            {
                string temporaryPath = GetTemporaryPath();
                string informationMessage = "";
                if (PermissionsChecker.CheckPermissionsInFolder(temporaryPath, ref informationMessage, true))
                {
                    if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                    {
                        if (apps != null && apps.Any())
                        {
                            // Updatable apps get the localized "Updating" state so that
                            // AppsInstalled later reports them as updates rather than as new
                            // installs.
                            apps.ForEach(x =>
                                             {
                                                 if (x.AppInstallStatus == AppStoreStatus.Updatable)
                                                 {
                                                     x.State = Localization.GetString("messageUpdating", "Updating");
                                                 }
                                             });
                            AppsDownloader.DownloadApps(apps);
                        }
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), temporaryPath, informationMessage));
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Matches the GUID exactly, case included, since List.Contains uses string equality.
        /// </summary>
        public static bool IsAppUpdatedInThisRevitSession(string appGuid)
        {
            try
            {
                return AppsUpdatedInThisRevitSession.Contains(appGuid);
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Sets the active app and opens the apps main window tab
        /// </summary>
        /// <param name="app"></param>
        public static void OpenApp(AppDescription app)
        {
            try
            {
                if (app != null && MainFrame != null)
                {
                    // ActiveAppGuid is set before navigating so the app to show is recorded before
                    // the apps window is loaded.
                    UiStateModel.ActiveAppGuid = app.AppGUID;
                    MainFrame.Source = new Uri(@"AppsMainWindow.xaml", UriKind.Relative);
                   
                    // The tab is selected by looking up the named button and raising its Click
                    // event as if the user pressed it; if the name is not found, only the
                    // navigation happens.
                    object appsButton = MainFrame.FindName("btnApps");
                    if (appsButton != null)
                    {
                        System.Windows.Controls.Button clickButton = appsButton as System.Windows.Controls.Button;
                        clickButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Opens the my tools tab
        /// </summary>
        public static void OpenMyToolsTab()
        {
            try
            {
                if (MainFrame != null)
                {
                    OpenMyTools = true;                    
                    // Same pattern as OpenApp: navigate, then raise Click on the named My tools
                    // button if it is found.
                    MainFrame.Source = new Uri(@"AppStoremainWindow.xaml", UriKind.Relative);                    
                    Object myToolsButton = MainFrame.FindName("btnMyTools");
                    if (myToolsButton != null)
                    {
                        var clickButton = myToolsButton as System.Windows.Controls.Button;
                        clickButton.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Marks a single app as "Updating" and downloads it. It has no try/catch, so a failure
        /// reaches the caller; AppClicked catches it.
        /// </summary>
        public static void UpdateApp(AppDescription app)
        {
            // The temp folder is checked first because the downloader writes there; without access
            // only the error message is shown.
            string temporaryPath = GetTemporaryPath();
            string informationMessage = "";
            if (PermissionsChecker.CheckPermissionsInFolder(temporaryPath, ref informationMessage, true))
            {
                if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                {
                    app.State = Localization.GetString("messageUpdating", "Updating");
                    AppsDownloader.DownloadApp(app);
                }
            }
            else
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), temporaryPath, informationMessage));
            }
        }

        /// <summary>
        /// Same checks as UpdateApp, but the State is left unchanged, so AppInstalled reports a
        /// plain install.
        /// </summary>
        public static void DownloadAndInstallApp(AppDescription app)
        {
            string temporaryPath = GetTemporaryPath();
            string informationMessage = "";
            if (PermissionsChecker.CheckPermissionsInFolder(temporaryPath, ref informationMessage, true))
            {
                if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                {
                    AppsDownloader.DownloadApp(app);
                }
            }
            else
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), temporaryPath, informationMessage));
            }
        }
               
        /// <summary>
        /// Handles the installer's single-app completion. Reloading MyApps first is needed so
        /// FindApp below sees the new install status.
        /// </summary>
        public static void AppInstalled(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    MyApps.ReLoadMyApps();
                    if (appsReloaded != null)
                    {
                        appsReloaded();
                    }
                    AppDescription appFromMyApps = MyApps.FindApp(app.AppGUID);
                    //a dock app may exist that is not to be installed
                    if (appFromMyApps != null && appFromMyApps.AppInstallStatus != AppStoreStatus.NotInstalled)
                    {
                        //add app for clear older version command controller
                        Controllers.UpdateApp.DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(app.AppGUID);
                        string message = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
                        // The localized "Updating" label set before the download is how an update
                        // is told apart from a first install. An update puts the app into the
                        // restart state; a first install instead tries to start the loaded app
                        // now.
                        if (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating"))
                        {
                            AppUpdated(app.AppGUID);
                            message = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion(true)) + Environment.NewLine + Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                        }
                        else
                        {
                            TryCallInstalledAppsOnStartup(app.AppGUID);
                        }
                        ModalContentMessageBoxUtils.ShowMessage(message);
                    }
                }
            }
            catch { }    
        }

        /// <summary>
        /// Looks the GUID up among the loaded apps and, when found, runs its startup call so a
        /// newly installed app can work without restarting Revit; failures are ignored.
        /// </summary>
        private static void TryCallInstalledAppsOnStartup(string appGuid)
        {
            try
            {
                SmartRevitAppModel loadedApp = InstalledAppsModel.FindApp(appGuid);

                if (loadedApp != null)
                {
                    Start.TryToCallOnStartupForLoadedApp(loadedApp);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Batch version of AppInstalled that gathers every per-app message into one box.
        /// </summary>
        public static void AppsInstalled(List<AppDescription> apps)
        {
            try
            {
                if (!Utils.CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    MyApps.ReLoadMyApps();
                    if (appsReloaded != null)
                    {
                        appsReloaded();
                    }
                    string message = "";
                    foreach (AppDescription app in apps)
                    {
                        AppDescription appFromMyApps = MyApps.FindApp(app.AppGUID);
                        //a dock app may exist that is not to be installed
                        if (appFromMyApps != null && appFromMyApps.AppInstallStatus != AppStoreStatus.NotInstalled)
                        {
                            //add app for clear older version command controller
                            Controllers.UpdateApp.DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(app.AppGUID);
                            string singleMessage = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
                            if (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating"))
                            {
                                AppUpdated(app.AppGUID);
                                singleMessage = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion(true)) + Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                            }
                            else
                            {
                                TryCallInstalledAppsOnStartup(app.AppGUID);
                            }
                            // Messages are joined with a blank line between them. Example: A
                            // installed and B updated give "A installed", a blank line, then the B
                            // update text.
                            if (String.IsNullOrWhiteSpace(message))
                            {
                                message += singleMessage;
                            }
                            else
                            {
                                message += Environment.NewLine + Environment.NewLine + singleMessage;
                            }
                        }
                    }
                    // No box is shown when none of the apps ended up installed.
                    if (!String.IsNullOrWhiteSpace(message))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(message);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles completion of auto-updates started by UpdateAppsClicked. It does not reload
        /// MyApps before FindApp, so lookups use the list as it was last loaded.
        /// </summary>
        public static void AppsInstalledUpdate(List<SmartRevitAppBase> apps)
        {
            try
            {
                if (!Utils.CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    string message = "";
                    foreach (SmartRevitAppBase app in apps)
                    {
                        AppDescription appFromMyApps = MyApps.FindApp(app.AppGUID);
                        //a dock app may exist that is not to be installed
                        if (appFromMyApps != null && appFromMyApps.AppInstallStatus != AppStoreStatus.NotInstalled)
                        {
                            //add app for clear older version command controller
                            Controllers.UpdateApp.DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall(app.AppGUID);
                            string singleMessage = String.Format(Localization.GetString("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
                            if (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating"))
                            {
                                AppUpdated(app.AppGUID);
                                singleMessage = String.Format(Localization.GetString("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion(true)) + Environment.NewLine + Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                            }
                            else
                            {
                                TryCallInstalledAppsOnStartup(app.AppGUID);
                            }
                            if (String.IsNullOrWhiteSpace(message))
                            {
                                message += singleMessage;
                            }
                            else
                            {
                                message += Environment.NewLine + Environment.NewLine + singleMessage;
                            }
                        }
                    }
                    if (!String.IsNullOrWhiteSpace(message))
                    {
                        // The progress window shown by AutoUpdateAllAps is hidden first so it does
                        // not stay over the WinForms message box.
                        if (Ac.Gui.Forms.Progress.IsShown)
                        {
                            Ac.Gui.Forms.Progress.Hide();
                        }
                        System.Windows.Forms.MessageBox.Show(message, Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Target of AppCommands.AppClicked; a null app is ignored.
        /// </summary>
        public static void AppStoreButtonClick(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    AppClicked(app);
                }
            }
            catch { }
        }

        public static void GetTrialClicked(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    // Stores the app being asked for a trial before the trial form is shown. The
                    // FindAncestor result is not kept.
                    AppForTrial = app;
                    VisualTreeUtils.FindAncestor<System.Windows.Controls.Page>(MainFrame);
                    ModalContentMessageBoxUtils.ShowTrialForm();
                    
                }
            }
            catch { }
        }
        
        public static void AppUpdated(string appGuid)
        {
            try{
            // The Contains check keeps the list free of duplicates.
            if (!AppsUpdatedInThisRevitSession.Contains(appGuid))
            {
                AppsUpdatedInThisRevitSession.Add(appGuid);
            }
            }
            catch
            { }
        }

        /// <summary>
        /// True when the app is marked for uninstall or was updated in this session. AppClicked and
        /// InstallAllAfterActivation skip such apps.
        /// </summary>
        public static bool IsAppInRestartState(string appGuid)
        {
            return DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall(appGuid) || AppsUpdatedInThisRevitSession.Contains(appGuid);
        }

        #region Static Utils Work

        /// <summary>
        /// Path.GetTempPath ends with a separator, so the result is a subfolder path ending in a
        /// backslash, such as ...\Temp\TOOLS4BIM\.
        /// </summary>
        public static string GetTemporaryPath()
        {
            string company = "TOOLS4BIM\\";
            return Path.GetTempPath() + company;
        }

        public static void RaiseActivateAppClick(AppDescription app)
        {
            try
            {
                // No null check: with no handler the call throws and the catch swallows it, so
                // nothing happens.
                activateAppClick(app);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fires the single StoreTabLoaded handler if one is set; its exceptions are swallowed.
        /// </summary>
        internal static void RaiseStoreTabLoaded()
        {
            try
            {
                if (storeTabLoaded != null)
                {
                    storeTabLoaded();
                }
            }
            catch { }
        }

        #endregion

        public static void SetAcMuiLanguage()
        {
            try
            {
                // An empty or whitespace theme value falls back to "en". The same code is given to
                // both ConfigAppDomain and Localization so the two stay in step.
                string localization = ThemeManager.GetValue("LanguageTwoLetters");
                if (String.IsNullOrWhiteSpace(localization))
                {
                    localization = "en";
                }

                ConfigAppDomain.SetDesiredLanguage(localization);
                Localization.Language = localization;
            }
            catch
            {

            }
        }

        public static void SetDockVendorDomainValue()
        {
            try
            {
                // Passes the theme's vendor value to the domain configuration; errors are ignored.
                string vendor = ThemeManager.GetVendorValue();
                ConfigAppDomain.SetDockVendorDomainValue(vendor);
            }
            catch
            {

            }
        }

        internal static void AutoUpdateAllAps()
        {
            try
            {
                List<AppDescription> updatableApps = new List<AppDescription>();
                // The scan runs only when MyApps reports at least one update, so a zero
                // AppUpdateCount skips the loop even if an entry is Updatable.
                if (!CollectionUtils.IsNullOrEmptyIList(MyApps.MyApps) && MyApps.AppUpdateCount > 0)
                {
                    foreach (var myApp in MyApps.MyApps)
                    {
                        if (myApp != null && myApp.AppInstallStatus == AppStoreStatus.Updatable)
                        {
                            updatableApps.Add(myApp);
                        }
                    }
                }
                if (!CollectionUtils.IsNullOrEmptyIList(updatableApps))
                {
                    // The progress window is shown only when something needs updating.
                    Ac.Gui.Forms.Progress.Show(Localization.GetString("messageAutoUpdatingTools4BimApps", "Updating Dock applications"), true);
                    UpdateAppsClicked(updatableApps.ToList());
                }
            }
            catch
            {

            }
            // Runs after the catch, so the progress window is hidden on every path, even when
            // nothing was updated or an error was swallowed.
            Ac.Gui.Forms.Progress.Hide();
        }

        /// <summary>
        /// Like InstallAppsClicked, but it calls DownloadAppsForUpdate, whose installs come back
        /// through AppsInstalledUpdate. Errors use a WinForms box after hiding the progress window.
        /// </summary>
        public static void UpdateAppsClicked(List<AppDescription> apps)
        {
            try
            {
                string temporaryPath = GetTemporaryPath();
                string informationMessage = "";
                if (PermissionsChecker.CheckPermissionsInFolder(temporaryPath, ref informationMessage, true))
                {
                    if (RegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry())
                    {
                        if (apps != null && apps.Any())
                        {
                            apps.ForEach(x =>
                            {
                                if (x.AppInstallStatus == AppStoreStatus.Updatable)
                                {
                                    x.State = Localization.GetString("messageUpdating", "Updating");
                                }
                            });
                            AppsDownloader.DownloadAppsForUpdate(apps);
                        }
                    }
                }
                else
                {
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(String.Format(Localization.GetString("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), temporaryPath, informationMessage), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

            }
            catch
            { }
        }
    }
}
