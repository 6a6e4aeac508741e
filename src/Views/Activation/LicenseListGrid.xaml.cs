using System.Windows;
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

        /// <summary>
        /// A generated text column would show the Features list's type name; it gets the
        /// FeaturesCellTemplate column instead.
        /// </summary>
        private void licensesGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "Features")
            {
                e.Column = new DataGridTemplateColumn { Header = e.Column.Header, CellTemplate = (DataTemplate)Resources["FeaturesCellTemplate"] };
            }
        }
    }
}
