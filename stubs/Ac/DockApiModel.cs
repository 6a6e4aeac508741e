// Stand-in for the add-in maker's library Ac.Dock.Api (tool models and their enums),
// written from the callers in src/.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Ac.Dock.Api.Model
{
    public enum DocVendor
    {
        AGA
    }
}

namespace Ac.Dock.Api.Model.Apps
{
    /// <summary>
    /// Install status of a tool. Install is the same value as NotInstalled and Update the same
    /// value as Updatable (the views test one name, the controllers the other). The two alias
    /// names are [XmlIgnore], so XmlSerializer writes and reads each value under one name.
    /// </summary>
    public enum AppStoreStatus
    {
        NotInstalled = 0,
        [XmlIgnore]
        Install = NotInstalled,
        Installed = 1,
        Updatable = 2,
        [XmlIgnore]
        Update = Updatable,
        ComingSoon = 3,
        INSTALLING = 4,
        DOWNLOADING = 5
    }

    /// <summary>
    /// Commercial is the default, so an entry that says nothing stays under the licence check.
    /// Stored in the registry by name.
    /// </summary>
    public enum AppCommercialType
    {
        Commercial = 0,
        Paid,
        Free,
        Sponsored,
        FreeTool,
        OpenSource
    }

    /// <summary>
    /// Evaluation (the default) means not activated.
    /// </summary>
    public enum AppActivationStatus
    {
        Evaluation = 0,
        Free,
        Valid,
        Trial
    }

    /// <summary>
    /// Stored in the registry by name.
    /// </summary>
    public enum ToolGroup
    {
        General
    }

    /// <summary>
    /// A tool as the store catalogue describes it (read with XmlSerializer into a list of
    /// AppDescription; a catalogue may also hold Pack entries). Runtime-only members are
    /// [XmlIgnore]. Every property raises PropertyChanged.
    /// </summary>
    [XmlInclude(typeof(Pack))]
    public class AppDescription : INotifyPropertyChanged
    {
        private string appGuid;
        private string appName;
        private string appShortName;
        private string version;
        private string description;
        private string installerUrl;
        private string iconUrl;
        private string helpUrl;
        private string whatsNewUrl;
        private string buyAppUrl;
        private string aboutProductUrl;
        private AppStoreStatus appInstallStatus;
        private AppCommercialType appCommerceType;
        private AppActivationStatus activationStatus;
        private ToolGroup toolGroup;
        private bool onlyCommercial;
        private object state;
        private string installTempFilePath;
        private string installPathFinal;
        private int instalProgress;

        public event PropertyChangedEventHandler PropertyChanged;

        public AppDescription()
        {
        }

        public string AppGUID
        {
            get { return appGuid; }
            set { appGuid = value; OnPropertyChanged("AppGUID"); }
        }

        public string AppName
        {
            get { return appName; }
            set { appName = value; OnPropertyChanged("AppName"); }
        }

        /// <summary>
        /// The name the licences use for this tool.
        /// </summary>
        public string AppShortName
        {
            get { return appShortName; }
            set { appShortName = value; OnPropertyChanged("AppShortName"); }
        }

        public string Version
        {
            get { return version; }
            set { version = value; OnPropertyChanged("Version"); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged("Description"); }
        }

        public string InstallerUrl
        {
            get { return installerUrl; }
            set { installerUrl = value; OnPropertyChanged("InstallerUrl"); }
        }

        public string IconUrl
        {
            get { return iconUrl; }
            set { iconUrl = value; OnPropertyChanged("IconUrl"); }
        }

        public string HelpUrl
        {
            get { return helpUrl; }
            set { helpUrl = value; OnPropertyChanged("HelpUrl"); }
        }

        public string WhatsNewUrl
        {
            get { return whatsNewUrl; }
            set { whatsNewUrl = value; OnPropertyChanged("WhatsNewUrl"); }
        }

        public string BuyAppUrl
        {
            get { return buyAppUrl; }
            set { buyAppUrl = value; OnPropertyChanged("BuyAppUrl"); }
        }

        public string AboutProductUrl
        {
            get { return aboutProductUrl; }
            set { aboutProductUrl = value; OnPropertyChanged("AboutProductUrl"); }
        }

        public AppStoreStatus AppInstallStatus
        {
            get { return appInstallStatus; }
            set
            {
                appInstallStatus = value;
                OnPropertyChanged("AppInstallStatus");
                OnPropertyChanged("IsInstallProgressVisible");
            }
        }

        public AppCommercialType AppCommerceType
        {
            get { return appCommerceType; }
            set { appCommerceType = value; OnPropertyChanged("AppCommerceType"); }
        }

        public ToolGroup ToolGroup
        {
            get { return toolGroup; }
            set { toolGroup = value; OnPropertyChanged("ToolGroup"); }
        }

        /// <summary>
        /// True when the tool is sold without a trial.
        /// </summary>
        public bool OnlyCommercial
        {
            get { return onlyCommercial; }
            set { onlyCommercial = value; OnPropertyChanged("OnlyCommercial"); }
        }

        /// <summary>
        /// Worked out from the licences at run time.
        /// </summary>
        [XmlIgnore]
        public AppActivationStatus ActivationStatus
        {
            get { return activationStatus; }
            set { activationStatus = value; OnPropertyChanged("ActivationStatus"); }
        }

        /// <summary>
        /// Free-form marker set by the dock (for instance the localized "Updating" text).
        /// </summary>
        [XmlIgnore]
        public object State
        {
            get { return state; }
            set { state = value; OnPropertyChanged("State"); }
        }

        /// <summary>
        /// The downloaded package.
        /// </summary>
        [XmlIgnore]
        public string InstallTempFilePath
        {
            get { return installTempFilePath; }
            set { installTempFilePath = value; OnPropertyChanged("InstallTempFilePath"); }
        }

        /// <summary>
        /// The folder the package is extracted into.
        /// </summary>
        [XmlIgnore]
        public string InstallPathFinal
        {
            get { return installPathFinal; }
            set { installPathFinal = value; OnPropertyChanged("InstallPathFinal"); }
        }

        /// <summary>
        /// Download progress in percent (0-100).
        /// </summary>
        [XmlIgnore]
        public int InstalProgress
        {
            get { return instalProgress; }
            set
            {
                instalProgress = value;
                OnPropertyChanged("InstalProgress");
                OnPropertyChanged("IsInstallProgressVisible");
            }
        }

        /// <summary>
        /// True while the tool is downloading or installing: status DOWNLOADING or INSTALLING,
        /// or a download progress between 1 and 99 percent.
        /// </summary>
        [XmlIgnore]
        public bool IsInstallProgressVisible
        {
            get
            {
                return AppInstallStatus == AppStoreStatus.DOWNLOADING
                    || AppInstallStatus == AppStoreStatus.INSTALLING
                    || (InstalProgress > 0 && InstalProgress < 100);
            }
        }

        /// <summary>
        /// Not installed yet and the store gives a package to download.
        /// </summary>
        public bool CanBeInstalled()
        {
            return AppInstallStatus == AppStoreStatus.NotInstalled && !String.IsNullOrWhiteSpace(InstallerUrl);
        }

        /// <summary>
        /// Installed, with or without a newer version in the store.
        /// </summary>
        public bool IsAppInstalled()
        {
            return AppInstallStatus == AppStoreStatus.Installed || AppInstallStatus == AppStoreStatus.Updatable;
        }

        /// <summary>
        /// Any activation status but Evaluation: a licence (Valid, Trial) or a free tool (Free).
        /// </summary>
        public bool IsAppTrialOrActivated()
        {
            return ActivationStatus != AppActivationStatus.Evaluation;
        }

        public bool IsAppTrial()
        {
            return ActivationStatus == AppActivationStatus.Trial;
        }

        /// <summary>
        /// The version for messages: full gives every part of the version, otherwise only
        /// "major.minor". A version that does not parse is returned as it is; none gives "".
        /// </summary>
        public string GetDisplayVersion(bool full)
        {
            if (String.IsNullOrWhiteSpace(Version))
            {
                return "";
            }
            System.Version parsed;
            if (!System.Version.TryParse(Version.Trim(), out parsed))
            {
                return Version;
            }
            return full ? parsed.ToString() : parsed.ToString(2);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A tool installed in Revit, as read from its folder and the registry.
    /// </summary>
    public class SmartRevitAppBase : AppDescription
    {
        private string appConfigLocation;
        private string revitVersion;
        private string appLocation;
        private string assemblyName;
        private string iconLocation;
        private bool isVisibleInAppWindow = true;
        private bool isVisibleInRevitRibbon;

        public SmartRevitAppBase()
        {
        }

        /// <summary>
        /// The tool's folder as read back from the registry ("AppConfiguration").
        /// </summary>
        public string AppConfigLocation
        {
            get { return appConfigLocation; }
            set { appConfigLocation = value; OnPropertyChanged("AppConfigLocation"); }
        }

        public string RevitVersion
        {
            get { return revitVersion; }
            set { revitVersion = value; OnPropertyChanged("RevitVersion"); }
        }

        /// <summary>
        /// The tool's folder as found on disk (written to the registry as "AppConfiguration").
        /// </summary>
        public string AppLocation
        {
            get { return appLocation; }
            set { appLocation = value; OnPropertyChanged("AppLocation"); }
        }

        /// <summary>
        /// File name of the tool's assembly.
        /// </summary>
        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; OnPropertyChanged("AssemblyName"); }
        }

        public string IconLocation
        {
            get { return iconLocation; }
            set { iconLocation = value; OnPropertyChanged("IconLocation"); }
        }

        public bool IsVisibleInAppWindow
        {
            get { return isVisibleInAppWindow; }
            set { isVisibleInAppWindow = value; OnPropertyChanged("IsVisibleInAppWindow"); }
        }

        public bool IsVisibleInRevitRibbon
        {
            get { return isVisibleInRevitRibbon; }
            set { isVisibleInRevitRibbon = value; OnPropertyChanged("IsVisibleInRevitRibbon"); }
        }

        /// <summary>
        /// AppConfigLocation combined with AssemblyName; null unless both are set.
        /// </summary>
        [XmlIgnore]
        public string AssemblyLocation
        {
            get
            {
                if (String.IsNullOrWhiteSpace(AppConfigLocation) || String.IsNullOrWhiteSpace(AssemblyName))
                {
                    return null;
                }
                return Path.Combine(AppConfigLocation, AssemblyName);
            }
        }

        /// <summary>
        /// The install status (AppInstallStatus).
        /// </summary>
        [XmlIgnore]
        public AppStoreStatus Status
        {
            get { return AppInstallStatus; }
        }
    }

    /// <summary>
    /// A store entry that stands for several tools, named by GUID (as AvailableApps.FindApp
    /// takes them).
    /// </summary>
    public class Pack : AppDescription
    {
        private List<string> toolsInPack = new List<string>();

        public Pack()
        {
        }

        public List<string> ToolsInPack
        {
            get { return toolsInPack; }
            set { toolsInPack = value; OnPropertyChanged("ToolsInPack"); }
        }
    }
}
