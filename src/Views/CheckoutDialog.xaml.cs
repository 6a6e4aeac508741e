using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ixvira.SmartRevit.Models.NLM;
using Ixvira.SmartRevit.Utils;
using Sp.Agent;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// Network licence checkout, opened from the Options window when the licence server
    /// (distributor) can be reached: lists the features currently taken from the server and
    /// checks out every feature the server offers.
    /// </summary>
    public partial class CheckoutDialog : Window
    {
        public CheckoutDialog()
        {
            InitializeComponent();
            DataContext = new CurrentCheckoutModel();
        }

        /// <summary>
        /// A refusal from the server is shown as it comes; the list is read again either way.
        /// </summary>
        private void ButtonCheckout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SpAgent.Distributed.Acquire(SelectAllFeatures);
                MessageBoxUtils.ShowInfoMessage(Ac.Mui.Localization.GetString("messageLicencesCheckedOut", "The network licences were checked out."));
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(ex.Message);
            }
            DataContext = new CurrentCheckoutModel();
        }

        /// <summary>
        /// Takes every feature the server offers.
        /// </summary>
        private static IEnumerable<string> SelectAllFeatures(ISet<string>[] availableFeatures)
        {
            if (availableFeatures == null)
            {
                return new List<string>();
            }
            return availableFeatures.Where(set => set != null).SelectMany(set => set).Distinct().ToList();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
