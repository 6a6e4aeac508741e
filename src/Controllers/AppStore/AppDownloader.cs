/*
 * Downloads app installers from each app's InstallerUrl into the folder given by
 * ApplicationControllers.GetTemporaryPath and reports results through events. DownloadApp starts
 * one background transfer that wc_DownloadProgressCompleated finishes by raising AppDownloaded.
 * DownloadApps runs DownloadAppTask for all apps at once and raises AppsDownloaded.
 * DownloadAppsForUpdate calls DownloadAppSync one app at a time and raises
 * AppsDownloadedForUpdate. Each download sets the same optional proxy, names the file after the
 * url's last segment and writes percentages into the app's InstalProgress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using Ac.Dock.Api.Model.Apps;
using Ac.Gui.Forms;
using Ac.Mui;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using System.Threading.Tasks;
using System.Linq;

namespace Ixvira.SmartRevit.Controllers.AppStore
{
    public class AppDownloader
    {
        /// <summary>
        /// Apps of the current DownloadApps batch, searched by url in
        /// wc_DownloadProgressChangedTask. Only DownloadApps fills it; DownloadAppsForUpdate resets
        /// it to an empty list, so during an update batch that lookup finds nothing.
        /// </summary>
        private List<AppDescription> _appsForDownload = new List<AppDescription>();

        public event System.Action<AppDescription, string> AppDownloaded;
        /// <summary>
        /// The batch events are raised only with non-empty lists, so a batch where every download
        /// failed ends with no event.
        /// </summary>
        public event System.Action<List<AppDescription>> AppsDownloaded;
        public event System.Action<List<AppDescription>> AppsDownloadedForUpdate;

        /// <summary>
        /// Returns without waiting for the transfer. The result arrives in
        /// wc_DownloadProgressCompleated, which gets the app back as the user state.
        /// </summary>
        public void DownloadApp(AppDescription app)
        {
            string destination = ApplicationControllers.GetTemporaryPath();

            try
            {
                using (var client = new WebClient())
                {
                    string url = app.InstallerUrl;
                    
                    // Try to set the proxy

                    try
                    {
                        if (Start.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url)), new System.Uri(url))) // Use IE proxy setting
                        {
                            System.Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url));
                            // Passing false for bypassOnLocal sends local addresses through the
                            // proxy too, and the proxy is given the current Windows user's
                            // credentials.
                            var proxy = new WebProxy(proxyAddress, false);
                            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            client.Proxy = proxy;
                        }
                    }
                    catch
                    {

                    }

                    Directory.CreateDirectory(destination);

                    string filename = Path.GetFileName(url);

                    client.DownloadFileCompleted += wc_DownloadProgressCompleated;
                    client.DownloadProgressChanged += wc_DownloadProgressChanged;
                    // No separator is added between folder and name, so this target matches the
                    // Path.Combine path rebuilt on completion only when the temporary path ends
                    // with one.
                    client.DownloadFileAsync(new System.Uri(url), destination + filename, app);
                }
            }
            catch (Exception ex)
            {
                // Covers errors raised before the transfer starts, such as a malformed url; errors
                // during the transfer arrive in wc_DownloadProgressCompleated.
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"),
                    ex.Message));
            }
        }

        /// <summary>
        /// Async void, so it returns to the caller at the first await and cannot be awaited;
        /// results are seen only through AppsDownloaded and message boxes. Null or empty input does
        /// nothing.
        /// </summary>
        public async void DownloadApps(List<AppDescription> apps)
        {
            _appsForDownload = new List<AppDescription>();

            if (!CollectionUtils.IsNullOrEmptyIList(apps))
            {
                // remove nulls and apps without url for download

                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));

                // RemoveAll above edits the caller's list in place; if nothing remains, a
                // no-valid-url message replaces the download.
                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    string tempFolder = ApplicationControllers.GetTemporaryPath();
                    try
                    {
                        Directory.CreateDirectory(tempFolder);

                        if (Directory.Exists(tempFolder))
                        {

                            // Stored before the tasks start so progress reports can be matched to
                            // these apps. ContinueWith turns a faulted download into null, so
                            // Task.WhenAll does not throw and one bad url leaves the rest intact.
                            _appsForDownload = apps;
                            // start the tasks; a failed download gives null, so the others still go on
                            var downloadTasks = apps.Select(app => DownloadAppTask(app, tempFolder).ContinueWith(t => t.Exception == null ? t.Result : null)).ToList();
                            // wait for all tasks to complete
                            var downloadedApps = await Task.WhenAll(downloadTasks);
                            // keep the apps whose installer was downloaded
                            if (!CollectionUtils.IsNullOrEmptyIList(downloadedApps))
                            {
                                // DownloadAppTask returns the app even when no file appeared, so
                                // both the path and the file's existence are checked.
                                var appList = new List<AppDescription>();
                                foreach (var a in downloadedApps)
                                {
                                    if (a != null && !string.IsNullOrWhiteSpace(a.InstallTempFilePath))
                                    {
                                        if (IOUtils.FileExists(a.InstallTempFilePath))
                                        {
                                            appList.Add(a);
                                        }
                                    }

                                }
                                if (!CollectionUtils.IsNullOrEmptyIList(appList))
                                {

                                    if (AppsDownloaded != null)
                                        AppsDownloaded(appList);

                                }
                            }
                        }
                        else
                        {
                            ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the try block, including one thrown by an
                        // AppsDownloaded handler, is shown under the temporary-folder message.
                        string msg = string.Format(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") + "\n"
                            + Localization.GetString("labelErrorMessage", "Error message:") + "\n" + "{0}", ex.Message);
                        ModalContentMessageBoxUtils.ShowMessage(msg);
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"));
                }
            }
        }

        /// <summary>
        /// Returns the same app object, with InstallTempFilePath set only if the file exists
        /// afterwards; a failed download faults the returned task.
        /// </summary>
        async public Task<AppDescription> DownloadAppTask(AppDescription app, string tempFolder)
        {
            using (var client = new WebClient())
            {
                string url = app.InstallerUrl;

                // Try to set the proxy

                try
                {
                    if (Start.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url)), new System.Uri(url))) // Use IE proxy setting
                    {
                        System.Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url));
                        var proxy = new WebProxy(proxyAddress, false);
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        client.Proxy = proxy;
                    }
                }
                catch
                {

                }

                string filename = Path.GetFileName(url);

                client.DownloadProgressChanged += wc_DownloadProgressChangedTask;
                // No app is passed as user state here, so wc_DownloadProgressChangedTask finds the
                // app by url instead.
                await client.DownloadFileTaskAsync(new System.Uri(url), tempFolder + filename);
                string appPath = Path.Combine(tempFolder, filename);
                // Path.Combine inserts a separator, so if tempFolder lacks a trailing one this
                // checks a different path and InstallTempFilePath stays unset.
                if (IOUtils.FileExists(appPath))
                {
                    app.InstallTempFilePath = appPath;
                }
            }
            return app;
        }

        /// <summary>
        /// ProgressPercentage runs 0 to 100; a user state that is not an AppDescription makes the
        /// cast yield null, and the swallowed exception skips the update.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                (e.UserState as AppDescription).InstalProgress = e.ProgressPercentage;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Expects the user state to be a TaskCompletionSource&lt;object&gt; whose task AsyncState
        /// holds the address; anything else, or no matching url, leaves every app untouched.
        /// </summary>
        private void wc_DownloadProgressChangedTask(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                TaskCompletionSource<object> t = e.UserState as TaskCompletionSource<object>;
                if (t != null && t.Task != null && t.Task.AsyncState != null)
                {
                    AppDescription app = _appsForDownload.Find(x => x.InstallerUrl == t.Task.AsyncState.ToString());
                    if (app != null)
                    {
                        app.InstalProgress = e.ProgressPercentage;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The saved path is rebuilt rather than carried over, so GetTemporaryPath must return the
        /// folder used when the download began. Any failure, including a null user state, shows an
        /// error and skips AppDownloaded.
        /// </summary>
        private void wc_DownloadProgressCompleated(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed or cancelled download has no file to install; its error is shown instead.
                if (e.Cancelled || e.Error != null)
                    throw e.Error ?? new OperationCanceledException();
                AppDescription app = e.UserState as AppDescription;
                string tempFolder = ApplicationControllers.GetTemporaryPath();
                string url = app.InstallerUrl;
                string filename = Path.GetFileName(url);
                string appPath = Path.Combine(tempFolder, filename);

                if (AppDownloaded != null)
                    AppDownloaded(app, appPath);
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"),
                    ex.Message));
            }
        }

        /// <summary>
        /// Blocks the calling thread until every app has been tried. Progress text is set only when
        /// Progress is already shown, and errors that stop the batch hide it and use a Windows
        /// Forms message box.
        /// </summary>
        public void DownloadAppsForUpdate(List<AppDescription> apps)
        {
            _appsForDownload = new List<AppDescription>();
            if (!CollectionUtils.IsNullOrEmptyIList(apps))
            {
                // remove nulls and apps without url for download

                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));

                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    string tempFolder = ApplicationControllers.GetTemporaryPath();
                    try
                    {
                        Directory.CreateDirectory(tempFolder);

                        if (Directory.Exists(tempFolder))
                        {
                            if (Progress.IsShown) Progress.SetStatus(Localization.GetString("labelDownloadingAppsForUpdate", "Downloading apps for update..."));

                            List<AppDescription> updatedApps = new List<AppDescription>();

                            foreach (var app in apps)
                            {
                                try
                                {

                                    if (Progress.IsShown)
                                    {
                                        Progress.SetComment(string.Format(Localization.GetString("labelDownloadingApp", "Downloading {0} for update"), app.AppName));
                                    }

                                    // A throwing download is skipped by the empty catch below, so
                                    // one failure neither stops the batch nor shows a message.
                                    var downloadedApp = DownloadAppSync(app, tempFolder);

                                    if (!string.IsNullOrWhiteSpace(downloadedApp.InstallTempFilePath))
                                    {

                                        if (IOUtils.FileExists(downloadedApp.InstallTempFilePath))
                                        {
                                            updatedApps.Add(downloadedApp);
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }

                            // Only the per-app line is cleared; Progress stays shown on this path.
                            if (Progress.IsShown) Progress.SetComment("");

                            if (!CollectionUtils.IsNullOrEmptyIList(updatedApps))
                            {
                                if (Progress.IsShown) Progress.SetStatus(Localization.GetString("labelDownloadedAppsForUpdate", "Apps for update downloaded"));
                                if (AppsDownloadedForUpdate != null)
                                    AppsDownloadedForUpdate(updatedApps);
                            }
                        }
                        else
                        {
                            if (Progress.IsShown) Progress.Hide();
                            MessageBox.Show(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"),
                                Localization.GetString("labelTOOLS4BIMDock"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") + "\n"
                            + Localization.GetString("labelErrorMessage", "Error message:") + "\n" + "{0}", ex.Message);
                        if (Progress.IsShown) Progress.Hide();
                        MessageBox.Show(msg,
                                Localization.GetString("labelTOOLS4BIMDock"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (Progress.IsShown) Progress.Hide();
                    MessageBox.Show(Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"),
                                Localization.GetString("labelTOOLS4BIMDock"),
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Blocking form of DownloadAppTask: any download error throws straight to the caller, here
        /// caught per app by DownloadAppsForUpdate.
        /// </summary>
        public AppDescription DownloadAppSync(AppDescription app, string tempFolder)
        {
            using (var client = new WebClient())
            {
                string url = app.InstallerUrl;
                // Try to set the proxy

                try
                {
                    if (Start.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url)), new System.Uri(url))) // Use IE proxy setting
                    {
                        System.Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new System.Uri(url));
                        var proxy = new WebProxy(proxyAddress, false);
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        client.Proxy = proxy;
                    }
                }
                catch
                {

                }

                string filename = Path.GetFileName(url);

                client.DownloadProgressChanged += wc_DownloadProgressChangedTask;
                client.DownloadFile(new System.Uri(url), tempFolder + filename);
                string appPath = Path.Combine(tempFolder, filename);
                if (IOUtils.FileExists(appPath))
                {
                    app.InstallTempFilePath = appPath;
                }

            }
            return app;
        }
    }
}
