using System;
using System.Diagnostics;

namespace Ixvira.SmartRevit.Utils
{
    public static class HttpLinkLauncher
    {
        /// <summary>
        /// Hands the link (web address, mailto: link or file path) to the shell, which opens it
        /// with the user's default program. An empty link does nothing; errors are swallowed.
        /// </summary>
        public static void OpenLink(string link)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(link))
                {
                    return;
                }
                ProcessStartInfo startInfo = new ProcessStartInfo(link.Trim());
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            catch
            {
            }
        }
    }
}
