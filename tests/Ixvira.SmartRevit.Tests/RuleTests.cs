/*
 * Tests rules kept below the store screens. Tool names must not lead outside the tools folder,
 * folder permissions are probed by writing, and the XML helpers return null for bad or missing
 * files. The My Tools list merges installed tools into catalogue entries, and tool registry
 * entries are filtered when they are read. Tests build packages and registry keys through Session,
 * and those that plant registry keys remove them again, since the registry and the session's lists
 * are shared by every test in the run.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Ixvira.SmartRevit.Utils;
using Microsoft.Win32;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class RuleTests
    {
        [Fact]
        public void AToolNameThatLeavesTheToolsFolderIsRefused()
        {
            Session.EnsureStarted();
            AppDescription app = Session.StoreEntry("Escaping Tool", Session.NewGuid(), "1.0.0");
            // ToolsFolder lies two levels below AppData, so this name used as a path would resolve
            // to AppData\Escaped, the folder checked below.
            app.AppName = "../../Escaped";

            // Whether the installer throws is not asserted: Record.Exception only keeps an
            // exception from failing the test, and the outcome is judged on disk and in the
            // registry.
            Record.Exception(() => new MsiAppInstaller(new Uri(app.InstallerUrl).LocalPath).InstallApp(app, new ReadAppFromDtxController(), new RegisterAppToRegistryController()));

            Assert.False(Directory.Exists(Path.Combine(Session.AppData, "Escaped")));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Session.ToolRegistryKey(app.AppGUID)));
        }

        [Fact]
        public void PermissionsAreCheckedByWritingIntoTheFolder()
        {
            // A new folder named by an N-format GUID, so it does not exist yet.
            string folder = Path.Combine(Session.Root, "permissions", Guid.NewGuid().ToString("N"));
            string message = "";

            // With the last argument false the check fails and the message names the folder; with
            // true it succeeds.
            Assert.False(PermissionsChecker.CheckPermissionsInFolder(folder, ref message, false));
            Assert.Contains(folder, message);
            Assert.True(PermissionsChecker.CheckPermissionsInFolder(folder, ref message, true));
            // The check writes into the folder, so this asserts that no written file is left
            // behind.
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void XmlFilesRoundTripAndUnreadableOnesGiveNothing()
        {
            string folder = Path.Combine(Session.Root, "xml");
            Directory.CreateDirectory(folder);
            // Used here only as a serialisable object holding a list of strings.
            var marks = new DelayedUninstallController();
            marks.AppsToUninstall.Add("A");

            XmlSerializerUtils.SerializeXml(marks, Path.Combine(folder, "<marks>.xml"));

            var read = (DelayedUninstallController)XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), Path.Combine(folder, "marks.xml"));
            Assert.Equal(new[] { "A" }, read.AppsToUninstall);
            // The unclosed elements make the XML invalid; reading it, and reading a file that does
            // not exist, both give null.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<DelayedUninstallController><AppsToUninstall>");
            Assert.Null(XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), Path.Combine(folder, "broken.xml")));
            Assert.Null(XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), Path.Combine(folder, "missing.xml")));
        }

        [Fact]
        public void MyToolsMergesInstalledToolsWithTheStoreEntries()
        {
            Session.EnsureStarted();
            // A catalogue entry for the tool installed at session start, carrying an icon URL so
            // the merge of store fields can be checked.
            AppDescription installedInStore = Session.StoreEntry("Preinstalled Tool", Session.PreinstalledGuid, "1.0.0");
            installedInStore.IconUrl = "file:///icon.png";
            AppDescription storeOnly = Session.StoreEntry("Store Only Tool", Session.NewGuid(), "1.0.0");
            Session.WriteCatalogue(installedInStore, storeOnly);

            ApplicationControllers.ReloadMyAppsFull();

            var myApps = ApplicationControllers.MyApps.MyApps.ToList();
            // The installed tool and its store entry appear as one item, not two.
            Assert.Single(myApps, x => x.AppGUID == Session.PreinstalledGuid);
            AppDescription installed = ApplicationControllers.MyApps.FindApp(Session.PreinstalledGuid);
            Assert.Equal(AppStoreStatus.Installed, installed.AppInstallStatus);
            // The icon URL exists only on the store entry, so the merged item has taken store data
            // onto the installed tool.
            Assert.Equal("file:///icon.png", installed.IconUrl);
            Assert.Equal(AppStoreStatus.NotInstalled, ApplicationControllers.MyApps.FindApp(storeOnly.AppGUID).AppInstallStatus);
        }

        [Fact]
        public void BrokenRegistryEntriesAreSkippedAndOddValuesKeepTheirDefaults()
        {
            Session.EnsureStarted();
            string missingFiles = Session.NewGuid();
            string noDescription = Session.NewGuid();
            string oddGroup = Session.NewGuid();
            // Tool files extracted outside the tools folder, later registered with a group name
            // that does not exist.
            string toolFolder = Path.Combine(Session.Root, "odd group", oddGroup);
            ZipFile.ExtractToDirectory(Session.MakePackage("Odd Group Tool", oddGroup, "1.0.0"), toolFolder);
            // One key points at a folder that does not exist and one at the test output folder,
            // which holds SampleTool.dll; both must be skipped.
            WriteToolKey(missingFiles, Path.Combine(Session.Root, "gone"), "SampleTool.dll", "General");
            WriteToolKey(noDescription, Path.GetDirectoryName(typeof(RuleTests).Assembly.Location), "SampleTool.dll", "General");
            WriteToolKey(oddGroup, toolFolder, "SampleTool.dll", "No such group");
            try
            {
                var installed = new RegisterAppToRegistryController().GetInstalledApps();

                Assert.DoesNotContain(installed, x => x.AppGUID == missingFiles || x.AppGUID == noDescription);
                // The unknown group name falls back to ToolGroup.General, and the tool is still
                // listed.
                Assert.Equal(ToolGroup.General, installed.Single(x => x.AppGUID == oddGroup).ToolGroup);
            }
            finally
            {
                foreach (string guid in new[] { missingFiles, noDescription, oddGroup })
                {
                    Registry.CurrentUser.DeleteSubKeyTree(Session.ToolRegistryKey(guid));
                }
            }
        }

        /// <summary>
        /// Writes only the three values the reader is tested on: tool folder, assembly file name
        /// and tool group.
        /// </summary>
        private static void WriteToolKey(string guid, string folder, string assembly, string toolGroup)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(Session.ToolRegistryKey(guid));
            key.SetValue("AppConfiguration", folder);
            key.SetValue("AssemblyName", assembly);
            key.SetValue("ToolGroup", toolGroup);
        }
    }
}
