using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// Downloads a file (for instance an installer or a document linked from the dock) into
    /// the dock's temporary folder and opens it with the shell once it has arrived. The
    /// constructor starts the work; the download runs in the background and failures are shown
    /// in the dock's message panel.
    /// </summary>
    public class DockFileDowloader
    {
        private readonly string filePath;

        public DockFileDowloader(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                // The name comes from the address path alone, so a query string does not end
                // up in the file name.
                string fileName = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
                if (String.IsNullOrWhiteSpace(fileName))
                {
                    throw new ArgumentException(String.Format(Ac.Mui.Localization.GetString("messageNoFileNameInUrl", "The address {0} does not name a file."), url));
                }

                string folder = ApplicationControllers.GetTemporaryPath();
                Directory.CreateDirectory(folder);
                filePath = Path.Combine(folder, fileName);

                WebClient client = new WebClient();
                // Same proxy rule as the store downloads: the system proxy is used when it maps
                // the address somewhere else.
                try
                {
                    if (Start.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(uri), uri))
                    {
                        Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(uri);
                        WebProxy proxy = new WebProxy(proxyAddress, false);
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        client.Proxy = proxy;
                    }
                }
                catch
                {
                }

                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(uri, filePath);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                WebClient client = sender as WebClient;
                if (client != null)
                {
                    client.Dispose();
                }

                if (e.Cancelled)
                {
                    IOUtils.DeleteFile(filePath);
                    return;
                }
                if (e.Error != null)
                {
                    // WebClient leaves an empty or partial file behind on a failed download.
                    IOUtils.DeleteFile(filePath);
                    ShowError(e.Error);
                    return;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo(filePath);
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ShowError(Exception ex)
        {
            try
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Ac.Mui.Localization.GetString("messageFileDownloadFailed", "The file could not be downloaded or opened.\n{0}"), ex.Message));
            }
            catch
            {
            }
        }
    }
}
