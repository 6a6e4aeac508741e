/*
 * Keeps the dock's settings as string values under a per-hive registry path built from Software,
 * an owner, a launcher name, the Revit version and a Dock key, and copies them to and from
 * SettingsModel. Reads go through the user hive first, then let the machine hive override
 * InstallAppsInProgramData. Writes put most values in the user hive and that one value in the
 * machine hive. Each value is stored as the ToString of a bool or enum and read back by exact
 * text, so writer and reader must agree on format. Most failures are swallowed and fall back to
 * the current SettingsModel value.
 */
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Utils;
using Ixvira.SmartRevit.Models;
using static Ixvira.SmartRevit.Views.Ribbon;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;

namespace Ixvira.SmartRevit.Controllers
{
    internal class OptionsController
    {
        /// <summary>
        /// Maps the startup setting inverted onto the ribbon toggle: RunDockOnRevitStartup true
        /// sets ShowHideDock to Off, false sets it On.
        /// </summary>
        internal static void SetOptions()
        {
            if (SettingsModel.RunDockOnRevitStartup)
            {
                ShowHideDock.ToggleStatus = ToggleStatus.Off;
            }
            else
            {
                ShowHideDock.ToggleStatus = ToggleStatus.On;
            }
        }

        /// <summary>
        /// Each read passes the current SettingsModel value as its fallback, so a missing key,
        /// missing value or unreadable value leaves that setting unchanged.
        /// </summary>
        internal static void RetrieveOptionsFromRegister()
        {

			// Opened writable, so the whole path is created in the user hive if it is absent; a
			// null result makes every read below return its fallback.
			var LocalKey = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);

			SettingsModel.RunDockOnRevitStartup = OptionsController.RetrieveBoolValue(LocalKey, "DockDefaultVisible", SettingsModel.RunDockOnRevitStartup);
			Models.SettingsModel.UseNetworkLicences = OptionsController.RetrieveBoolValue(LocalKey, "UseNetworkLicences", Models.SettingsModel.UseNetworkLicences);
			Models.SettingsModel.InstallAppsInProgramData = OptionsController.RetrieveBoolValue(LocalKey, "InstallAppsInProgramData", Models.SettingsModel.InstallAppsInProgramData);
			Models.SettingsModel.StoreTabVisible = OptionsController.RetrieveBoolValue(LocalKey, "StoreTabVisible", Models.SettingsModel.StoreTabVisible);
			Models.SettingsModel.UpdateActionSetting = OptionsController.RetrieveEnumValue(LocalKey, "UpdateSettings", Models.SettingsModel.UpdateActionSetting);



			// Must run after the user reads: the machine value of InstallAppsInProgramData, when
			// present, overwrites the user one.
			OptionsController.RetrieveOptionsFromRegisterForLocalMachine();
            
        }

        private static void RetrieveOptionsFromRegisterForLocalMachine()
        {
            try
            {
                // Read-only open; if the path cannot be opened or created here, the user value
                // stays.
                var LocalKey = OptionsController.GetDockSettingsKey(writable: false, registryHive: RegistryHive.LocalMachine);

                if (LocalKey != null)
                {
                    Models.SettingsModel.InstallAppsInProgramData = OptionsController.RetrieveBoolValue(LocalKey, "InstallAppsInProgramData", Models.SettingsModel.InstallAppsInProgramData);
                }

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns true only for the exact text True, which is what bool.ToString writes; any other
        /// present string, such as true or 1, gives false. The NotFound sentinel marks an absent
        /// value, and a non-string value makes the cast throw; both return the fallback.
        /// </summary>
        private static bool RetrieveBoolValue(RegistryKey BaseKey, string KeyName, bool SettingsModelKey)
        {
            try
            {
                if (BaseKey != null)
                {
                    string LocalRegVal = (string)BaseKey.GetValue(KeyName, "NotFound");

                    if (LocalRegVal != "NotFound")
                    {
                        if (LocalRegVal == "True")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return SettingsModelKey;
                    }
                }
            }
            catch
            {
                //ignored
            }

            return SettingsModelKey;
        }

        /// <summary>
        /// Parses the stored text with Enum.TryParse, which is case-sensitive here; a present but
        /// unparsable value falls through to the final fallback return, the same result as an
        /// absent one.
        /// </summary>
        private static Models.UpdateAction RetrieveEnumValue(RegistryKey BaseKey, string KeyName, Models.UpdateAction SettingsModelKey)
        {
            try
            {
                if (BaseKey != null)
                {
                    string LocalRegVal = (string)BaseKey.GetValue(KeyName, "NotFound");


                    if (LocalRegVal != "NotFound")
                    {
                        var LocalEnumVal = Models.UpdateAction.Allow;

                        if (Enum.TryParse(LocalRegVal, out LocalEnumVal))
                        {
                            return LocalEnumVal;
                        }
                    }
                    else
                    {
                        return SettingsModelKey;
                    }
                }
            }
            catch
            {
                //ignored
            }

            return SettingsModelKey;
        }

        /// <summary>
        /// Writes the four user settings to the user hive and InstallAppsInProgramData only to the
        /// machine hive. The user writes have no try block, so a null key or failed write throws to
        /// the caller before the machine write is tried.
        /// </summary>
        internal static void WriteOptionsToRegister()
        {

			var LocalKey = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);

			OptionsController.CreateUpdateValueKey(LocalKey, "DockDefaultVisible", SettingsModel.RunDockOnRevitStartup.ToString());

			OptionsController.CreateUpdateValueKey(LocalKey, "UseNetworkLicences", Models.SettingsModel.UseNetworkLicences.ToString());

			OptionsController.CreateUpdateValueKey(LocalKey, "StoreTabVisible", Models.SettingsModel.StoreTabVisible.ToString());

			OptionsController.CreateUpdateValueKey(LocalKey, "UpdateSettings", Models.SettingsModel.UpdateActionSetting.ToString());

			try
			{
				// Needs write access to HKEY_LOCAL_MACHINE; when that fails, the exception or null
				// key is absorbed and the value is simply not saved.
				LocalKey = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.LocalMachine);

				if (LocalKey != null)
				{
					OptionsController.CreateUpdateValueKey(LocalKey, "InstallAppsInProgramData", Models.SettingsModel.InstallAppsInProgramData.ToString());
				}
			}
			catch
			{
				// ignored
			}
		}

        /// <summary>
        /// Tries the user hive first, then the machine hive; returns true as soon as one write
        /// takes effect, false when both fail. The machine value overrides the user value on read,
        /// so a differing machine value is written too. The session may be null and is used only
        /// for logging.
        /// </summary>
        internal static bool SetInstallAppsInProgramData(bool value, Session session)
        {

			try
			{
				RegistryKey LocalKey;


				try
				{
					LocalKey = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);



					if (LocalKey != null)
					{
						OptionsController.CreateUpdateValueKey(LocalKey, "InstallAppsInProgramData", value.ToString());
						// Reads the machine value with value itself as the fallback, so an absent
						// machine key or value counts as a match. Example: value is false and the
						// machine holds True, so the check compares true with false and control
						// drops to the machine write below.
						if (OptionsController.RetrieveBoolValue(OptionsController.GetDockSettingsKey(writable: false, registryHive: RegistryHive.LocalMachine), "InstallAppsInProgramData", value) == value)
							return true;
					}
					else
					{
						if (session != null)
						{
							session.Log("TOOlS4BIM DOCK : SetInstallAppsInProgramData : Could not access LocalUser registry.");
						}
					}

				}
				catch
				{
					// ignored
				}

				//in case CurrentUser is not available - try to set it in LocalMachine - where Admin rights are required
				//and installation must be - Run As Administrator
				try
				{
					// Reached when the user key could not be opened, the write threw or the machine
					// holds another value.
					LocalKey = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.LocalMachine);

					if (LocalKey != null)
					{
						OptionsController.CreateUpdateValueKey(LocalKey, "InstallAppsInProgramData", value.ToString());
						// Success is reported right after SetValue returns, without reading back;
						// a throw from SetValue lands in the catch and leads to false.
						return true;
					}
					else
					{
						if (session != null)
						{
							session.Log("TOOlS4BIM DOCK : SetInstallAppsInProgramData : Could not access LocalMachine registry. In order to change this settings - Administrator rights are required and installation must be \"Run As Administrator\".");
						}
					}

				}
				catch
				{
					// ignored
				}
			}
			catch
			{
				// ignored
			}

            return false;

		}

        /// <summary>
        /// Walks Software, owner, launcher name, Revit version and Dock, opening each subkey or
        /// creating it when missing. A created subkey is open for writing even when writable is
        /// false. Any null step or exception returns null, so callers must check the result.
        /// </summary>
        internal static RegistryKey GetDockSettingsKey(bool writable, RegistryHive registryHive= RegistryHive.CurrentUser)
        {
           
            try
            {
                var BaseKey = OptionsController.GetBaseRegisterKey(registryHive);

                if (BaseKey != null)
                {

                    var SoftwareKey = OptionsController.RetrieveCreateRegisterKey(BaseKey, RegistyConstants.Software, writable: writable);

                    if (SoftwareKey != null)
                    {

                        var OwnerKey = OptionsController.RetrieveCreateRegisterKey(SoftwareKey, RegistyConstants.Owner, writable: writable);

                        if (OwnerKey != null)
                        {

                            var LauncherNameKey = OptionsController.RetrieveCreateRegisterKey(OwnerKey, RegistyConstants.LauncherName, writable: writable);

                            if (LauncherNameKey != null)
                            {

                                // This level keys the settings by ConstantsModel.RevitVersion, so
                                // each version value gets its own set.
                                var VersionKey = OptionsController.RetrieveCreateRegisterKey(LauncherNameKey, ConstantsModel.RevitVersion, writable: writable);

                                if (VersionKey != null)
                                {

                                    var DockKey = OptionsController.RetrieveCreateRegisterKey(VersionKey, "Dock", writable: writable);

                                    if (DockKey != null)
                                    {
                                        return DockKey;
                                    }

                                }
                            }

                        }

                    }
                }
            }
            catch
            {
                //ingored
            }

            return null;
        }

        /// <summary>
        /// Stored as date.ToString(), which uses the current culture's format; GetLattestNewsDate
        /// parses it back with the same culture rules.
        /// </summary>
        public static void SetLattestNewsDate(DateTime date)
        {
            try
            {
				
				var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);

                if (Key != null)
                {
                    OptionsController.CreateUpdateValueKey(Key, "LastNewsDate", date.ToString());                   
                }

            }
            catch
            {
                //ingored
            }
        }

        /// <summary>
        /// Opens the key writable, so it may create the path. Falls back to the current time when
        /// the key is unavailable, the stored text cannot be parsed, or anything throws.
        /// </summary>
        public static DateTime GetLattestNewsDate()
        {
            try
            {
				
				var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);

                if (Key != null)
                {
                    var stringDate = RegistryUtils.RetrieveRegisterValue(Key, "LastNewsDate");

                    var res = DateTime.Now;

                    if (DateTime.TryParse(stringDate, out res))
                    {
                        return res;
                    }
                }

            }
            catch
            {
                //ingored
            }

            return DateTime.Now;
        }

        internal static void SetUseNetwork(bool useNetwork)
        {
            try
            {
				
				var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);

                if (Key != null)
                {
                    OptionsController.CreateUpdateValueKey(Key, "UseNetworkLicences", useNetwork.ToString());
                }

            }
            catch
            {
                //ingored
            }
        }

		/// <summary>
		/// Unlike SetUseNetwork, these setters have no try block: a null key or a refused write
		/// throws to the caller.
		/// </summary>
		internal static void SetStoreTabVisible(bool value)
		{
			var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);


			OptionsController.CreateUpdateValueKey(Key, "StoreTabVisible", value.ToString());
		}

		/// <summary>
		/// The string is stored as given; RetrieveEnumValue accepts it only if it matches an
		/// UpdateAction name, otherwise the current setting is kept on read.
		/// </summary>
		internal static void SetUpdatePermissions(string value)
		{
			var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);


			OptionsController.CreateUpdateValueKey(Key, "UpdateSettings", value);
		}

		internal static void SetDockDefaultVisible(bool value)
		{
			var Key = OptionsController.GetDockSettingsKey(writable: true, registryHive: RegistryHive.CurrentUser);


			OptionsController.CreateUpdateValueKey(Key, "DockDefaultVisible", value.ToString());
		}

		/// <summary>
		/// OpenSubKey returns null for a missing subkey, which triggers CreateSubKey; an exception
		/// from either call, such as lacking rights, yields null.
		/// </summary>
		private static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool writable)
        {

            try
            {
                var Key = BaseKey.OpenSubKey(KeyName, writable);

                if (Key != null)
                {
                    return Key;
                }
                else
                {
                    Key = BaseKey.CreateSubKey(KeyName);

                    return Key;
                }

            }
            catch
            {

                //ignored
            }

            return null;
        }

        /// <summary>
        /// Only the exact string 64-bit picks the 64-bit registry view; any other value uses the
        /// default view of the current process. Errors give null, which GetDockSettingsKey treats
        /// as unavailable.
        /// </summary>
        private static RegistryKey GetBaseRegisterKey(RegistryHive registryHive= RegistryHive.CurrentUser)
        {
            try
            {
                if (Models.SettingsModel.RevitBitVersion == "64-bit")
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
                }
                else
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Default);
                }

            }
            catch
            {

                return null;
            }
        }

        /// <summary>
        /// SetValue with a string stores a string value, matching the string casts in the readers.
        /// There is no error handling: a null or read-only key throws to the caller.
        /// </summary>
        internal static void CreateUpdateValueKey(RegistryKey BaseKey, string KeyName, string value)
        {
           
                BaseKey.SetValue(KeyName, value);         

        }

     

    
    }
}
