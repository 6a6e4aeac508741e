using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Ixvira.SmartRevit.Models.Activation;
using Ixvira.SmartRevit.Utils;
using Sp.Agent;

namespace Ixvira.SmartRevit.Views.Themes.General
{
    /// <summary>
    /// The styles shared by the dock's pages (ItemStylesGeneral.xaml), merged into each page by
    /// ThemeManager.ApplyCurrentTheme.
    /// </summary>
    public partial class ItemStylesGeneral : ResourceDictionary
    {
        /// <summary>
        /// The shell and mail programs cut very long mailto: links; the licence list is shortened
        /// to stay below this length.
        /// </summary>
        private const int MaxBodyLength = 1000;

        public ItemStylesGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a support mail from a mailto: link, e.g. "mailto:support@example.com". A subject
        /// is added when the link has none, and the list of licences on this computer (keys,
        /// validity, features) is added to the body, so support sees what is activated.
        /// </summary>
        public static void SendAgaSupportEmail(string mailtoLink)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(mailtoLink))
                {
                    return;
                }

                string address = mailtoLink.Trim();
                string query = String.Empty;
                int queryStart = address.IndexOf('?');
                if (queryStart >= 0)
                {
                    query = address.Substring(queryStart + 1);
                    address = address.Substring(0, queryStart);
                }

                List<string> parameters = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (!parameters.Any(p => p.StartsWith("subject=", StringComparison.OrdinalIgnoreCase)))
                {
                    string subject = Ac.Mui.Localization.GetString("labelSupportMailSubject", "TOOLS4BIM Dock support request");
                    parameters.Insert(0, "subject=" + Uri.EscapeDataString(subject));
                }

                string licences = Uri.EscapeDataString(GetLicenceList());
                int bodyIndex = parameters.FindIndex(p => p.StartsWith("body=", StringComparison.OrdinalIgnoreCase));
                if (bodyIndex >= 0)
                {
                    // The link's own text comes first, then the licence list.
                    parameters[bodyIndex] = parameters[bodyIndex] + "%0D%0A%0D%0A" + licences;
                }
                else
                {
                    parameters.Add("body=" + licences);
                }

                HttpLinkLauncher.OpenLink(address + "?" + String.Join("&", parameters));
            }
            catch
            {
            }
        }

        private static string GetLicenceList()
        {
            StringBuilder text = new StringBuilder();
            text.Append("\r\n\r\n");
            text.Append(Ac.Mui.Localization.GetString("labelSupportMailLicences", "Licences on this computer:"));
            text.Append("\r\n");
            text.Append("Dock version: " + AssemblyAttributeUtils.AssemblyVersion + "\r\n");

            List<LicenseItemModel> licences = new List<LicenseItemModel>();
            try
            {
                licences = LicenseRepository.RetrieveLicensesAll(SpAgent.Product).ToList();
            }
            catch
            {
            }

            if (licences.Count == 0)
            {
                text.Append(Ac.Mui.Localization.GetString("labelSupportMailNoLicences", "No licences found."));
                text.Append("\r\n");
            }
            foreach (LicenseItemModel licence in licences)
            {
                string line = String.Format("{0}; valid until {1:yyyy-MM-dd}; {2}; features: {3}\r\n",
                    licence.ActivationKey,
                    licence.ValidUntil,
                    licence.IsTrial ? "trial" : (licence.IsSubscription ? "subscription" : "perpetual"),
                    licence.Features != null ? String.Join(", ", licence.Features) : String.Empty);
                if (text.Length + line.Length > MaxBodyLength)
                {
                    text.Append("...\r\n");
                    break;
                }
                text.Append(line);
            }
            return text.ToString();
        }
    }
}
