/*
 * Checks the state the add-in's startup leaves and the toolbar toggle for each tool. Both rely on
 * the session from EnsureStarted and the tool it installed before startup. The toolbar test runs
 * the same command twice and expects it first to show and then to hide the tool's ribbon panel,
 * with each state mirrored in the tool's registry key.
 */
using Autodesk.Windows;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.Revit;
using Ixvira.SmartRevit.Utils;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class StartupAndToolbarTests
    {
        [Fact]
        public void RevitsStartLoadsTheInstalledToolsAndBuildsTheRibbon()
        {
            Session.EnsureStarted();

            Assert.Contains(Session.PreinstalledGuid, Session.LoadedAtStartup);
            RibbonTab tab;
            RibbonPanel panel;
            // The add-in's own tab and panel must exist after startup; Find returns them through
            // out parameters.
            RevitRibbonUtils.Find("TOOLS 4 BIM", "TOOLS 4 BIM", out tab, out panel);
            Assert.NotNull(panel);
            // The startup-phase flag must be cleared once OnStartup has returned.
            Assert.False(Start.IsApplicationInOnStartPhase);
            Assert.NotNull(ApplicationControllers.AppsDownloader);
        }

        [Fact]
        public void AToolsRevitToolbarIsShownAndHiddenAndKeptInTheRegistry()
        {
            Session.EnsureStarted();
            SmartRevitAppModel app = InstalledAppsModel.FindApp(Session.PreinstalledGuid);
            // Opened once and read after each command, so the values reflect what that command
            // wrote.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(Session.PreinstalledGuid));

            AppRevitToolbarManager.CreateRevitToolbar.Execute(app);

            RibbonTab tab;
            RibbonPanel panel;
            RevitRibbonUtils.Find("Sample Tools", "Sample Panel", out tab, out panel);
            Assert.True(panel.IsVisible);
            Assert.Equal("True", key.GetValue("RevitToolbarIsVisible"));
            Assert.Equal("Sample Panel", key.GetValue("RevitToolbarPanelName"));

            // A second run of the same command toggles the toolbar off, hiding both the panel and
            // the tab.
            AppRevitToolbarManager.CreateRevitToolbar.Execute(app);

            Assert.False(panel.IsVisible);
            Assert.False(tab.IsVisible);
            Assert.Equal("False", key.GetValue("RevitToolbarIsVisible"));
        }
    }
}
