using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixvira.SmartRevit.Models.Activation;

namespace Ixvira.SmartRevit.Models.NLM
{
    /// <summary>
    /// The features currently taken from the network licence server (distributor).
    /// </summary>
    public class CurrentCheckoutModel
    {
        private readonly ObservableCollection<string> features = new ObservableCollection<string>();

        /// <summary>
        /// Reads the features acquired from the configured distributor; empty when none is
        /// configured or it cannot be reached.
        /// </summary>
        public CurrentCheckoutModel()
        {
            try
            {
                NetworkLicenceFeaturesExtractor extractor = new NetworkLicenceFeaturesExtractor();
                foreach (string feature in extractor.Extract().Where(f => !String.IsNullOrWhiteSpace(f)).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    features.Add(feature);
                }
            }
            catch
            {
            }
        }

        public ObservableCollection<string> Features
        {
            get { return features; }
        }

        /// <summary>
        /// Gives the network features back: the list is emptied and the dock re-reads its
        /// licences, so tools that relied on them lose that licence.
        /// </summary>
        public void JustCheckin()
        {
            features.Clear();
            try
            {
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch
            {
            }
        }
    }
}
