using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Views.WPF;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class VisibilityTests
    {
        [Fact]
        public void HidingAndShowingAToolIsKeptInTheRegistry()
        {
            Session.EnsureStarted();
            string guid = Session.PreinstalledGuid;

            AppCommands.HideApplication(guid);
            ApplicationControllers.ReloadMyAppsFull();
            Assert.False(InstalledAppsModel.FindApp(guid).IsVisibleInAppWindow);
            Assert.Equal("False", Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)).GetValue("IsVisibleInAppWindow"));

            AppCommands.UnhideApplication(guid);
            ApplicationControllers.ReloadMyAppsFull();
            Assert.True(InstalledAppsModel.FindApp(guid).IsVisibleInAppWindow);
        }
    }
}
