using System;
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
        public ItemStylesGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a support mail from a mailto: link, its body the list of licences on this
        /// computer, so support sees what is activated.
        /// </summary>
        public static void SendAgaSupportEmail(string mailtoLink)
        {
            try
            {
                StringBuilder body = new StringBuilder(Ac.Mui.Localization.GetString("labelSupportMailLicences", "Licences on this computer:") + "\r\n");
                foreach (LicenseItemModel licence in LicenseRepository.RetrieveLicensesAll(SpAgent.Product))
                {
                    body.AppendFormat("{0}; valid until {1:yyyy-MM-dd}; features: {2}\r\n", licence.ActivationKey, licence.ValidUntil, String.Join(", ", licence.Features));
                }
                string separator = mailtoLink.Contains("?") ? "&" : "?";
                HttpLinkLauncher.OpenLink(mailtoLink + separator + "body=" + Uri.EscapeDataString(body.ToString()));
            }
            catch
            {
            }
        }
    }
}
