/*
 * Holds the catalogue's App entries and finds one by GUID or by the short name a licence feature
 * carries. Lookups skip null entries and ignore letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ac.Dock.Api.Model.Apps;

namespace Ixvira.SmartRevit.Models.AppStore
{
    /// <summary>
    /// The tools the store offers.
    /// </summary>
    public class AvailableApps
    {
        [XmlElement("App")]
        public List<AppDescription> Apps { get; set; } = new List<AppDescription>();

        public AppDescription FindApp(string appGuid)
        {
            // When several entries share the GUID, the first listed one wins; no match gives null.
            return Apps.FirstOrDefault(x => x != null && String.Equals(x.AppGUID, appGuid, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A licence feature carries the tool's short name.
        /// </summary>
        public AppDescription FindAppByFeatureName(string featureName)
        {
            return Apps.FirstOrDefault(x => x != null && String.Equals(x.AppShortName, featureName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
