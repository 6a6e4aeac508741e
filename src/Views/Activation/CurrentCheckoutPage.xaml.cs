using System.Windows.Controls;

namespace Ixvira.SmartRevit.Views.Activation
{
    /// <summary>
    /// Interaction logic for CurrentCheckoutPage.xaml
    /// </summary>
    public partial class CurrentCheckoutPage
    {
        /// <summary>
        /// Page holding the ValidUntil text for the current checkout period.
        /// </summary>
        public CurrentCheckoutPage()
        {
            InitializeComponent();
        }
    }
}
