// Stand-in for the add-in maker's library Ac.Dock.AppRemover (registry layout, install info,
// registry helpers and the remover), written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Utils;
using Microsoft.Win32;

namespace Ac.Dock.AppRemover.Model
{
    /// <summary>
    /// Names of the registry keys the dock uses: tools live under
    /// Software\Ixvira\SmartRevit\Apps\&lt;Revit version&gt;\&lt;tool GUID&gt;.
    /// </summary>
    public static class RegistyConstants
    {
        public const string Software = "Software";
        public const string Owner = "Ixvira";
        public const string LauncherName = "SmartRevit";
        public const string Apps = "Apps";
        public const string PathToKeys = Software + @"\" + Owner + @"\" + LauncherName + @"\" + Apps;
    }

    public enum InstallResult
    {
        Success,
        Failed
    }
}

namespace Ac.Dock.AppRemover.Model.Install
{
    /// <summary>
    /// What an install added to the registry, kept as InstallInfo.xml in the tool's folder.
    /// </summary>
    public class InstallInfo
    {
        private const string FileName = "InstallInfo.xml";

        public InstallInfo()
        {
            UsedRootRegistryKeys = new List<string>();
            AddedRegistryKeys = new List<string>();
        }

        public List<string> UsedRootRegistryKeys { get; set; }

        public List<string> AddedRegistryKeys { get; set; }

        /// <summary>
        /// Reads the info from path (the file itself, or InstallInfo.xml inside it when
        /// pathIsFolder). fullPath is set to the file's full path (null when path is blank).
        /// Returns null when the file is absent or unreadable.
        /// </summary>
        public static InstallInfo Load(string path, bool pathIsFolder, out string fullPath)
        {
            fullPath = null;
            if (String.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            try
            {
                fullPath = Path.GetFullPath(pathIsFolder ? Path.Combine(path, FileName) : path);
                if (!File.Exists(fullPath))
                {
                    return null;
                }
                using (var stream = File.OpenRead(fullPath))
                {
                    return new XmlSerializer(typeof(InstallInfo)).Deserialize(stream) as InstallInfo;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the info to fullPath, creating its folder.
        /// </summary>
        public void Save(string fullPath)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fullPath));
            if (!String.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var stream = new FileStream(fullPath, FileMode.Create))
            {
                new XmlSerializer(typeof(InstallInfo)).Serialize(stream, this);
            }
        }
    }
}

namespace Ac.Dock.AppRemover.Utils
{
    /// <summary>
    /// Registry helpers. Values are stored as strings.
    /// </summary>
    public static class RegistryUtils
    {
        public static RegistryKey GetBaseRegisterKey(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.CurrentUser:
                    return Registry.CurrentUser;
                case RegistryHive.LocalMachine:
                    return Registry.LocalMachine;
                default:
                    return RegistryKey.OpenBaseKey(hive, RegistryView.Default);
            }
        }

        /// <summary>
        /// Opens the subkey name of parent (writable when asked); when writable and absent it is
        /// created. On success "\name" is appended to generatedKeyPath. Returns null when the
        /// key cannot be had (absent and not writable, no rights, null parent).
        /// </summary>
        public static RegistryKey RetrieveCreateRegisterKey(RegistryKey parent, string name, bool writable, ref string generatedKeyPath)
        {
            if (parent == null || String.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            RegistryKey key = null;
            try
            {
                key = parent.OpenSubKey(name, writable);
                if (key == null && writable)
                {
                    key = parent.CreateSubKey(name);
                }
            }
            catch
            {
                key = null;
            }
            if (key != null)
            {
                generatedKeyPath = (generatedKeyPath ?? "") + @"\" + name;
            }
            return key;
        }

        /// <summary>
        /// The value as a string; null when the key or the value is missing.
        /// </summary>
        public static string RetrieveRegisterValue(RegistryKey key, string valueName)
        {
            if (key == null)
            {
                return null;
            }
            try
            {
                object value = key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets a string value (a null value is written as ""). The key must be open for
        /// writing.
        /// </summary>
        public static void CreateUpdateValueKey(RegistryKey key, string name, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            key.SetValue(name, value ?? "", RegistryValueKind.String);
        }

        /// <summary>
        /// Opens Software\Ixvira\SmartRevit\Apps\&lt;revitVersion&gt;\&lt;appGuid&gt;; null when
        /// absent or not openable. Does not create.
        /// </summary>
        public static RegistryKey GetAppRegistryKey(RegistryHive hive, string revitVersion, string appGuid, bool writable)
        {
            if (String.IsNullOrWhiteSpace(revitVersion) || String.IsNullOrWhiteSpace(appGuid))
            {
                return null;
            }
            try
            {
                return GetBaseRegisterKey(hive).OpenSubKey(RegistyConstants.PathToKeys + @"\" + revitVersion + @"\" + appGuid, writable);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens Software\Ixvira\SmartRevit\Apps\&lt;revitVersion&gt;; null when absent. Only an
        /// exception sets errorMessage (to its message); callers treat a non-empty errorMessage
        /// as an error.
        /// </summary>
        public static RegistryKey GetAppsRegistryKey(RegistryHive hive, string revitVersion, bool writable, ref string errorMessage)
        {
            try
            {
                string path = RegistyConstants.PathToKeys;
                if (!String.IsNullOrWhiteSpace(revitVersion))
                {
                    path += @"\" + revitVersion;
                }
                return GetBaseRegisterKey(hive).OpenSubKey(path, writable);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return null;
            }
        }
    }
}

namespace Ac.Dock.AppRemover.Controllers
{
    /// <summary>
    /// Removes what an install left behind: registry keys and older version folders.
    /// </summary>
    public class UninstallAppController
    {
        public UninstallAppController()
        {
        }

        /// <summary>
        /// Under HKLM when allUsers, else HKCU: opens the key keyPath (its parts joined with
        /// "\") and deletes each subkey tree named in keysToDelete (absent ones are skipped).
        /// With deleteEmptyParentKeys, the keys of keyPath left with no subkeys and no values
        /// are then removed from the bottom up. A key path that is absent counts as done
        /// (Success); an empty keyPath gives Failed (nothing is deleted at the hive's root).
        /// </summary>
        public InstallResult DeleteRegistryInformation(bool deleteEmptyParentKeys, bool allUsers, List<string> keysToDelete, List<string> keyPath)
        {
            if (keyPath == null || keyPath.Count == 0)
            {
                // Never work directly under the hive's root.
                return InstallResult.Failed;
            }
            try
            {
                RegistryKey baseKey = allUsers ? Registry.LocalMachine : Registry.CurrentUser;

                using (RegistryKey key = baseKey.OpenSubKey(String.Join(@"\", keyPath), true))
                {
                    if (key == null)
                    {
                        return InstallResult.Success;
                    }
                    if (keysToDelete != null)
                    {
                        foreach (string name in keysToDelete)
                        {
                            if (!String.IsNullOrWhiteSpace(name))
                            {
                                key.DeleteSubKeyTree(name, false);
                            }
                        }
                    }
                }

                if (deleteEmptyParentKeys)
                {
                    for (int i = keyPath.Count - 1; i >= 0; i--)
                    {
                        bool deleted;
                        if (i == 0)
                        {
                            deleted = DeleteIfEmpty(baseKey, keyPath[0]);
                        }
                        else
                        {
                            using (RegistryKey parent = baseKey.OpenSubKey(String.Join(@"\", keyPath.GetRange(0, i)), true))
                            {
                                deleted = parent != null && DeleteIfEmpty(parent, keyPath[i]);
                            }
                        }
                        if (!deleted)
                        {
                            break;
                        }
                    }
                }
                return InstallResult.Success;
            }
            catch
            {
                return InstallResult.Failed;
            }
        }

        private static bool DeleteIfEmpty(RegistryKey parent, string name)
        {
            using (RegistryKey child = parent.OpenSubKey(name))
            {
                if (child == null || child.SubKeyCount > 0 || child.ValueCount > 0)
                {
                    return false;
                }
            }
            parent.DeleteSubKey(name, false);
            return true;
        }

        /// <summary>
        /// In &lt;rootFolder&gt;\&lt;toolsFolder&gt;\&lt;revitVersion&gt;\&lt;appName&gt; and
        /// &lt;rootFolder&gt;\&lt;alternativeToolsFolder&gt;\&lt;revitVersion&gt;\&lt;appName&gt;,
        /// deletes every subfolder whose name is a version lower than appVersion (missing parts
        /// count as 0, so "2.1" equals "2.1.0"). Nothing happens when appVersion is not a
        /// version. A folder that cannot be deleted is skipped.
        /// </summary>
        public static void GetOlderVersionFoldersAndRemove(string rootFolder, string toolsFolder, string revitVersion, string appName, string appVersion, string alternativeToolsFolder)
        {
            Version current;
            if (String.IsNullOrWhiteSpace(rootFolder) || String.IsNullOrWhiteSpace(appName)
                || !Version.TryParse((appVersion ?? "").Trim(), out current))
            {
                return;
            }
            current = Normalize(current);

            foreach (string tools in new[] { toolsFolder, alternativeToolsFolder })
            {
                try
                {
                    if (String.IsNullOrWhiteSpace(tools))
                    {
                        continue;
                    }
                    string appFolder = Path.Combine(Path.Combine(Path.Combine(rootFolder, tools), revitVersion ?? ""), appName);
                    if (!Directory.Exists(appFolder))
                    {
                        continue;
                    }
                    foreach (string folder in Directory.GetDirectories(appFolder))
                    {
                        try
                        {
                            Version folderVersion;
                            if (Version.TryParse(Path.GetFileName(folder), out folderVersion) && Normalize(folderVersion) < current)
                            {
                                Directory.Delete(folder, true);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private static Version Normalize(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
