/*
 * Tests two checks the dock makes: the news badge count and the offer of a newer dock build. The
 * news test writes an RSS feed to a local file and points the user config at it through a file
 * URI. It then moves the last-read date to decide which items count as new, and in finally writes
 * the config back with the default feed value. The dock tests pass catalogues and Dock objects to
 * UpdateCheckController to see which versions count as updates. They also check that a failed
 * installer download shows a message box and calls neither completion callback.
 */
using System;
using System.IO;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Models.AppStore;
using Ixvira.SmartRevit.Utils;
using Xunit;

namespace Ixvira.SmartRevit.Tests
{
    public class NewsAndDockUpdateTests
    {
        [Fact]
        public void TheNewsBadgeCountsItemsNewerThanTheLastReadDate()
        {
            Session.EnsureStarted();
            string feed = Path.Combine(Session.Root, "news.xml");
            // Items are dated three days and one hour back in RFC 1123 form (format "R"), so a
            // last-read date of one day ago falls between them.
            File.WriteAllText(feed, "<rss version=\"2.0\"><channel><title>News</title>" +
                "<item><title>Old</title><pubDate>" + DateTime.UtcNow.AddDays(-3).ToString("R") + "</pubDate></item>" +
                "<item><title>New</title><pubDate>" + DateTime.UtcNow.AddHours(-1).ToString("R") + "</pubDate></item></channel></rss>");
            Session.WriteUserConfig(new Uri(feed).AbsoluteUri);
            try
            {
                // With the date one day back, only the item from an hour ago is newer, giving 1;
                // moving the date to now below gives 0.
                OptionsController.SetLattestNewsDate(DateTime.Now.AddDays(-1));
                ApplicationControllers.News.CalculateNewItems();
                Assert.Equal(1, ApplicationControllers.News.NotifyNewsCount);

                OptionsController.SetLattestNewsDate(DateTime.Now);
                ApplicationControllers.News.CalculateNewItems();
                Assert.Equal(0, ApplicationControllers.News.NotifyNewsCount);
            }
            finally
            {
                Session.WriteUserConfig();
            }
        }

        [Fact]
        public void OnlyANewerDockBuildForThisRevitVersionIsAnUpdate()
        {
            Session.EnsureStarted();
            // Two builds for this Revit version and a higher-numbered one for another version,
            // which must be ignored.
            Session.WriteCatalogue(new AppDescription[0], new[]
            {
                new Dock { RevitVersion = Session.RevitVersion, Version = "9.0.0" },
                new Dock { RevitVersion = Session.RevitVersion, Version = "1.5.0" },
                new Dock { RevitVersion = "2016", Version = "12.0.0" }
            });
            ApplicationControllers.ReloadMyAppsFull();

            Dock latest = ApplicationControllers.MyApps.GetLattestDockFromShop();

            // 9.0.0 wins over 1.5.0 for this version, while 12.0.0 is skipped because its Revit
            // version is 2016.
            Assert.Equal("9.0.0", latest.Version);
            Assert.True(new UpdateCheckController(latest).IsDockUpdateAvailable);
            // A build equal to the running assembly's version, or an older one, is not an update.
            Assert.False(new UpdateCheckController(new Dock { Version = AssemblyAttributeUtils.AssemblyVersion }).IsDockUpdateAvailable);
            Assert.False(new UpdateCheckController(new Dock { Version = "0.9" }).IsDockUpdateAvailable);
        }

        [Fact]
        public void AFailedDockDownloadIsReportedAndNotInstalled()
        {
            Session.EnsureStarted();
            // Counts the dialogs before the call, so the wait below reacts only to a message box
            // shown by this download.
            int dialogs = Session.Dialogs.Count;
            bool downloaded = false;
            // The installer URL points at a file that does not exist, so the download must fail.
            var checker = new UpdateCheckController(new Dock { Version = "9.0.0", InstallerUrl = new Uri(Path.Combine(Session.Root, "missing", "dock.msi")).AbsoluteUri });

            // Both the completion callback and the exit-code callback set the flag, so it stays
            // false only if neither runs.
            checker.DownloadAndInstallDockUpdate(progress => { }, () => downloaded = true, exitCode => downloaded = true);

            Session.WaitFor(() => Session.Dialogs.Count > dialogs);
            Assert.False(downloaded);
        }
    }
}
