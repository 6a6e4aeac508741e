/*
 * A shared fixture for every test class. It starts the add-in once per process, builds tool
 * packages and store catalogues on disk, and offers helpers for registry paths and polling. Tests
 * call EnsureStarted first. It writes the user config and an empty catalogue, installs one tool
 * directly through MsiAppInstaller, runs the add-in's startup against a UIControlledApplication
 * and records which tools were loaded. Packages are ZIP archives named .msi under a temporary
 * root, and store entries point at them through file URIs. Parallel execution is turned off for
 * the assembly because all tests share this static state, the registry and the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Ac.AppApi.Models.Menu;
using Ac.Dock.Api.Model.Apps;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Models.AppStore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvira.SmartRevit.Tests
{
    /// <summary>
    /// One Revit session for the whole run, as the add-in may start only once per process, and the
    /// test data it works on: a store catalogue in a folder (file://) and tool packages (ZIP files
    /// holding the sample tool's assembly, its .dtx description and its .addin manifest).
    /// </summary>
    internal static class Session
    {
        internal const string RevitVersion = "2015";
        /// <summary>
        /// Root for all generated files under the user's temp folder; packages and staging folders
        /// get GUID-named subfolders so repeated calls do not collide.
        /// </summary>
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "SmartRevitTests");
        internal static readonly string CataloguePath = Path.Combine(Root, "catalogue.xml");
        internal static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Where installed tools are expected, one folder per tool name, under roaming AppData for
        /// this Revit version.
        /// </summary>
        internal static readonly string ToolsFolder = Path.Combine(AppData, "TOOLS 4 BIM", RevitVersion);
        /// <summary>
        /// GUID of the tool installed before startup, created once per process with the static
        /// field.
        /// </summary>
        internal static readonly string PreinstalledGuid = NewGuid();
        /// <summary>
        /// Titles of message boxes closed by the background closer, added under a lock on the list
        /// itself.
        /// </summary>
        internal static readonly List<string> Dialogs = new List<string>();
        internal static UIControlledApplication Application;
        /// <summary>
        /// GUIDs of the tools the add-in had loaded right after OnStartup, kept for the startup
        /// test.
        /// </summary>
        internal static List<string> LoadedAtStartup;
        private static readonly object startLock = new object();

        /// <summary>
        /// Installs one tool, as the store did in an earlier session, then starts the add-in.
        /// </summary>
        internal static void EnsureStarted()
        {
            // The lock and the null check make startup run once even if callers race; every later
            // call returns at once.
            lock (startLock)
            {
                if (Application != null)
                {
                    return;
                }
                // The closer starts first, so a message box shown during the install or startup
                // cannot block the run.
                CloseMessageBoxes();
                WriteUserConfig();
                WriteCatalogue();
                // Installed through the installer without the store, so startup finds a tool that
                // is already registered.
                AppDescription preinstalled = StoreEntry("Preinstalled Tool", PreinstalledGuid, "1.0.0");
                new MsiAppInstaller(new Uri(preinstalled.InstallerUrl).LocalPath).InstallApp(preinstalled, new ReadAppFromDtxController(), new RegisterAppToRegistryController());

                Application = new UIControlledApplication(RevitVersion);
                new Start().OnStartup(Application);
                LoadedAtStartup = InstalledAppsModel.LoadedApps.Select(x => x.AppGUID).ToList();
            }
        }

        internal static string NewGuid()
        {
            // Uppercase hyphenated form, used both as the tool GUID in packages and as the last
            // segment of its registry key.
            return Guid.NewGuid().ToString().ToUpper();
        }

        /// <summary>
        /// The user's config points the store at this run's catalogue.
        /// </summary>
        internal static void WriteUserConfig(string rssFeed = "-1")
        {
            // Config lives under AppData per Revit version; the store URL always points at this
            // run's catalogue, whatever feed is passed.
            string folder = Path.Combine(AppData, "Ixvira", "SmartRevit", RevitVersion);
            Directory.CreateDirectory(folder);
            // The feed defaults to "-1", which EnsureStarted and the news test's cleanup write
            // back.
            File.WriteAllText(Path.Combine(folder, "UserConfig.xml"),
                "<UserConfig><AppStoreUrl>" + new Uri(CataloguePath).AbsoluteUri + "</AppStoreUrl><RssNewsFeed>" + rssFeed + "</RssNewsFeed></UserConfig>");
        }

        internal static void WriteCatalogue(params AppDescription[] apps)
        {
            // Forwards with no dock builds, so the catalogue lists tools only.
            WriteCatalogue(apps, new Dock[0]);
        }

        internal static void WriteCatalogue(AppDescription[] apps, Dock[] docks)
        {
            Directory.CreateDirectory(Root);
            // The whole file is rewritten on each call, so earlier entries are gone unless they
            // are passed again.
            var catalogue = new AppStoreSource();
            catalogue.Apps.Apps.AddRange(apps);
            catalogue.Docks.AddRange(docks);
            using (var stream = File.Create(CataloguePath))
            {
                new XmlSerializer(typeof(AppStoreSource)).Serialize(stream, catalogue);
            }
        }

        /// <summary>
        /// A free tool on offer in the store, with its package.
        /// </summary>
        internal static AppDescription StoreEntry(string name, string guid, string version, string assembly = @".\SampleTool.dll")
        {
            return new AppDescription
            {
                AppGUID = guid,
                AppName = name,
                Version = version,
                AppCommerceType = AppCommercialType.Free,
                InstallerUrl = new Uri(MakePackage(name, guid, version, assembly)).AbsoluteUri
            };
        }

        /// <summary>
        /// A store entry whose package is missing, so its download fails.
        /// </summary>
        internal static AppDescription UndownloadableEntry(string name, string guid, string version)
        {
            AppDescription app = StoreEntry(name, guid, version);
            // Points at a GUID-named file in a folder this fixture never creates, so fetching it
            // fails.
            app.InstallerUrl = new Uri(Path.Combine(Root, "missing", guid + ".msi")).AbsoluteUri;
            return app;
        }

        /// <summary>
        /// The manifest names the assembly as given, by default ".\SampleTool.dll".
        /// </summary>
        internal static string MakePackage(string name, string guid, string version, string assembly = @".\SampleTool.dll")
        {
            // Staging folder unique to this call; its contents become the package.
            string folder = Path.Combine(Root, "build", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string bin = Path.GetDirectoryName(typeof(Session).Assembly.Location);
            // The sample assembly is taken from the test output folder.
            File.Copy(Path.Combine(bin, "SampleTool.dll"), Path.Combine(folder, "SampleTool.dll"));
            // The manifest's Assembly element gets the given value unchanged, so callers can pass
            // the name with or without ".\".
            File.WriteAllText(Path.Combine(folder, "SampleTool.addin"),
                "<RevitAddIns><AddIn Type=\"Application\"><Name>" + name + "</Name><Assembly>" + assembly + "</Assembly>" +
                "<FullClassName>SampleTool.SampleToolbar</FullClassName></AddIn></RevitAddIns>");
            var menu = new DocableMenu();
            menu.MenuGroups.Add(new DocableMenuGroup { Definition = new MenuGroupDefinition { Text = "Sample" } });
            // The description repeats GUID, name and version and holds a menu with one group
            // titled Sample.
            var dtx = new AppDtx { AppGUID = guid, AppName = name, Version = version, AppCommerceType = AppCommercialType.Free, Menu = menu };
            using (var stream = File.Create(Path.Combine(folder, "SampleTool.dtx")))
            {
                new XmlSerializer(typeof(AppDtx)).Serialize(stream, dtx);
            }
            // Spaces become underscores: "Store Tool" at 1.0.0 gives Store_Tool-1.0.0.msi, though
            // the file is a ZIP archive.
            string package = Path.Combine(Root, "packages", Guid.NewGuid().ToString("N"), name.Replace(' ', '_') + "-" + version + ".msi");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            ZipFile.CreateFromDirectory(folder, package);
            return package;
        }

        internal static string ToolRegistryKey(string guid)
        {
            // For Revit 2015 and GUID G this gives Software\Ixvira\SmartRevit\Apps\2015\G, opened
            // by the tests under the current user.
            return @"Software\Ixvira\SmartRevit\Apps\" + RevitVersion + @"\" + guid;
        }

        internal static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            // Deadline in local time; the default 60 seconds allows about 300 checks at 200 ms
            // each.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                try
                {
                    if (condition())
                    {
                        return;
                    }
                }
                catch (InvalidOperationException) { }
                Thread.Sleep(200);
            }
            // One last check after the deadline: a false result fails with "timed out", and an
            // exception here is not swallowed.
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// Plays the user who reads a Windows Forms message box and closes it; the titles are kept.
        /// </summary>
        private static void CloseMessageBoxes()
        {
            var closer = new Thread(() =>
            {
                // Remembers the forms already handled, so each message box is added to Dialogs
                // once.
                var seen = new HashSet<System.Windows.Forms.Form>();
                while (true)
                {
                    Thread.Sleep(200);
                    try
                    {
                        // ToList copies the open forms, so closing one does not change the
                        // collection being enumerated.
                        foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                        {
                            // Message boxes are recognised by type name, and the handle must exist
                            // before BeginInvoke can post to the form.
                            if (form.GetType().FullName.Contains("MessageBox") && form.IsHandleCreated && seen.Add(form))
                            {
                                lock (Dialogs)
                                {
                                    Dialogs.Add(form.Text);
                                }
                                // BeginInvoke runs Close on the thread that owns the form, without
                                // blocking this loop.
                                form.BeginInvoke(new Action(form.Close));
                            }
                        }
                    }
                    catch { }
                }
            });
            // A background thread, so its endless loop does not keep the test process alive.
            closer.IsBackground = true;
            closer.Start();
        }
    }
}
