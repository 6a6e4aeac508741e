using System.Windows.Controls;

namespace Ixvira.SmartRevit.Views.Activation
{
    /// <summary>
    /// Interaction logic for LicenseListGrid.xaml
    /// </summary>
    public partial class LicenseListGrid
    {
        /// <summary>
        /// Wraps the read-only licensesGrid that LicenseListPage shows and exports.
        /// </summary>
        public LicenseListGrid()
        {
            InitializeComponent();
        }
    }
}
