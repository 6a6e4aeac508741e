/*
 * Decides how each store app is licensed by combining local licences with features offered by a
 * network licence server. NetworkLicenceFeaturesExtractor checks the configured distributor
 * address and, if it can connect, collects the feature names of every available network licence
 * through its Acquire callback. ActivatedAppsController reads both sources in its constructor, and
 * ReadLicences can read them again. It then maps each app to Free, Valid, Trial or Evaluation by
 * matching the app's short name against licence feature names. The RefreshStatusOfActivatedApps
 * overloads write that status onto every app in a list.
 */
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Utils;
using Sp.Agent;
using Sp.Agent.Distributor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixvira.SmartRevit.Models.Activation
{
    public class NetworkLicenceFeaturesExtractor
    {
        /// <summary>
        /// Filled by Acquire during Extract. Extract returns this same list, so a second Extract
        /// call on the same object appends to it.
        /// </summary>
        public List<string> NetworkLicences = new List<string>();

        public NetworkLicenceFeaturesExtractor()
        {

        }

        public List<string> Extract()
        {
            try
            {
                if (this.HasValidDistributorUrl())
                {
                    // The callback receives the available feature sets, and its return value is
                    // passed back to the agent.
                    SpAgent.Distributed.Acquire(this.Acquire);
                }
            }
            catch  {  }

            return NetworkLicences;
        }

        public bool HasValidDistributorUrl()
        {
            var distributorUrl = SpAgent.Configuration.DistributorBaseUri;
            string distrUrl = string.Empty;
            if (distributorUrl != null)
            {
                distrUrl = distributorUrl.ToString();
            }
            Uri uri;
            var isValidUri = Uri.TryCreate(distrUrl, UriKind.Absolute, out uri);
            var isHttpProtocol = isValidUri && uri.Scheme == Uri.UriSchemeHttp && !uri.IsDefaultPort;
            return isHttpProtocol && SpAgent.Distributors.CanConnect(uri);
        }


        /// <summary>
        /// Gives avaiable features for each license
        /// </summary>
        /// <param name="availableFeatures"></param>
        /// <returns></returns>
        public IEnumerable<string> Acquire(ISet<string>[] availableFeatures)
        {
            try
            {
                foreach (var features in availableFeatures)
                {
                    // Every feature of every offered set is recorded, so the same name from two
                    // sets is added twice.
                    NetworkLicences.AddRange(features.ToList());

                }
            }
            catch {  }

            // Returns an empty list; the method only records what was offered.
            return new List<string>();
        }


    }

    public class ActivatedAppsController
    {
        #region private fields
        private static ActivatedAppsController _validLicencesSingleton;
        /// <summary>
        /// Feature names from the network server; left empty when network licences are turned off
        /// in the settings.
        /// </summary>
        List<string> NetworkLicences = new List<string>();
        private List<LicenseItemModel> Licences;
        #endregion

        #region constructor
        public ActivatedAppsController()
        {
            this.ReadLicences();
        }
        #endregion

        #region functions
        public void ReadLicences()
        {
            // Keeps only the licences that the agent reports as valid.
            Licences = LicenseRepository.RetrieveAllLicenses(SpAgent.Product).ToList();
            NetworkLicences = this.GetNetworkFeatures();

        }


        private List<string> GetNetworkFeatures()
        {
            if (SettingsModel.UseNetworkLicences)
            {
                var nle = new NetworkLicenceFeaturesExtractor();
                return nle.Extract();
            }
            return new List<string>();
        }


        public AppActivationStatus GetActivationStatus(AppDescription app)
        {
            try
            {
                // A blank short name is filled from the app name, then some store names are mapped
                // to licence feature names; for example, Quick Dimensions becomes Smart
                // Dimensions. This changes the app object itself.
                if (app != null && String.IsNullOrWhiteSpace(app.AppShortName))
                {
                    app.AppShortName = app.AppName;

                    switch (app.AppName)
                    {
                        case "Sort&Cope":
                            app.AppShortName = "Sort & Cope";
                            break;

                        case "Quick Dimensions":
                            app.AppShortName = "Smart Dimensions";
                            break;

                        case "Cut Opening":
                            app.AppShortName = "Cut Opening Pro";
                            break;

                        case "Cut Opening (New)":
                            app.AppShortName = "Cut Opening New";
                            break;

                        case "Smart Browser Manage":
                            app.AppShortName = "Smart Browser Pro";
                            break;

                        case "BIM Tree Manager":
                            app.AppShortName = "BIM Tree";
                            break;

                        case "Truss+ M":
                            app.AppShortName = "Truss+M";
                            break;

                        case "Truss+ RT":
                            app.AppShortName = "Truss+RT";
                            break;

                        default:
                            break;
                    }

                }

                // Also converts the unspaced form when it was supplied directly as the short name.
                if (app.AppShortName == "Sort&Cope")
                {
                    app.AppShortName = "Sort & Cope";
                }

                if (app != null)
                {
                    // Free and sponsored apps never look up a licence.
                    if (app.AppCommerceType == AppCommercialType.Free || app.AppCommerceType == AppCommercialType.Sponsored)
                    {
                        return AppActivationStatus.Free;
                    }
                }

                if (app != null && !string.IsNullOrWhiteSpace(app.AppShortName))
                {
                    LicenseItemModel licence = this.GetLicence(app.AppShortName);
                    if (licence != null)
                    {
                        // Decision order: a network licence gives Valid; a trial, or a licence
                        // that is neither trial nor subscription, gives Trial; a non-trial
                        // subscription gives Free. With no matching licence the method falls
                        // through to Evaluation, as it does after any exception.
                        if (licence.IsNetworkLicence)
                        {
                            return AppActivationStatus.Valid;

                        }


                        else if (licence.IsTrial || (!licence.IsTrial && !licence.IsSubscription))
                        {
                            return AppActivationStatus.Trial;
                        }
                        else
                        {
                            return AppActivationStatus.Free;
                        }
                    }
                }
            }
            catch
            {

            }
            return AppActivationStatus.Evaluation;
        }

        public static void RefreshStatusOfActivatedApps(AvailableApps apps)
        {
            try
            {
                if (apps != null)
                {
                    foreach (AppDescription app in apps.Apps)
                    {
                        app.ActivationStatus = ValidLicencesSingleton.GetActivationStatus(app);
                    }
                }
            }
            catch {  }
        }


        internal LicenseItemModel GetLicence(string featureName)
        {
            try
            {
                List<LicenseItemModel> licences = new List<LicenseItemModel>();

                if (!String.IsNullOrWhiteSpace(featureName))
                {
                    // Converts these spellings here too, in case they were not normalised earlier,
                    // so both spellings find the same feature.
                    if (featureName == "Truss+ M")
                    {
                        featureName = "Truss+M";
                    }
                    else if (featureName == "Truss+ RT")
                    {
                        featureName = "Truss+RT";
                    }
                    else if (featureName == "Cut Opening (New)")
                    {
                        featureName = "Cut Opening New";
                    }


                    foreach (LicenseItemModel li in this.Licences)
                    {
                        foreach (string featureAvailable in li.Features)
                        {
                            // Case-insensitive match. A licence that lists the feature twice is
                            // added twice, which does not change the result.
                            if (featureAvailable.ToLower() == featureName.ToLower())
                            {
                                licences.Add(li);
                            }
                        }
                    }
                }


                // Adds at most one network placeholder, and it carries only the network flag.
                foreach (string networkLicence in NetworkLicences)
                {
                    if (networkLicence.ToLower() == featureName.ToLower())
                    {
                        LicenseItemModel model = new LicenseItemModel();
                        model.IsNetworkLicence = true;

                        licences.Add(model);
                        break;
                    }
                }

                if (licences.Count > 0)
                {
                    // Local licences win over network ones, and among them the latest ValidUntil
                    // is chosen. For example, of licences valid until March and June, the June one
                    // is returned.
                    var lf = licences.FindAll(x => !x.IsNetworkLicence).OrderBy(y => y.ValidUntil).LastOrDefault();

                    if (lf == null)
                    {
                        lf = licences.FindAll(x => x.IsNetworkLicence).FirstOrDefault();
                    }



                    return lf;
                }
            }
            catch { }
            return null;
        }
        internal LicenseItemModel GetLicenceByActivationKey(string activationKey)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(activationKey))
                {
                    // Exact key match; returns the first such licence, or null.
                    return this.Licences.Find(x => x.ActivationKey == activationKey);
                }
            }
            catch { }
            return null;
        }

        internal static void RefreshStatusOfActivatedApps(Views.WPF.ObservableCollectionWithItemChangeEvent<AppDescription> observableCollectionWithItemChangeEvent)
        {
            try
            {
                if (observableCollectionWithItemChangeEvent != null)
                {
                    foreach (AppDescription app in observableCollectionWithItemChangeEvent)
                    {
                        app.ActivationStatus = ValidLicencesSingleton.GetActivationStatus(app);
                    }
                }
            }
            catch {  }
        }
        #endregion

        #region singleton

        /// <summary>
        /// Created on first access, which reads all licences and may contact the network server.
        /// Reflecting later licence changes requires calling ReadLicences on this instance.
        /// </summary>
        public static ActivatedAppsController ValidLicencesSingleton
        {
            get
            {
                if (_validLicencesSingleton == null)
                {
                    _validLicencesSingleton = new ActivatedAppsController();
                }

                return _validLicencesSingleton;
            }
        }
        #endregion

    }
}
