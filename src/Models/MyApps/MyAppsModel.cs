/*
 * Builds the "my apps" list by merging locally installed apps with the apps offered by the app
 * store source. ReLoadMyApps is the entry point: it refreshes the installed apps, swaps in an
 * empty MyApps and runs LoadMyApps. LoadMyApps adds installed apps first, then adds shop apps
 * whose GUID is not yet present, and copies shop status and URLs onto entries that already exist.
 * Each entry gets an activation status from the licence singleton, an install or update status
 * from a version comparison, and a commercial-only flag for names in a fixed list. Setters raise
 * PropertyChanged so bound views follow AppSource, AppUpdateCount and MyApps.
 */
using Ac.Dock.Api.Model.Apps;
using Ac.Mui;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Models.NLM;
using Ixvira.SmartRevit.Views.Themes;
using Ixvira.SmartRevit.Views.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace Ixvira.SmartRevit.Models.MyApps
{
    public class MyAppsModel : INotifyPropertyChanged
    {
        private AppStoreFilterModel appStoreFilter = new AppStoreFilterModel();

        [XmlIgnore] //Don't save this model
        public AppStoreFilterModel AppStoreFilter
        {
            get { return appStoreFilter; }
            set { appStoreFilter = value; }
        }

        /// <summary>
        /// Created anew on every LoadMyApps call; GetAvailableShopApps and GetLattestDockFromShop
        /// return null until it is set.
        /// </summary>
        private AppStoreSource appSource;
        public AppStoreSource AppSource
        {
            get { return appSource; }
            set
            {
                appSource = value;
                OnPropertyChanged("AppSource");
            }
        }

        /// <summary>
        /// Number of MyApps entries whose install status is Update, recomputed at the end of each
        /// LoadMyApps.
        /// </summary>
        private int appUpdateCount;
        public int AppUpdateCount
        {
            get
            {
                return appUpdateCount;
            }
            set
            {
                appUpdateCount = value;
                OnPropertyChanged("AppUpdateCount");
            }
        }

        private ObservableCollectionWithItemChangeEvent<AppDescription> myApps = new ObservableCollectionWithItemChangeEvent<AppDescription>();

        public ObservableCollectionWithItemChangeEvent<AppDescription> MyApps
        {
            get => myApps;
            set
            {
                myApps = value;
                OnPropertyChanged("MyApps");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Short names of apps that are forced to OnlyCommercial = true no matter what the shop
        /// reports.
        /// </summary>
        private List<string> _specificAppsWithoutTrial = new List<string>()
        {
            "FABWindow"
        };        

        public MyAppsModel()
        {
            AppStoreFilter = new AppStoreFilterModel();
        }

        /// <summary>
        /// Any exception from reading licences is shown to the user rather than thrown to the
        /// caller.
        /// </summary>
        public void ReadLicences()
        {
            try
            {
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch (Exception ex)
            {
                Ac.Gui.Forms.ExceptionHandler.Show(ex);
            }
        }

        /// <summary>
        /// Fills MyApps, which ReLoadMyApps has just emptied, so FindApp only matches entries added
        /// during this pass.
        /// </summary>
        private void LoadMyApps()
        {
            // Cleared before the source is created and queried so that only this load can leave a
            // message in it.
            ApplicationControllers.ErrorMessageOnConnection = string.Empty;
            AppSource = Models.AppStore.AppStoreSource.CreateDefaultAndInit();
            // Null when no source is available; in that case only installed apps are listed and no
            // shop data is merged.
            var appsFromShop = GetAvailableShopApps();


            string vendor = ThemeManager.GetValue("Vendor");

            foreach (var app in InstalledAppsModel.LoadedApps)
            {                
                if (app != null)
                {
                    app.AppInstallStatus = AppStoreStatus.Installed;
                    FillAppActivationStatus(app);
                    // Installed apps sharing a GUID are added only once; the first one loaded
                    // wins.
                    if (FindApp(app.AppGUID) == null)
                    {
                        MyApps.Add(app);
                    }

                    if (appsFromShop != null) UpdateInstalledHelpURL(appsFromShop, app, vendor);
                    
                    // Runs after UpdateInstalledHelpURL, which overwrites OnlyCommercial from the
                    // shop, so listed names stay commercial-only.
                    SetOnlyCommerceIfSpecific(app);
                }
            }

            if (appsFromShop != null)
            {
                foreach (var appInStore in appsFromShop.Apps)
                {                    
                    // Shop apps get the same forced flag before they are added or their values are
                    // copied.
                    SetOnlyCommerceIfSpecific(appInStore);
                    FillAppActivationStatus(appInStore);
                    FillAppInstallStatus(appInStore);
                    // A shop app whose GUID is already present does not create a second entry;
                    // instead its freshly computed status, commerce type and URLs replace those of
                    // the installed entry.
                    if (FindApp(appInStore.AppGUID) == null)
                    {
                        MyApps.Add(appInStore);
                    }
                    else
                    {
                        try
                        {
                            var existing = FindApp(appInStore.AppGUID);
                            existing.ActivationStatus = appInStore.ActivationStatus;
                            existing.AppInstallStatus = appInStore.AppInstallStatus;
                            existing.AppCommerceType = appInStore.AppCommerceType;

                            existing.IconUrl = appInStore.IconUrl;
                            existing.InstallerUrl = appInStore.InstallerUrl;
                            existing.WhatsNewUrl = appInStore.WhatsNewUrl;
                            existing.BuyAppUrl = appInStore.BuyAppUrl;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Only FillAppInstallStatus assigns Update, so an installed app counts here only
            // through the copy from its shop entry. Example: installed 1.2 and shop 1.3 under the
            // Notify setting gives a count of 1.
            AppUpdateCount = myApps.Count(x => x.AppInstallStatus == AppStoreStatus.Update);
        }

        /// <summary>
        /// Set only commerce only if app is specifically ticketed.
        /// </summary>
        /// <param name="app"></param>
        private void SetOnlyCommerceIfSpecific(AppDescription app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                {
                    app.OnlyCommercial = true;
                }
            }
            catch
            {}   
        }

        /// <summary>
        /// Overload for installed apps; same rule as the AppDescription version.
        /// </summary>
        private void SetOnlyCommerceIfSpecific(SmartRevitAppModel app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                {
                    app.OnlyCommercial = true;
                }
            }
            catch
            {}
        }

        /// <summary>
        /// HelpUrl is replaced only by a non-blank, different shop value, while OnlyCommercial,
        /// Description, ToolGroup and AppCommerceType are always taken from the shop.
        /// </summary>
        private void UpdateInstalledHelpURL(AvailableApps shopApps, SmartRevitAppModel installedApp, string vendor)
        {
            if (shopApps != null && installedApp != null && !String.IsNullOrWhiteSpace(installedApp.AppGUID))
            {
                var appInShop = shopApps.FindApp(installedApp.AppGUID);
                if (appInShop != null)
                {
                    if (!String.IsNullOrWhiteSpace(appInShop.HelpUrl) && appInShop.HelpUrl != installedApp.HelpUrl)
                    {
                        installedApp.HelpUrl = appInShop.HelpUrl;
                    }

                    installedApp.OnlyCommercial = appInShop.OnlyCommercial;
                    installedApp.Description = appInShop.Description;
                    installedApp.ToolGroup = appInShop.ToolGroup;
                    installedApp.AppCommerceType = appInShop.AppCommerceType;

                    // Only for the "AGA" vendor are the about, buy, what's-new and installer URLs
                    // refreshed, each only when the shop value is non-blank and differs.
                    if (vendor == "AGA")
                    {
                        if (!String.IsNullOrWhiteSpace(appInShop.AboutProductUrl) && 
                            appInShop.AboutProductUrl != installedApp.AboutProductUrl)
                        {
                            installedApp.AboutProductUrl = appInShop.AboutProductUrl;
                        }

                        if (!String.IsNullOrWhiteSpace(appInShop.BuyAppUrl) &&
                            appInShop.BuyAppUrl != installedApp.BuyAppUrl)
                        {
                            installedApp.BuyAppUrl = appInShop.BuyAppUrl;
                        }

                        if (!String.IsNullOrWhiteSpace(appInShop.WhatsNewUrl) &&
                           appInShop.WhatsNewUrl != installedApp.WhatsNewUrl)
                        {
                            installedApp.WhatsNewUrl = appInShop.WhatsNewUrl;
                        }

                        if (!String.IsNullOrWhiteSpace(appInShop.InstallerUrl) &&
                           appInShop.InstallerUrl != installedApp.InstallerUrl)
                        {
                            installedApp.InstallerUrl = appInShop.InstallerUrl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points an installed app's IconLocation at a local copy of the shop icon. The copy is
        /// stored in the temporary folder under the URL's file name.
        /// </summary>
        public void UpdateIconLocationTemp(AppDescription existing, AppDescription appInStore)
        {
            try
            {
                var dockApp = existing as SmartRevitAppModel;
                if (dockApp != null)
                {
                    string iconFile = ApplicationControllers.GetTemporaryPath() + Path.GetFileName(appInStore.IconUrl);
                    var oldIconPath = dockApp.IconLocation;

                    // An icon file already on disk is reused without downloading again.
                    if (!File.Exists(iconFile))
                    {
                        using (WebClient wc = new WebClient())
                        {
                            try
                            {
                                // When Start.UseDefaultProxy is set, the download goes through the
                                // system proxy for the icon URL with the default network
                                // credentials. Failures while setting this up are ignored and
                                // leave the client's own proxy in place.
                                if (Start.UseDefaultProxy &&
                                    !Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl)), appInStore.IconUrl))
                                {
                                    Uri uri = WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl));
                                    WebProxy wp = new WebProxy(uri, false);
                                    wp.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    wc.Proxy = wp;
                                }
                            }
                            catch
                            { }

                            wc.DownloadFile(appInStore.IconUrl, iconFile);
                        }
                    }

                    // IconLocation changes only if the file now exists. A failed download is
                    // swallowed by the outer catch and leaves the old location.
                    if (File.Exists(iconFile))
                    {
                        dockApp.IconLocation = iconFile;
                    }
                }
            }
            catch
            {}
        }

        public AppDescription FindApp(string appGuid)
        {
            // Exact, case-sensitive GUID match; returns null when nothing matches.
            return this.MyApps.FirstOrDefault(x => x.AppGUID == appGuid);
        }

        /// <summary>
        /// Starts from the shop app's status and sets Installed when a local copy with the same
        /// GUID exists.
        /// </summary>
        private void FillAppInstallStatus(AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    var installedApp = InstalledAppsModel.FindApp(app.AppGUID);
                    if (installedApp != null)
                    {
                        app.AppInstallStatus = AppStoreStatus.Installed;
                        // Update is considered only under the Notify or Auto update settings.
                        // Example: local "2.1.0" against shop "2.2" compares lower, so the status
                        // becomes Update. If either version string fails to parse, the app stays
                        // Installed.
                        if ((SettingsModel.UpdateActionSetting == UpdateAction.Notify) || (SettingsModel.UpdateActionSetting == UpdateAction.Auto))
                        {
                            Version dockAppVersion = null, appInStoreVersion = null;
                            if (Version.TryParse(installedApp.Version, out dockAppVersion) && Version.TryParse(app.Version, out appInStoreVersion) && dockAppVersion.CompareTo(appInStoreVersion) < 0)
                            {
                                app.AppInstallStatus = AppStoreStatus.Update;
                            }
                        }
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Leaves the previous status in place if the licence lookup throws.
        /// </summary>
        private void FillAppActivationStatus(AppDescription app)
        {
            try
            {
                if(app != null)
                {
                    app.ActivationStatus = ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(app);
                }
            }
            catch
            {}          
        }

        public void ReLoadMyApps()
        {
            // Installed apps are reloaded first so LoadMyApps reads current
            // InstalledAppsModel.LoadedApps.
            Controllers.AppsController.ReloadInstalledApps();
            // Setting null and then a new collection raises PropertyChanged twice; bound views see
            // null and then an empty list before LoadMyApps fills it.
            this.MyApps = null;
            this.MyApps = new ObservableCollectionWithItemChangeEvent<AppDescription>();
            LoadMyApps();
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public AvailableApps GetAvailableShopApps()
        {
            if (AppSource != null)
            {
                return AppSource.GetAvailableApps();
            }

            return null;
        }

        /// <summary>
        /// Asks the source for the dock matching ApplicationControllers.CurrentRevitVersion; null
        /// without a source.
        /// </summary>
        public Dock GetLattestDockFromShop()
        {
            if (AppSource != null)
            {
                return AppSource.GetLattestDock(ApplicationControllers.CurrentRevitVersion);
            }

            return null;
        }

        /// <summary>
        /// Maps feature names to app names through the shop list reached via
        /// ApplicationControllers.MyApps. Example: ["A", "B"], where only "A" matches an app named
        /// "Alpha", gives ["Alpha", "B"]. Without shop data the input list itself is returned.
        /// </summary>
        public List<string> GetAppNamesFromShopByFeatures(List<string> features)
        {
            var shopApps = ApplicationControllers.MyApps.GetAvailableShopApps();
            if (shopApps != null)
            {
                List<string> appNames = new List<string>();
                AppDescription app;
                foreach (string feature in features)
                {
                    app = shopApps.FindAppByFeatureName(feature);
                    if (app != null)
                    {
                        appNames.Add(app.AppName);
                    }
                    else //Fallback
                    {
                        appNames.Add(feature);
                    }
                }

                return appNames;
            }
            else
            {
                return features;
            }
        }
    }
}
