/*
 * Covers tool updates: the update click, automatic updates of all tools and the setting under
 * which updates are not offered. The helpers install version 1.0.0 directly with MsiAppInstaller
 * and then publish a catalogue offering 2.0.0, so the store sees an older installed version. After
 * an update the old version folder stays in place: the tool is marked in
 * DelayedClearOlderAppVersionsController, and ClearOlderAppVersions removes the older folder
 * later. Tests that change UpdateActionSetting restore Notify in finally, because the setting is
 * shared.
 */
using System;
using System.IO;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Controllers.UpdateApp;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.Revit;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The tool is installed at version 1.0.0 and the store offers 2.0.0.
        /// </summary>
        private static string InstallOlderVersion(string name)
        {
            string guid = InstallVersionOne(name);
            OfferInStore(Session.StoreEntry(name, guid, "2.0.0"));
            return guid;
        }

        private static string InstallVersionOne(string name)
        {
            Session.EnsureStarted();
            string guid = Session.NewGuid();
            AppDescription v1 = Session.StoreEntry(name, guid, "1.0.0");
            // Installed without the store, so the tool is registered at 1.0.0 before any catalogue
            // offers it.
            new MsiAppInstaller(new Uri(v1.InstallerUrl).LocalPath).InstallApp(v1, new ReadAppFromDtxController(), new RegisterAppToRegistryController());
            return guid;
        }

        private static void OfferInStore(params AppDescription[] apps)
        {
            Session.WriteCatalogue(apps);
            // The reload lets the store list compare the new catalogue with the installed
            // versions.
            ApplicationControllers.ReloadMyAppsFull();
        }

        private static string InstalledVersion(string guid)
        {
            // Reads the installed version from the tool's registry key.
            return (string)Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)).GetValue("Version");
        }

        [Fact]
        public void ANewerStoreVersionIsInstalledByTheUpdateClickAndOlderVersionsAreClearedAtTheNextStart()
        {
            string guid = InstallOlderVersion("Updated Tool");
            AppDescription app = ApplicationControllers.MyApps.FindApp(guid);
            // Version 1.0.0 installed with 2.0.0 in the store gives the Update status and a
            // nonzero update count.
            Assert.Equal(AppStoreStatus.Update, app.AppInstallStatus);
            Assert.True(ApplicationControllers.MyApps.AppUpdateCount > 0);
            // Shows the tool's toolbar before the update, so the check below can see that the
            // visible state carries over to the new version.
            AppRevitToolbarManager.CreateRevitToolbar.Execute(InstalledAppsModel.FindApp(guid));

            ApplicationControllers.AppClicked(app);

            Session.WaitFor(() => InstalledVersion(guid) == "2.0.0");
            Assert.Equal("True", Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)).GetValue("RevitToolbarIsVisible"));
            // After the update the tool is marked for clearing older versions and reported as
            // waiting for a restart.
            Session.WaitFor(() => DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.IsAppMarkedForUpdate(guid));
            Assert.True(ApplicationControllers.IsAppInRestartState(guid));

            // Windows Installer would name a version folder; here the test puts them in place.
            string toolFolder = Path.Combine(Session.ToolsFolder, "Updated Tool");
            Directory.CreateDirectory(Path.Combine(toolFolder, "1.0.0"));
            Directory.CreateDirectory(Path.Combine(toolFolder, "2.0.0"));
            // Removes the 1.0.0 folder, keeps the 2.0.0 folder of the installed version, and drops
            // the mark from the saved list.
            DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.ClearOlderAppVersions();

            Assert.False(Directory.Exists(Path.Combine(toolFolder, "1.0.0")));
            Assert.True(Directory.Exists(Path.Combine(toolFolder, "2.0.0")));
            Assert.False(DelayedClearOlderAppVersionsController.Load().IsAppMarkedForUpdate(guid));
        }

        [Fact]
        public void AutomaticUpdatesInstallEveryNewerVersion()
        {
            SettingsModel.UpdateActionSetting = UpdateAction.Auto;
            try
            {
                // The newer package of one names its assembly without a folder; the other's
                // download fails, so that tool stays as it is.
                string guid = InstallVersionOne("Auto Updated Tool");
                string failing = InstallVersionOne("Auto Failing Tool");
                OfferInStore(Session.UndownloadableEntry("Auto Failing Tool", failing, "2.0.0"), Session.StoreEntry("Auto Updated Tool", guid, "2.0.0", "SampleTool.dll"));

                // The versions are asserted right after the call with no wait, so the updates must
                // be finished when it returns.
                ApplicationControllers.AutoUpdateAllAps();

                Assert.Equal("2.0.0", InstalledVersion(guid));
                // The successful update marks its tool for clearing older versions; the failed
                // tool is neither updated nor marked.
                Assert.True(DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.IsAppMarkedForUpdate(guid));
                Assert.Equal("1.0.0", InstalledVersion(failing));
                Assert.False(DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.IsAppMarkedForUpdate(failing));
            }
            finally
            {
                SettingsModel.UpdateActionSetting = UpdateAction.Notify;
            }
        }

        [Fact]
        public void NoUpdateIsOfferedWhenUpdatesAreNotNotified()
        {
            // With Allow, the tool below is reported as Installed even though 2.0.0 is offered.
            SettingsModel.UpdateActionSetting = UpdateAction.Allow;
            try
            {
                string guid = InstallOlderVersion("Not Notified Tool");

                Assert.Equal(AppStoreStatus.Installed, ApplicationControllers.MyApps.FindApp(guid).AppInstallStatus);
            }
            finally
            {
                SettingsModel.UpdateActionSetting = UpdateAction.Notify;
            }
        }
    }
}
