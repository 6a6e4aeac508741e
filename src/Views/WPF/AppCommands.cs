using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Ac.Dock.Api.Model.Apps;
using Ac.Mui;
using Localization = Ac.Mui.Localization;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// Class create Commands to use on WPF Items
    /// </summary>
    public class AppCommands
    {
        #region Commands

        /// <summary>
        /// Each command is created lazily on first read of its property and then reused, so all
        /// bindings share one instance unless a setter replaces it.
        /// </summary>
        private static ICommand _uninstallApp;
        private static ICommand _hideApp;
        private static ICommand _hideAppToolWindow;
        private static ICommand _unhideApp;
        private static ICommand _AppStoreAppClick;
        private static ICommand _openLink;
        private static ICommand _openLinkifNotEmpty;

        private static ICommand _sendSupportMail;
        private static ICommand _getTrial;
        private static ICommand _closeTrialWindow;

        private static ICommand _downloadAndRunFile;
        private static ICommand _openGettingStartedLink;
        private static ICommand _openActivateAppInMyToolsTab;

        /// <summary>
        /// Called when an app from the store is clicked
        /// </summary>
        public static Action<AppDescription> AppClicked;

        /// <summary>
        /// Activate app from store
        /// </summary>
        public static ICommand OpenActivateAppInMyToolsTab
        {
            get
            {
                // Takes an AppDescription, switches to the My Tools tab and asks for activation
                // once the store tab has loaded.
                if (_openActivateAppInMyToolsTab == null)
                    _openActivateAppInMyToolsTab = new RelayCommand(param => OpenActivateApplicationInMyToolsTab(param));
                return _openActivateAppInMyToolsTab;
            }
            set
            {
                _openActivateAppInMyToolsTab = value;
            }
        }

        /// <summary>
        /// Raised when a trial is requested
        /// </summary>
        public static event Action<AppDescription> GetTrialRequested;

        /// <summary>
        /// Command to close message box on Get Trial
        /// </summary>
        public static ICommand CloseTrialWindow
        {
            get
            {
                // Takes no parameter that matters; it only closes the modal message window opened
                // for the trial.
                if (_closeTrialWindow == null)
                    _closeTrialWindow = new RelayCommand(param => CloseTrialWindowNow(param));
                return _closeTrialWindow;
            }
            set
            {
                _closeTrialWindow = value;
            }
        }

        /// <summary>
        /// Command to request a trial with param "AppDescription"
        /// </summary>
        public static ICommand GetTrial
        {
            get
            {
                // GetTrialClick raises GetTrialRequested directly, so at least one handler must be
                // attached before this command runs.
                if (_getTrial == null)
                    _getTrial = new RelayCommand(param => GetTrialClick(param));
                return _getTrial;
            }
            set
            {
                _getTrial = value;
            }
        }

        /// <summary>
        /// Command to handle a click on a store app with param "AppDescription"
        /// </summary>
        public static ICommand AppStoreAppClick
        {
            get
            {
                // The click is passed to AppClicked; with no handler attached, the click does
                // nothing.
                if (_AppStoreAppClick == null)
                    _AppStoreAppClick = new RelayCommand(param => AppClick(param));
                return _AppStoreAppClick;
            }
            set
            {
                _AppStoreAppClick = value;
            }
        }


        /// <summary>
        /// Command to open public web site with param "url"
        /// </summary>
        public static ICommand OpenLink
        {
            get
            {
                // An empty or missing url is not ignored here; OpenUrl falls back to the
                // "LogoResourceToolTip" theme value.
                if (_openLink == null)
                    _openLink = new RelayCommand(param => OpenUrl(param));
                return _openLink;
            }
            set
            {
                _openLink = value;
            }
        }

        /// <summary>
        /// Command to open public web site with param "url"
        /// </summary>
        public static ICommand OpenLinkIfNotEmpty
        {
            get
            {
                // Unlike OpenLink, this does nothing when the url is empty, with no fallback link.
                if (_openLinkifNotEmpty == null)
                    _openLinkifNotEmpty = new RelayCommand(param => OpenUrlIfNotEmpty(param));
                return _openLinkifNotEmpty;
            }
            set
            {
                _openLinkifNotEmpty = value;
            }
        }

        /// <summary>
        /// Commang to open Export Licenses XML form from link, with function to create email sender to Support
        /// </summary>
        public static ICommand SupportMailWithLicenses
        {
            get
            {
                // A "mailto" link builds a support email; any other non-empty link opens in the
                // browser.
                if (_sendSupportMail == null)
                    _sendSupportMail = new RelayCommand(param => SendSupportMailWithLicenses(param));
                return _sendSupportMail;
            }
            set
            {
                _sendSupportMail = value;
            }
        }

        /// <summary>
        /// Command to open url of GettingSatarted link on user guide page
        /// </summary>
        public static ICommand OpenGettingStartedLink
        {
            get
            {
                // The command parameter is ignored and the link always comes from the theme.
                if (_openGettingStartedLink == null)
                    _openGettingStartedLink = new RelayCommand(param => OpenUrl(Views.Themes.ThemeManager.GetGettingStartedLink()));
                return _openGettingStartedLink;
            }
            set
            {
                _openGettingStartedLink = value;
            }
        }

        /// <summary>
        /// Uninstall Application from Installed Apps List
        /// </summary>
        public static ICommand UninstallApp
        {
            get
            {
                if (_uninstallApp == null)
                {
                    _uninstallApp = new RelayCommand(param => UninstallApplication(param));
                }
                return _uninstallApp;
            }
            set
            {
                _uninstallApp = value;
            }
        }

        /// <summary>
        /// Hide application from App Window UI and show message "To unhide this tool, go to Store -> My Tools"
        /// </summary>
        public static ICommand HideAppToolWindow
        {
            get
            {
                if (_hideAppToolWindow == null)
                {
                    // The true flag adds the hint about unhiding through Store -> My Tools, which
                    // is shown only when hiding from the tool window.
                    _hideAppToolWindow = new RelayCommand(param => HideApplication(param, true));
                }
                return _hideAppToolWindow;
            }
            set
            {
                _hideAppToolWindow = value;
            }
        }

        /// <summary>
        /// Hide application from App Window UI
        /// </summary>
        public static ICommand HideApp
        {
            get
            {
                if (_hideApp == null)
                {
                    // Hides without the hint; used from the store, where the user can already
                    // unhide the tool.
                    _hideApp = new RelayCommand(param => HideApplication(param));
                }
                return _hideApp;
            }
            set
            {
                _hideApp = value;
            }
        }

        /// <summary>
        /// Downlaod and run file in browser if possible
        /// </summary>
        public static ICommand DownloadAndRunFile
        {
            get
            {
                if (_downloadAndRunFile == null)
                {
                    // A url that ends in a file name is downloaded; any other url is opened as a
                    // link.
                    _downloadAndRunFile = new RelayCommand(param => DownloadAndLaunch(param));
                }
                return _downloadAndRunFile;
            }
            set
            {
                _downloadAndRunFile = value;
            }
        }

        /// <summary>
        /// Unhide application from App Window UI
        /// </summary>
        public static ICommand UnhideApp
        {
            get
            {
                if (_unhideApp == null)
                {
                    // Despite its name, this command toggles visibility rather than only showing
                    // the tool.
                    _unhideApp = new RelayCommand(param => UnhideApplication(param));
                }
                return _unhideApp;
            }
            set
            {
                _unhideApp = value;
            }
        }

        #endregion Commands

        #region Action implementation

        /// <summary>
        /// Hide Application from Installed Apps Window
        /// </summary>
        /// <param name="parameters">guid of application</param>
        public static void HideApplication(object parameters, bool isFrommToolWindow = false)
        {
            try
            {
                // The parameter is the app GUID as a string; null, blank or unknown GUIDs are
                // ignored without any message.
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        //find application from Installed app list with appGuid
                        SmartRevitAppModel app = InstalledAppsModel.FindApp(appGuid);
                        if (app != null)
                        {
                            // The in-memory flag is set first so SetAppVisibility persists the new
                            // value to the registry.
                            app.IsVisibleInAppWindow = false;
                            RegisterAppToRegistryController.SetAppVisibility(app);

                            if (isFrommToolWindow)
                            {
                                //show not for store, only to tool window
                                string tip = Localization.GetString("messageHintHowToUnhideThisTool",
                                    "To unhide this tool, go to Store -> My Tools");
                                ModalContentMessageBoxUtils.ShowMessage(tip);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Toggle visibility of Application in Installed Apps Window
        /// </summary>
        /// <param name="parameters">guid of application</param>
        public static void UnhideApplication(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        //find application from Installed app list with appGuid
                        SmartRevitAppModel app = InstalledAppsModel.FindApp(appGuid);
                        if (app != null)
                        {
                            // Toggle: a hidden app becomes visible and a visible app becomes
                            // hidden, and the result is persisted.
                            app.IsVisibleInAppWindow = !app.IsVisibleInAppWindow;
                            RegisterAppToRegistryController.SetAppVisibility(app);

                            try
                            {
                                // The dock toolbar is created only when the app becomes visible
                                // and has no Menu yet, so repeated unhides do not create it twice.
                                if (app.IsVisibleInAppWindow && app.Menu == null)  //show toolbar
                                {
                                    app.ToolbarManager.CreateToolbar(app); //Create dock toolbar before show UI Panel
                                }
                                else if (!app.IsVisibleInAppWindow)              //hide toolbar
                                {
                                    app.ToolbarManager.HideToolbar(app);           //Hide revit toolbar to never show
                                }
                            }
                            catch
                            {

                            }
                       }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Process to run uninstall command for application
        /// </summary>
        /// <param name="parameters">
        /// guid string of selected Installed Application
        /// </param>
        public static async void UninstallApplication(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    string appGuid = parameters.ToString();
                    if (!string.IsNullOrWhiteSpace(appGuid))
                    {
                        //find application from Installed app list with appGuid
                        SmartRevitAppModel app = null;
                        // Looks through the loaded apps with a linear scan on an exact GUID match;
                        // the first match wins.
                        foreach (var currentApp in InstalledAppsModel.LoadedApps)
                        {
                            if (currentApp.AppGUID == appGuid)
                            {
                                app = currentApp;
                                break;
                            }
                        }

                        if (app != null)
                        {
                            //is sure to uninstall App
                            bool isOk = await ModalContentMessageBoxUtils.ShowYesNoMessage(string.Format(Localization.GetString("messageQuestionAreYouSureToUninstallTool", "Are you sure you want to uninstall \"{0}\"?"), app.AppName));
                            if (isOk)
                            {
                                try
                                {
                                    // The progress window stays open until either the success
                                    // message replaces it or CloseWindow runs.
                                    ModalContentMessageBoxUtils.ShowProgressWaiting();

                                    //check if directory exist, then mark to uninstall
                                    if (DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(app.AppGUID))
                                    {
                                        //reload my apps list
                                        ApplicationControllers.ReloadMyAppsLite();

                                        //close window and show message
                                        if (ApplicationControllers.AfterUninstall != null)
                                        {
                                            ApplicationControllers.AfterUninstall();
                                        }
                                        // Only {0} (the app name) appears in the default text; the
                                        // version argument is unused unless a localized string
                                        // includes {1}.
                                        string message = string.Format(Localization.GetString("messageToolUninstalledSuccessfully", "\"{0}\" was uninstalled successfully.\n\nTo completely remove, restart Revit."), app.AppName, app.GetDisplayVersion(false));
                                        ModalContentMessageBoxUtils.ShowMessage(message);
                                    }
                                    else //close window and show proper message.
                                    {
                                        // When marking fails, the progress window is closed with
                                        // no message.
                                        ModalContentMessageBoxUtils.CloseWindow();
                                    }
                                }
                                catch
                                {
                                    // The progress window is always closed on error so the modal
                                    // overlay cannot stay stuck.
                                    ModalContentMessageBoxUtils.CloseWindow();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Process to run open url Action links from store
        /// </summary>
        /// <param name="parameters">
        /// AppDescription object from the app in the index page
        /// </param>
        public static void AppClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    // Parameters that are not an AppDescription are ignored without any message.
                    AppDescription app = parameters as AppDescription;
                    if (app != null)
                    {
                        if (AppClicked != null)
                            AppClicked(app);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Process to request a trial from store
        /// </summary>
        /// <param name="parameters">
        /// AppDescription object from the app in the index page
        /// </param>
        public static void GetTrialClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    AppDescription app = parameters as AppDescription;
                    if (app != null)
                    {
                        // GetTrialRequested is raised without a null check; if no one has
                        // subscribed, the call throws and the catch below swallows it.
                        if (app != null)
                            GetTrialRequested(app);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Process to run open url Action 
        /// </summary>
        private static void OpenUrl(object param)
        {
            try
            {
                // XAML can bind an XmlNode from an XML data source; its InnerText holds the url.
                if (param is XmlNode)
                {
                    param = ((XmlNode)param).InnerText;
                }

                //if still not exist, try get from application settings
                if (param == null || (param != null && string.IsNullOrWhiteSpace(param.ToString())))
                {
                    param = Themes.ThemeManager.GetValue("LogoResourceToolTip"); 
                }

                HttpLinkLauncher.OpenLink(param.ToString());
            }
            catch { } //to be sure that no sting few here
        }

        /// <summary>
        /// Process to run open url Action 
        /// </summary>
        private static void OpenUrlIfNotEmpty(object param)
        {
            try
            {
                if (param is XmlNode)
                {
                    param = ((XmlNode)param).InnerText;
                }

                //Open url only if not empty
                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    HttpLinkLauncher.OpenLink(param.ToString());
                }
            }
            catch { } //to be sure that no sting few here
        }

        /// <summary>
        /// Command function for opening Export Licenses XML form from link, with function to create email sender to Support
        /// </summary>
        /// <param name="param"></param>
        private static void SendSupportMailWithLicenses(object param)
        {
            try
            {
                if (param is XmlNode)
                {
                    param = ((XmlNode)param).InnerText;
                }
                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    string link = param.ToString();
                    // The match is case-sensitive, so "MAILTO:" goes to the browser branch
                    // instead.
                    if (link.StartsWith("mailto"))
                    {
                        Views.Themes.General.ItemStylesGeneral.SendAgaSupportEmail(link);
                    }
                    else
                    {
                        HttpLinkLauncher.OpenLink(link);
                    }
                }
            }
            catch { } //to be sure that no sting few here
        }

        /// <summary>
        /// Close Trial Window (Other byttons are ok, yes, no)
        /// </summary>
        /// <param name="param"></param>
        private static void CloseTrialWindowNow(object param)
        {
            ModalContentMessageBoxUtils.CloseWindow(); 
        }

        /// <summary>
        /// Download file to the Temp
        /// </summary>
        private static void DownloadAndLaunch(object url)
        {
            try
            {
                //try download if file link
                string name = Path.GetFileName(url.ToString());
                if (!string.IsNullOrWhiteSpace(name)) //it is exe, msi file link
                {
                    // The downloader is created and not kept; its constructor alone starts the
                    // work.
                    new DockFileDowloader(url.ToString());
                }
                else
                    OpenUrl(url);
            }
            catch { }
        }

        public static void OpenActivateApplicationInMyToolsTab(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    AppDescription app = parameters as AppDescription;
                    if (app != null)
                    {
                        // The handler is added to StoreTabLoaded and never removed, so each call
                        // adds one more activation that runs on every later load of the store tab.
                        Action onStoreLoaded = () =>
                        {
                            ApplicationControllers.RaiseActivateAppClick(app);
                        };

                        ApplicationControllers.StoreTabLoaded += onStoreLoaded;

                        //go to My Tools tab
                        ApplicationControllers.OpenMyToolsTab();
                    }
                }
            }
            catch { }
        }

        #endregion Action implementation
    }
}
