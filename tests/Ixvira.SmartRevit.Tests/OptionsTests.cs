/*
 * Checks that dock options survive a round trip through the registry, and how odd stored values
 * are read back. Each test changes the static SettingsModel or plants registry values under the
 * dock key for this Revit version, calls RetrieveOptionsFromRegister and compares the results.
 * Reset puts the defaults back both in memory and in the registry, because SettingsModel is shared
 * by every test in the run.
 */
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Registry path of the dock options for the session's Revit version, used under both the
        /// current user and the local machine hive.
        /// </summary>
        private const string DockKey = @"Software\Ixvira\SmartRevit\" + Session.RevitVersion + @"\Dock";

        [Fact]
        public void OptionsAreWrittenAndReadBack()
        {
            Session.EnsureStarted();
            SettingsModel.RunDockOnRevitStartup = false;
            SettingsModel.StoreTabVisible = false;
            SettingsModel.UpdateActionSetting = UpdateAction.Auto;
            OptionsController.WriteOptionsToRegister();
            // Overwrites memory with other values, so the assertions can pass only if the read
            // below takes the written values from the registry.
            SettingsModel.RunDockOnRevitStartup = true;
            SettingsModel.StoreTabVisible = true;
            SettingsModel.UpdateActionSetting = UpdateAction.Notify;

            OptionsController.RetrieveOptionsFromRegister();

            Assert.False(SettingsModel.RunDockOnRevitStartup);
            Assert.False(SettingsModel.StoreTabVisible);
            Assert.Equal(UpdateAction.Auto, SettingsModel.UpdateActionSetting);
            Reset();
        }

        [Fact]
        public void OnlyTrueIsTrueAndAnUnknownValueKeepsTheDefault()
        {
            Session.EnsureStarted();
            RegistryKey key = Registry.CurrentUser.CreateSubKey(DockKey);
            // Lowercase "true" is not taken as true while "True" is, and the unrecognised update
            // setting "Sometimes" is stored as well.
            key.SetValue("DockDefaultVisible", "true");
            key.SetValue("StoreTabVisible", "True");
            key.SetValue("UpdateSettings", "Sometimes");
            // A non-default value set beforehand, so the assertion can tell that the unknown
            // stored value left it untouched.
            SettingsModel.UpdateActionSetting = UpdateAction.Allow;

            OptionsController.RetrieveOptionsFromRegister();

            Assert.False(SettingsModel.RunDockOnRevitStartup);
            Assert.True(SettingsModel.StoreTabVisible);
            Assert.Equal(UpdateAction.Allow, SettingsModel.UpdateActionSetting);
            Reset();
        }

        [Fact]
        public void TheMachineWideInstallLocationComesFromTheLocalMachineHive()
        {
            Session.EnsureStarted();
            RegistryKey machineKey = Registry.LocalMachine.CreateSubKey(DockKey);
            // Planted in the local machine hive only, so the setting and the hive reported below
            // must come from there.
            machineKey.SetValue("InstallAppsInProgramData", "True");
            try
            {
                OptionsController.RetrieveOptionsFromRegister();

                Assert.True(SettingsModel.InstallAppsInProgramData);
                Assert.Equal(RegistryHive.LocalMachine, SettingsModel.GetRegistryHive());

                // A later change is written where it takes effect over the machine's value.
                Assert.True(OptionsController.SetInstallAppsInProgramData(false, null));
                // Rereading after the change must give false, even though the machine value still
                // says True.
                OptionsController.RetrieveOptionsFromRegister();
                Assert.False(SettingsModel.InstallAppsInProgramData);
            }
            finally
            {
                // Removes the planted machine value, and Reset then writes the defaults back.
                machineKey.DeleteValue("InstallAppsInProgramData");
                Reset();
            }
        }

        /// <summary>
        /// Restores the defaults the other tests assume, both in SettingsModel and in the registry
        /// through WriteOptionsToRegister.
        /// </summary>
        private static void Reset()
        {
            SettingsModel.RunDockOnRevitStartup = true;
            SettingsModel.StoreTabVisible = true;
            SettingsModel.InstallAppsInProgramData = false;
            SettingsModel.UpdateActionSetting = UpdateAction.Notify;
            OptionsController.WriteOptionsToRegister();
        }
    }
}
