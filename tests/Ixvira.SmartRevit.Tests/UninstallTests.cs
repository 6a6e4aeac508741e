/*
 * Follows a tool from installation through a delayed uninstall to its removal at shutdown. Marking
 * records the tool persistently, so a freshly loaded controller sees the mark, and a reload leaves
 * the tool out of the installed list. The files, the registry key and the mark go only when
 * OnShutdown runs on the session's application.
 */
using System.IO;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Ixvira.SmartRevit.Models;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class UninstallTests
    {
        [Fact]
        public void AToolMarkedForUninstallIsRemovedWhenRevitShutsDown()
        {
            Session.EnsureStarted();
            string guid = Session.NewGuid();
            Session.WriteCatalogue(Session.StoreEntry("Removed Tool", guid, "1.0.0"));
            ApplicationControllers.ReloadMyAppsFull();
            ApplicationControllers.AppClicked(ApplicationControllers.MyApps.FindApp(guid));
            Session.WaitFor(() => InstalledAppsModel.FindApp(guid) != null);

            // The mark is persisted, so the controller loaded in the next step sees it.
            Assert.True(DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(guid));

            Assert.True(DelayedUninstallController.Load().IsAppMarkedForUninstall(guid));
            ApplicationControllers.ReloadMyAppsFull();
            Assert.Null(InstalledAppsModel.FindApp(guid));

            // Runs the add-in's shutdown directly on the shared application, which carries out the
            // pending removal.
            new Start().OnShutdown(Session.Application);

            Assert.Null(Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)));
            Assert.False(Directory.Exists(Path.Combine(Session.ToolsFolder, "Removed Tool")));
            Assert.False(DelayedUninstallController.Load().IsAppMarkedForUninstall(guid));
        }
    }
}
