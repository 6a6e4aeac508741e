/*
 * Compares the running Dock version with a latest-release description and, on request, downloads
 * and silently installs the newer release. The constructor records the assembly version as the
 * current one and runs the comparison, which raises IsDockUpdateAvailable for bound views through
 * PropertyChanged. DownloadAndInstallDockUpdate stores three caller callbacks, then starts an
 * asynchronous download to the temporary folder. The WebClient progress and completion events
 * relay to those callbacks, and completion launches msiexec on the downloaded file and reports its
 * exit code.
 */
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Utils;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using Ac.Dock.Api.Model.Apps;
using Ac.Dock.AppRemover.Utils;
using Ixvira.SmartRevit.Models;
using Ac.Mui;
using Localization = Ac.Mui.Localization;

namespace Ixvira.SmartRevit.Controllers
{
    public class UpdateCheckController : INotifyPropertyChanged
    {
        #region properties
        Dock currentDockVersion;
        Dock lattestDockVersion;

        private bool isDockUpdateAvailable;

        /// <summary>
        /// If set true, showing the dot on the Dock update icon (on Dock main window)
        /// </summary>
        public bool IsDockUpdateAvailable
        {
            get { return isDockUpdateAvailable; }
            set { isDockUpdateAvailable = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Caller callbacks, set by DownloadAndInstallDockUpdate before the download begins. The
        /// event handlers check each one for null, so any of them may be omitted.
        /// </summary>
        private Action<int> downloadProgressChanged;
        private Action downloadCompleated;
        private Action<int> installCompleated;
        #endregion

        public UpdateCheckController(Dock lattestDockVersion)
        {
            try
            {
                // Exceptions during setup are swallowed, leaving IsDockUpdateAvailable false.
                this.currentDockVersion = new Dock();
                this.currentDockVersion.Version = AssemblyAttributeUtils.AssemblyVersion;

                this.lattestDockVersion = lattestDockVersion;
                CheckForDockUpdates();
            }
            catch
            {

            }
        }

        #region functions

        internal void CheckForDockUpdates()
        {
            if (this.lattestDockVersion != null)
            {
                Version latestDockReleaseVersion = null;
                Version currentReleaseVersion = null;
                if (Version.TryParse(this.lattestDockVersion.Version, out latestDockReleaseVersion) &&
                    Version.TryParse(this.currentDockVersion.Version, out currentReleaseVersion))
                {
                    if (currentReleaseVersion.CompareTo(latestDockReleaseVersion) < 0)
                    {
                        // The flag is only ever raised here; an equal or older latest version
                        // leaves it as it was.
                        this.IsDockUpdateAvailable = true;
                    }
                }
            }
        }


        private Version GetCurrentVersion()
        {
            // Reads the Version string stored under the current user's Dock Release key for the
            // current Revit version, and parses it.
            RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(RegistryHive.CurrentUser);
            RegistryKey releaseKey = baseKey.OpenSubKey("Software\\Ixvira\\SmartRevit\\" + ApplicationControllers.CurrentRevitVersion + "\\Dock\\Release");
            string versionString = releaseKey.GetValue("Version").ToString();
            return new Version(versionString);
        }

        public void DownloadAndInstallDockUpdate(Action<int> downloadProgressChanged, Action downloadCompleated, Action<int> installCompleated)
        {
            this.downloadCompleated = downloadCompleated;
            this.downloadProgressChanged = downloadProgressChanged;
            this.installCompleated = installCompleated;
            // The latest-version object passed to the constructor is the only source of the
            // download address.
            DownloadAndInstallDockUpdate(this.lattestDockVersion.InstallerUrl);

        }

        private void DownloadAndInstallDockUpdate(string InstallerUrl)
        {

            WebClient wc = new WebClient();

            string tempPath = ApplicationControllers.GetTemporaryPath();

            try
            {

                Directory.CreateDirectory(tempPath);

                // The local name is the URL's last path segment, so .../DockSetup.msi is saved as
                // DockSetup.msi in the temporary folder.
                string InstallerFileName = Path.GetFileName(InstallerUrl);
                string InstallerFullPath = tempPath + "\\" + InstallerFileName;
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadProgressCompleated);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);

                try
                {
                    // A proxy is set only when the system default proxy routes this URL somewhere
                    // other than the URL itself, and it uses the signed-in user's network
                    // credentials. Any failure here leaves the client on its default settings.
                    if (Start.UseDefaultProxy && (WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl)) != new Uri(InstallerUrl)))
                    {
                        Uri proxy = WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl));
                        var webProxy = new WebProxy(proxy, false);
                        webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        wc.Proxy = webProxy;
                    }
                }
                catch
                {

                }

                // The third argument is the user token: it carries the full installer path to the
                // completion event, so the handler knows what to run.
                wc.DownloadFileAsync(new Uri(InstallerUrl), InstallerFullPath, InstallerFullPath);
            }
            catch
            {

            }
        }
        #endregion

        #region property changed events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the property name, so the IsDockUpdateAvailable setter raises
        /// a change under its own name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                if (downloadProgressChanged != null)
                {
                    downloadProgressChanged(e.ProgressPercentage);
                }
            }
            catch
            {

            }
        }
        private async void wc_DownloadProgressCompleated(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed or cancelled download leaves no installer to run; its error is shown.
                if (e.Cancelled || e.Error != null)
                    throw e.Error ?? new OperationCanceledException();
                if (downloadCompleated != null)
                {
                    downloadCompleated();
                }

                string InstallerpPath = e.UserState as string;
                Process process = new Process();
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Runs the MSI installer with the elevated verb: /i installs, /norestart prevents
                // a reboot, and /qn shows no installer UI.
                process.StartInfo.FileName = "msiexec";
                process.StartInfo.Verb = "runas";
                process.StartInfo.Arguments = "/i \"" + InstallerpPath + "\" /norestart /qn";
                process.Start();
                // Waited for off the calling thread, so a window raising this event stays
                // responsive; the result is reported back on that thread's context.
                await System.Threading.Tasks.Task.Run(() => process.WaitForExit());
                // The exit code goes to the caller unchanged; by msiexec convention, 0 means
                // success.
                if (installCompleated != null)
                {
                    installCompleated(process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                // Download errors rethrown above and failures to start the installer, such as a
                // declined elevation prompt, all end here as one error dialog.
                MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }



        #endregion

    }

}
