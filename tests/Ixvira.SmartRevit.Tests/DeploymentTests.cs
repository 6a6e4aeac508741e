/*
 * Checks, against the current user's registry, that installing from a deployment folder applies
 * its options.xml. It expects the dock settings and the ribbon visibility of a tool already
 * installed to be written, and the package the folder lists not to be installed.
 */
using System.IO;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class DeploymentTests
    {
        /// <summary>
        /// An installer hands over a folder with its configuration and tool packages. Windows
        /// Installer cannot name a package here, so the package in the folder is refused and only
        /// the tools already installed get the visibility the configuration gives.
        /// </summary>
        [Fact]
        public void TheDeploymentConfigurationWritesTheSettingsAndTheToolsVisibility()
        {
            Session.EnsureStarted();
            // The package is copied as tool.msi because options.xml names it by that file name
            // under InstallTools.
            string folder = Path.Combine(Session.Root, "deployment");
            Directory.CreateDirectory(folder);
            File.Copy(Session.MakePackage("Deployed Tool", Session.NewGuid(), "1.0.0"), Path.Combine(folder, "tool.msi"), true);
            // StartDockOnRevitStartup, StoreTabVisibility and UpdateSettings map to the Dock
            // values checked below, and Preinstalled Tool is listed as visible in the ribbon.
            File.WriteAllText(Path.Combine(folder, "options.xml"),
                "<InstallOptions><DockConfiguration><StartDockOnRevitStartup>false</StartDockOnRevitStartup>" +
                "<StoreTabVisibility>false</StoreTabVisibility><UpdateSettings>Auto</UpdateSettings></DockConfiguration>" +
                "<DockAppOptions><InstallTools><App File=\"tool.msi\" /></InstallTools>" +
                "<VisibleToolsInRevitRibbonMenu><App Name=\"Preinstalled Tool\" /></VisibleToolsInRevitRibbonMenu></DockAppOptions></InstallOptions>");
            try
            {
                MsiAppInstaller.InstallAppsFromMsiFilesInFolder(null, folder);

                RegistryKey dock = Registry.CurrentUser.OpenSubKey(@"Software\Ixvira\SmartRevit\" + Session.RevitVersion + @"\Dock");
                // The false in options.xml comes back as the string False, while the tool's
                // visibility below is expected as lowercase true.
                Assert.Equal("False", dock.GetValue("DockDefaultVisible"));
                Assert.Equal("False", dock.GetValue("StoreTabVisible"));
                Assert.Equal("Auto", dock.GetValue("UpdateSettings"));
                Assert.Equal("true", Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(Session.PreinstalledGuid)).GetValue("RevitToolbarIsVisible"));
                // An empty tools folder shows that the listed package was not installed.
                Assert.Empty(Directory.GetFiles(Session.ToolsFolder, "*.dll"));
            }
            finally
            {
                // Runs even when an assertion fails, so the preinstalled tool's visibility goes
                // back to False before other tests read it.
                OptionsController.WriteOptionsToRegister();
                Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(Session.PreinstalledGuid), true).SetValue("RevitToolbarIsVisible", "False");
            }
        }
    }
}
