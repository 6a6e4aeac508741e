/*
 * Covers how tools are classed for licensing when no licence can be obtained: free tools report
 * Free and commercial ones stay in Evaluation. Both tests go through the shared
 * ValidLicencesSingleton, so each rereads the licences after changing conditions and before
 * checking a status. The network test changes a global setting and the distributor URI, and
 * restores both in finally so that later tests in the same process start from the defaults.
 */
using System;
using System.Threading;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Models.NLM;
using Sp.Agent;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Shared commercial description used as the probe for activation status in both tests.
        /// </summary>
        private static readonly AppDescription Commercial = new AppDescription { AppName = "Paid Tool", AppShortName = "Paid Tool", AppCommerceType = AppCommercialType.Commercial };

        [Fact]
        public void FreeToolsAreFreeAndTheRefusingServerActivatesNothing()
        {
            Session.EnsureStarted();
            var free = new AppDescription { AppName = "Free Tool", AppCommerceType = AppCommercialType.Free };
            Assert.Equal(AppActivationStatus.Free, ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(free));
            Assert.Equal(AppActivationStatus.Evaluation, ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(Commercial));

            // Five hyphen-separated groups of five characters are well formed; the three-group
            // form below is not.
            const string key = "ABCDE-12345-FGHIJ-67890-KLMNO";
            Assert.True(SpAgent.Product.Activation.IsWellFormedKey(key));
            Assert.False(SpAgent.Product.Activation.IsWellFormedKey("ABCDE-12345-FGHIJ"));
            new ActivationModel { ActivationKey = key }.ActivationCommand.Execute(null);
            // Gives the activation command time to finish before the repository is checked for
            // licences.
            Thread.Sleep(500);

            Assert.Empty(LicenseRepository.RetrieveAllLicenses(SpAgent.Product));
            // Rereading confirms that the refused activation left no licence that would lift the
            // tool out of Evaluation.
            ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            Assert.Equal(AppActivationStatus.Evaluation, ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(Commercial));
        }

        [Fact]
        public void NoNetworkLicenceComesFromTheDistributor()
        {
            Session.EnsureStarted();
            SettingsModel.UseNetworkLicences = true;
            try
            {
                // A local http URL is accepted as the distributor, while the https one on
                // localhost is rejected.
                Assert.True(ConfigurationModel.SetDefaultUri("http://localhost:8989/", null));
                Assert.False(ConfigurationModel.IsValidDistributorUrl("https://localhost/"));

                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();

                Assert.Empty(new NetworkLicenceFeaturesExtractor().Extract());
                Assert.Equal(AppActivationStatus.Evaluation, ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(Commercial));
            }
            finally
            {
                SettingsModel.UseNetworkLicences = false;
                // Clears the distributor set above, so later tests do not go to it.
                SpAgent.Configuration.DistributorBaseUri = null;
            }
        }
    }
}
