/*
 * Lists every licence found for the product in a window and can export the list as a one-page PDF.
 * The constructor loads the licences into DataContext, which both the on-screen grid and a
 * separate LicenseListGrid built for export read from. The export button is enabled only when the
 * on-screen grid has rows. Export sizes columns to content, collapses the last column, and scales
 * the grid under a title onto one FixedPage for PdfExporter. The window's system menu is removed
 * once its handle exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.IO;
using System.Xml;
using System.Windows.Documents;
using System.Text;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Models.Activation;
using Sp.Agent;
using System.Linq;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using MessageBox = Ac.Mui.MessageBox;
using MessageBoxButton = Ac.Mui.MessageBoxButton;
using MessageBoxResult = Ac.Mui.MessageBoxResult;

namespace Ixvira.SmartRevit.Views.Activation
{
    /// <summary>
    /// Interaction logic for LicenceListDialog.xaml
    /// </summary>
    public partial class LicenseListPage
    {
        #region const
        private const int GWL_STYLE = -16;
        private const uint WS_SYSMENU = 0x80000;
        #endregion

        #region fields
        /// <summary>
        /// Set on the first Activated event, so the export button is refreshed once rather than
        /// each time the window regains focus.
        /// </summary>
        private bool loaded;
        #endregion

        #region methods
        public LicenseListPage()
        {
            InitializeComponent();
            // Every licence on this computer; the grid (and the grid built for the PDF export)
            // takes its rows from this DataContext.
            try
            {
                // If loading throws, no list is set and the grid has nothing to show, which leaves
                // export disabled.
                DataContext = LicenseRepository.RetrieveLicensesAll(SpAgent.Product).ToList();
            }
            catch
            {
            }
        }
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                buttonExportPDF.IsEnabled = LicenseListControl.licensesGrid.Items.Count > 0;
            }
            catch
            {
            }
        }
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (!loaded)
                {
                    buttonExportPDF.IsEnabled = LicenseListControl.licensesGrid.Items.Count > 0;
                    loaded = true;
                }
            }
            catch
            {
            }
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonExportPDF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new grid is built instead of printing the on-screen one, so the widths and
                // hidden column set below leave the window untouched.
                LicenseListGrid licenseListGrid = new LicenseListGrid();
                licenseListGrid.DataContext = DataContext;
                if (LicenseListControl.licensesGrid.Items.Count == 0)
                {
                    MessageBoxUtils.ShowInfoMessage(Localization.GetString("messageNothingToExport", "Nothing to export."));
                    return;
                }
                // Every column is sized to its content, and the last one is collapsed so it is
                // left out of the PDF.
                for (int i = 0; i < licenseListGrid.licensesGrid.Columns.Count; i++)
                {
                    licenseListGrid.licensesGrid.Columns[i].Width = new DataGridLength(0, DataGridLengthUnitType.Auto);
                    if (i == licenseListGrid.licensesGrid.Columns.Count - 1)
                    {
                        licenseListGrid.licensesGrid.Columns[i].Visibility = Visibility.Collapsed;
                    }
                }
                licenseListGrid.UpdateLayout();
                PdfExporter.ExportToPDF(ReturnFixedDoc(licenseListGrid), "TOOLS4BIM_LicenseInfo");
            }
            catch
            {

            }

        }
        /// <summary>
        /// Copies an element by writing it to XAML and loading that into a new object tree; the
        /// cast throws if the loaded root is not a T.
        /// </summary>
        public static T CloneXamlElement<T>(object xamlElement)
        {
            var xaml = XamlWriter.Save(xamlElement);
            var stringReader = new StringReader(xaml);
            var xmlReader = XmlReader.Create(stringReader);
            return (T)XamlReader.Load(xmlReader);
        }
        public FixedDocument ReturnFixedDoc(FrameworkElement elementToExport)
        {
            FixedDocument document = new FixedDocument();
            try
            {
                PageContent pageContent = new PageContent();
                FixedPage page = new FixedPage();

                page.Margin = new Thickness(48, 0, 48, 0);

                // Measuring with unbounded space gives the grid's natural size, on which the scale
                // below is based.
                elementToExport.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                elementToExport.UpdateLayout();
                // Adds the 48-unit left and right margins. For a page of 816 by 1056 and a grid of
                // 1104 by 600, width 1200 gives 0.68 and height gives 1.76, so scale is 0.68. The
                // height ratio counts only the grid, not the title.
                var width = elementToExport.DesiredSize.Width + 48 + 48;
                var scale = Math.Min(document.DocumentPaginator.PageSize.Width / width,
                    document.DocumentPaginator.PageSize.Height / elementToExport.DesiredSize.Height);
                page.LayoutTransform = new ScaleTransform(scale, scale);

                // The window's own Title becomes a bold heading above the grid.
                var titleLabel = new Label();
                titleLabel.Content = Title;
                titleLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
                titleLabel.HorizontalAlignment = HorizontalAlignment.Center;
                titleLabel.FontWeight = FontWeights.Bold;
                titleLabel.FontSize = 20;
                titleLabel.Margin = new Thickness(0,50,0,20);
                titleLabel.UpdateLayout();
                var tableGridStackPanel = new StackPanel();
                tableGridStackPanel.Children.Add(titleLabel);
                tableGridStackPanel.Children.Add(elementToExport);
                page.Children.Add(tableGridStackPanel);

                ((IAddChild)pageContent).AddChild(page);
                document.Pages.Add(pageContent);
            }
            catch { }
            // Pages are added last, so if any step throws, the returned document has no pages.
            return document;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clears WS_SYSMENU from the window style, removing the title-bar system menu and its
            // close button. This needs the window handle, which first exists here.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            base.OnSourceInitialized(e);
        }
        #endregion

        #region interop
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        #endregion
    }
}
