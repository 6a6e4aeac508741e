using System;
using Microsoft.Win32;

namespace Ixvira.SmartRevit.Models
{
    /// <summary>
    /// The dock's options for this session, with their defaults. OptionsController reads and writes
    /// them in the registry.
    /// </summary>
    public static class SettingsModel
    {
        public static bool RunDockOnRevitStartup { get; set; } = true;

        public static bool UseNetworkLicences { get; set; }

        /// <summary>
        /// True installs tools for every user of the computer (ProgramData and the LocalMachine
        /// hive); false installs them for the current user (AppData and the CurrentUser hive).
        /// </summary>
        public static bool InstallAppsInProgramData { get; set; }

        public static bool StoreTabVisible { get; set; } = true;

        public static UpdateAction UpdateActionSetting { get; set; } = UpdateAction.Notify;

        public static string RevitBitVersion
        {
            get { return Environment.Is64BitProcess ? "64-bit" : "32-bit"; }
        }

        public static RegistryHive GetRegistryHive()
        {
            return InstallAppsInProgramData ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
        }

        public static string GetRooFolderForInstall(Environment.SpecialFolderOption option = Environment.SpecialFolderOption.None)
        {
            return Environment.GetFolderPath(InstallAppsInProgramData ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData, option);
        }
    }
}
