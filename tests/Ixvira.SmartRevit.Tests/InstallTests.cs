/*
 * Checks installing tools from the store end to end. Each test starts the shared session, writes a
 * catalogue of packages through Session, reloads the store list, then triggers installation and
 * polls until the statuses change. Success is checked in three places: the extracted files under
 * the tools folder, the tool's registry key and the in-memory list of installed tools. The
 * assertions that follow a click wait through Session.WaitFor instead of checking at once.
 */
using System.Collections.Generic;
using System.IO;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class InstallTests
    {
        [Fact]
        public void ClickingAToolInTheStoreDownloadsExtractsAndRegistersIt()
        {
            Session.EnsureStarted();
            string guid = Session.NewGuid();
            Session.WriteCatalogue(Session.StoreEntry("Store Tool", guid, "1.0.0"));
            // Rereads the catalogue just written, so the new entry can be found by its GUID.
            ApplicationControllers.ReloadMyAppsFull();
            AppDescription inStore = ApplicationControllers.MyApps.FindApp(guid);
            Assert.Equal(AppStoreStatus.NotInstalled, inStore.AppInstallStatus);

            ApplicationControllers.AppClicked(inStore);

            // Polls every 200 ms for up to 60 seconds until the store list reports the tool as
            // installed.
            Session.WaitFor(() => ApplicationControllers.MyApps.FindApp(guid).AppInstallStatus == AppStoreStatus.Installed);
            Assert.True(File.Exists(Path.Combine(Session.ToolsFolder, "Store Tool", "SampleTool.dll")));
            // The version in the registry is the one built into the package, 1.0.0 here.
            Assert.Equal("1.0.0", Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)).GetValue("Version"));
            Assert.NotNull(InstalledAppsModel.FindApp(guid));
        }

        /// <summary>
        /// A tool whose download fails is left out; the manifest of the second names its assembly
        /// without a folder.
        /// </summary>
        [Fact]
        public void InstallingSeveralToolsAtOnceInstallsEach()
        {
            Session.EnsureStarted();
            string first = Session.NewGuid();
            string second = Session.NewGuid();
            string failing = Session.NewGuid();
            Session.WriteCatalogue(Session.UndownloadableEntry("Batch Failing", failing, "1.0.0"), Session.StoreEntry("Batch One", first, "1.0.0"),
                Session.StoreEntry("Batch Two", second, "1.0.0", "SampleTool.dll"));
            ApplicationControllers.ReloadMyAppsFull();

            // The failing entry comes first, so the waits below show that its failure does not
            // stop the two tools after it.
            ApplicationControllers.InstallAppsClicked(new List<AppDescription> { ApplicationControllers.MyApps.FindApp(failing), ApplicationControllers.MyApps.FindApp(first), ApplicationControllers.MyApps.FindApp(second) });

            Session.WaitFor(() => ApplicationControllers.MyApps.FindApp(first).AppInstallStatus == AppStoreStatus.Installed
                && ApplicationControllers.MyApps.FindApp(second).AppInstallStatus == AppStoreStatus.Installed);
            Assert.True(File.Exists(Path.Combine(Session.ToolsFolder, "Batch Two", "SampleTool.dtx")));
            // The failed download leaves its store entry reported as not installed.
            Assert.Equal(AppStoreStatus.NotInstalled, ApplicationControllers.MyApps.FindApp(failing).AppInstallStatus);
        }
    }
}
