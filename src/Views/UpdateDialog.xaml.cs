/*
 * Downloads and installs a dock update. The Update button hands three callbacks to
 * ApplicationControllers.DockUpdateChecker: download percentage, download completion and the
 * installer's exit code. The bar shows the percentage, then turns indeterminate during
 * installation. The last callback reports success or failure and closes the dialog.
 * UpdateDockModel supplies the bound data, including the newest version named on success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ixvira.SmartRevit.Models.Update;
using Ixvira.SmartRevit.Views.Themes;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog 
    {
        private readonly UpdateDockModel updateModel = new UpdateDockModel();

        public UpdateDialog()
        {
            InitializeComponent();
            base.DataContext = updateModel;
            ResizeMode = ResizeMode.NoResize;
            // The logo path comes from the theme and is resolved as a relative URI. For one vendor
            // value, the image is drawn at its natural size instead of stretched.
            imageLogo.Source = new BitmapImage(new Uri(ThemeManager.GetValue("UpdateLogo"), UriKind.Relative));
            if(ThemeManager.GetVendorValue()=="DALSARA")
            {
           imageLogo.Stretch=System.Windows.Media.Stretch.None;
            }
        }

        private void ButtonUpdateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                labelProgressBar.Content = Ac.Mui.Localization.GetString("messageDownloadingUpdate", "Downloading update...");
                
                // A failed start is shown and closes the dialog, as a failed install does.
                ApplicationControllers.DockUpdateChecker.DownloadAndInstallDockUpdate(DownloadProgressChanged, DownloadProgressCompleated, InstallCompleated);
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                Close();
            }
        }

        private void DownloadProgressChanged(int progressPercentage)
        {
            // Errors from setting the bar value are ignored, so a bad progress report does not
            // interrupt the download.
            try
            { progressBarDownloading.Value = progressPercentage; }
            catch { }
        }

        private void DownloadProgressCompleated()
        {
            labelProgressBar.Content = Ac.Mui.Localization.GetString("messageInstallingUpdate", "Installing update..."); 
            progressBarDownloading.Value = 0;
            // The value is reset because an indeterminate bar shows no amount, and no callback
            // reports install progress.
            progressBarDownloading.IsIndeterminate = true;            
        }

        private void InstallCompleated(int msiExitCode)
        {
            // Exit code 0 is the Windows Installer success code. Any other code is shown in the
            // failure message, and the update stays flagged as available.
            if(msiExitCode==0)
            {
                string message = string.Format(Ac.Mui.Localization.GetString("messageDockUpdatedToVersion", "TOOLS 4 BIM Dock Updated to version - {0}"), updateModel.Newest.Ver.ToString()) + "\n\n" + Ac.Mui.Localization.GetString("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                
                ModalContentMessageBoxUtils.ShowMessage(message);
                ApplicationControllers.DockUpdateChecker.IsDockUpdateAvailable = false;
            }
            else
            {
                MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUpdateFailedCode", "Update failed. Failure code - {0}"), msiExitCode.ToString()));
            }
            Close();
        }
    }
}
