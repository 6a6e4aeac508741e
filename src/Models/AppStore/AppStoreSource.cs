using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Ac.Mui;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.Themes;

namespace Ixvira.SmartRevit.Models.AppStore
{
    /// <summary>
    /// The store catalogue: the tools on offer and the dock builds. It is read from the address
    /// given by the config value "AppStoreUrl", for example:
    /// &lt;Catalogue&gt;&lt;Apps&gt;&lt;App&gt;...&lt;/App&gt;&lt;/Apps&gt;&lt;Dock&gt;...&lt;/Dock&gt;&lt;/Catalogue&gt;
    /// </summary>
    [XmlRoot("Catalogue")]
    public class AppStoreSource
    {
        [XmlElement("Apps")]
        public AvailableApps Apps { get; set; } = new AvailableApps();

        [XmlElement("Dock")]
        public List<Dock> Docks { get; set; } = new List<Dock>();

        /// <summary>
        /// When the catalogue cannot be read the store stays empty and the reason is kept in
        /// ApplicationControllers.ErrorMessageOnConnection.
        /// </summary>
        public static AppStoreSource CreateDefaultAndInit()
        {
            try
            {
                string url = ThemeManager.GetValue("AppStoreUrl");
                using (XmlReader reader = XmlSerializerUtils.CreateXmlReader(url))
                {
                    var source = new XmlSerializer(typeof(AppStoreSource)).Deserialize(reader) as AppStoreSource;
                    if (source != null)
                    {
                        return source;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationControllers.ErrorMessageOnConnection = String.Format(Localization.GetString("messageCouldNotConnectToStore", "Could not connect to the store:\n{0}"), ex.Message);
            }
            return new AppStoreSource();
        }

        public AvailableApps GetAvailableApps()
        {
            return Apps;
        }

        /// <summary>
        /// The newest dock build made for the given Revit version; null when there is none.
        /// </summary>
        public Dock GetLattestDock(string revitVersion)
        {
            Version version;
            return Docks.Where(x => x != null && x.RevitVersion == revitVersion && Version.TryParse(x.Version, out version))
                .OrderBy(x => new Version(x.Version))
                .LastOrDefault();
        }
    }
}
