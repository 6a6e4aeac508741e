/*
 * Checks that hiding and showing a tool is stored in the registry as the string "False" under the
 * tool's key, read through the current user hive for the preinstalled tool and through the local
 * machine hive when apps install in ProgramData. Each test starts the shared Session before
 * touching the registry.
 */
using System.IO;
using Ixvira.SmartRevit.Controllers;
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
            // The reload sits between the command and the check, so the assertion sees the hidden
            // flag as it is after the app list is rebuilt.
            ApplicationControllers.ReloadMyAppsFull();
            Assert.False(InstalledAppsModel.FindApp(guid).IsVisibleInAppWindow);
            Assert.Equal("False", Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(guid)).GetValue("IsVisibleInAppWindow"));

            AppCommands.UnhideApplication(guid);
            ApplicationControllers.ReloadMyAppsFull();
            Assert.True(InstalledAppsModel.FindApp(guid).IsVisibleInAppWindow);
        }

        [Fact]
        public void AToolsVisibilityIsKeptInTheHiveItIsRegisteredIn()
        {
            Session.EnsureStarted();
            string folder = Path.Combine(Session.Root, "machine tool");
            Directory.CreateDirectory(folder);
            var app = new SmartRevitAppModel { AppGUID = Session.NewGuid(), AppName = "Machine Tool", Version = "1.0.0", RevitVersion = Session.RevitVersion, AppLocation = folder, AppConfigLocation = folder, AssemblyName = "SampleTool.dll" };
            // This setting is static, so the finally block restores it; otherwise later tests
            // would still run with ProgramData installs.
            SettingsModel.InstallAppsInProgramData = true;
            try
            {
                new RegisterAppToRegistryController().RegisterApp(app);
                app.IsVisibleInAppWindow = false;

                RegisterAppToRegistryController.SetAppVisibility(app);

                Assert.Equal("False", Registry.LocalMachine.OpenSubKey(Session.ToolRegistryKey(app.AppGUID)).GetValue("IsVisibleInAppWindow"));
            }
            finally
            {
                SettingsModel.InstallAppsInProgramData = false;
                // Passing false keeps cleanup from throwing when the key does not exist, such as
                // when registration failed.
                Registry.LocalMachine.DeleteSubKeyTree(Session.ToolRegistryKey(app.AppGUID), false);
            }
        }
    }
}
