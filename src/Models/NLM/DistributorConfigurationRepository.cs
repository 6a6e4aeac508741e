/*
 * Reads and writes the distributor base URI held in the SpAgent configuration, and checks whether
 * a distributor can be reached. The diagnostics helper returns a DiagnosticsResult holding a pass
 * flag and localized messages for display.
 */
using Ac.Mui;
using Sp.Agent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Ixvira.SmartRevit.Models.NLM
{
    public static class DistributorConfigurationRepository
    {

        /// <summary>
        /// Returns an empty string, not null, when no distributor URI is configured.
        /// </summary>
        public static string Load()
        {
            string distributorUrl;
            Uri SpAgentUri = SpAgent.Configuration.DistributorBaseUri;

            if (SpAgentUri != null)
            {
                distributorUrl = SpAgentUri.ToString();
            }
            else
            {
                distributorUrl = string.Empty;
            }
            return distributorUrl;
        }

        public static void Save(ConfigurationModel model)
        {
            // An invalid URL in the model clears the configured distributor by storing null.
            Uri newLocation = model.HasValidDistributorUrl() ? new Uri(model.DistributorUrl) : null;
            SpAgent.Configuration.DistributorBaseUri = newLocation;
        }

        /// <summary>
        /// Unlike the model overload, an invalid string leaves the current distributor unchanged.
        /// </summary>
        public static void Save(string distributorUrl)
        {
            if (ConfigurationModel.IsValidDistributorUrl(distributorUrl))
            {
                Uri newLocation = new Uri(distributorUrl);
                SpAgent.Configuration.DistributorBaseUri = newLocation;
            }
        }
    }



    class DistributorDiagnosticsHelper
    {
        public static DiagnosticsResult GetDiagnosticsInformation(Uri url)
        {
            var messages = new List<string>();

            bool serviceFound = false;
            try
            {
                // Only a SocketException counts as "not found"; any other exception from the check
                // propagates to the caller.
                serviceFound = SpAgent.Distributors.CanConnect(url);
            }
            catch (SocketException)
            {
            }
            
            if (!serviceFound)
            {
                messages.Add(string.Format(Localization.GetString("messageCouldNotConnectToUrl", "Could not connect to {0}."), url));
                messages.Add(Localization.GetString("messageReferToDocumentation", "Refer to TOOLS 4 BIM Dock documentation or contact support."));

                // Failure returns two messages and skips the version call below.
                return new DiagnosticsResult(false, messages);
            }

            SpAgent.Distributors.ServiceVersion(url);

            messages.Add(Localization.GetString("messageConnectionEstablished", "Connection was established successfully."));
            // The leading "\n" combined with the NewLine join in GetAllMessagesAsString puts a
            // blank line before each of the last two success messages.
            messages.Add( "\n" + Localization.GetString("messageInstallationInStoreTab", "All activated products are located in TOOLS 4 BIM Dock → \"My Tools\" tab.")); 
            messages.Add("\n" + Localization.GetString("messagePleaseSaveInOrderToPreserve", "Note: Don't forget to click \"Save\" to remain connected."));
            return new DiagnosticsResult(true, messages);
        }
    }
    class DiagnosticsResult
    {
        public bool AllVerificationsPassed { get; private set; }
        public IEnumerable<string> Messages { get; private set; }
        public DiagnosticsResult(bool allVerificationsPassed, IEnumerable<string> messages)
        {
            AllVerificationsPassed = allVerificationsPassed;
            Messages = messages;
        }

        public string GetAllMessagesAsString()
        {
            // Joins messages with Environment.NewLine; an empty sequence yields an empty string.
            return String.Join(Environment.NewLine, Messages);
        }
    }
}
