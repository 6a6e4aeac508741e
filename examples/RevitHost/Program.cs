// The Revit-host example: does Revit's part with the add-in, against the Revit stand-in in
// stubs/Revit, and prints what it sees. Usage: RevitHost.exe [revit version]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Ac.Dock.Api.Model.Apps;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit;
using Ixvira.SmartRevit.Models.MyApps;

namespace RevitHost
{
    /// <summary>
    /// Plays Revit's part for one run of the add-in: start, read back the ribbon, pane and tools,
    /// click every button, then shut down.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The add-in's dockable pane, as src/Models/ConstantsModel.cs gives it.
        /// </summary>
        private static readonly DockablePaneId AddInPaneId = new DockablePaneId(new Guid("3688F901-5DF7-4251-827B-47976FF5EF5A"));

        /// <summary>
        /// How long the host pumps Windows Forms events after a command, so a form it shows is
        /// drawn.
        /// </summary>
        private const int PumpMilliseconds = 1000;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment, and the commands run on this thread may
        /// show forms.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // More than one argument is a usage error with exit code 2. With none, the version is
            // ApplicationControllers.CurrentRevitVersion.
            if (args.Length > 1)
            {
                Console.Error.WriteLine("Usage: RevitHost.exe [revit version]");
                return 2;
            }
            string version = args.Length == 1 ? args[0] : ApplicationControllers.CurrentRevitVersion;

            Console.WriteLine("Revit " + version + " (stand-in) starts the add-in Ixvira.SmartRevit.Start");
            UIControlledApplication application = new UIControlledApplication(version);
            Start start = new Start();
            // A failing OnStartup is only reported, so whatever the add-in built before the
            // failure is still printed and run.
            try
            {
                Console.WriteLine("OnStartup: " + start.OnStartup(application));
            }
            catch (Exception e)
            {
                Report("OnStartup", e);
            }

            Console.WriteLine();
            // The returned buttons keep tab, panel and item order, and they are clicked in that
            // order.
            List<PushButton> buttons = PrintRibbon(application);
            Console.WriteLine();
            PrintDockablePane(application);
            Console.WriteLine();
            PrintTools();
            Console.WriteLine();

            if (buttons.Count == 0)
            {
                Console.WriteLine("No ribbon button to click, so no command runs.");
            }
            // RunCommand catches each failure, so one failing command does not stop the later
            // ones.
            foreach (PushButton button in buttons)
            {
                RunCommand(button);
            }

            Console.WriteLine();
            // The exit code stays 0 even when OnStartup or OnShutdown threw. Only the usage error
            // returns something else.
            try
            {
                Console.WriteLine("OnShutdown: " + start.OnShutdown(application));
            }
            catch (Exception e)
            {
                Report("OnShutdown", e);
            }
            return 0;
        }

        /// <summary>
        /// Prints every ribbon tab with the panels the add-in made on it and their buttons, and
        /// returns the push buttons.
        /// </summary>
        private static List<PushButton> PrintRibbon(UIControlledApplication application)
        {
            List<PushButton> buttons = new List<PushButton>();
            // The tabs come from the global ComponentManager ribbon, and each tab's panels are
            // then asked of the application by the tab's id.
            if (Autodesk.Windows.ComponentManager.Ribbon.Tabs.Count == 0)
            {
                Console.WriteLine("Ribbon: the add-in made no tab.");
                return buttons;
            }
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                Console.WriteLine("Ribbon tab \"" + tab.Id + "\"");
                List<Autodesk.Revit.UI.RibbonPanel> panels = application.GetRibbonPanels(tab.Id);
                if (panels.Count == 0)
                {
                    Console.WriteLine("  no panel");
                }
                foreach (Autodesk.Revit.UI.RibbonPanel panel in panels)
                {
                    Console.WriteLine("  panel \"" + panel.Name + "\"");
                    IList<Autodesk.Revit.UI.RibbonItem> items = panel.GetItems();
                    if (items.Count == 0)
                    {
                        // The add-in catches what failed, so only the empty panel shows here.
                        Console.WriteLine("    no buttons (their icons need WPF, which does not run here)");
                    }
                    foreach (Autodesk.Revit.UI.RibbonItem item in items)
                    {
                        // Items that are not push buttons are printed but left out of the returned
                        // list, so they are never clicked.
                        PushButton button = item as PushButton;
                        if (button == null)
                        {
                            Console.WriteLine("    item \"" + item.Name + "\" (not a push button)");
                            continue;
                        }
                        // Only the file name is printed. The full AssemblyName is kept for
                        // Assembly.LoadFrom in RunCommand.
                        Console.WriteLine("    button \"" + button.ItemText + "\" (" + button.Name + "): " + button.ClassName + " in " + Path.GetFileName(button.AssemblyName));
                        buttons.Add(button);
                    }
                }
            }
            return buttons;
        }

        private static void PrintDockablePane(UIControlledApplication application)
        {
            // Registration is checked first, so GetDockablePane is only called for a registered
            // id.
            if (!DockablePane.PaneIsRegistered(AddInPaneId))
            {
                Console.WriteLine("Dockable pane: none registered (the dock page is WPF, which does not run here)");
                return;
            }
            DockablePane pane = application.GetDockablePane(AddInPaneId);
            Console.WriteLine("Dockable pane \"" + pane.GetTitle() + "\", " + (pane.IsShown() ? "shown" : "hidden"));
        }

        private static void PrintTools()
        {
            MyAppsModel myApps = ApplicationControllers.MyApps;
            // A null model, a null list and an empty list all print "none".
            if (myApps == null || myApps.MyApps == null || myApps.MyApps.Count == 0)
            {
                Console.WriteLine("Tools loaded: none");
                return;
            }
            Console.WriteLine("Tools loaded:");
            foreach (AppDescription app in myApps.MyApps)
            {
                Console.WriteLine("  " + app.AppName + " " + app.Version + " (" + app.AppInstallStatus + ")");
            }
        }

        /// <summary>
        /// What Revit does when the button is clicked: creates the button's command class from its
        /// assembly and calls Execute. An exception is reported and the host goes on.
        /// </summary>
        private static void RunCommand(PushButton button)
        {
            Console.WriteLine("Click \"" + button.ItemText + "\": " + button.ClassName);
            try
            {
                // Passing true to GetType turns a missing class into an exception, which is
                // reported below, instead of a null type.
                Assembly assembly = Assembly.LoadFrom(button.AssemblyName);
                Type type = assembly.GetType(button.ClassName, true);
                IExternalCommand command = (IExternalCommand)Activator.CreateInstance(type);
                // The true argument lets Activator use a non-public constructor. A command's
                // constructor that throws surfaces wrapped in a TargetInvocationException, which
                // Report unwraps.
                ExternalCommandData commandData = (ExternalCommandData)Activator.CreateInstance(typeof(ExternalCommandData), true);
                commandData.Application = new UIApplication();
                // The command may set message through ref. It is printed only when non-empty.
                string message = string.Empty;
                Result result = command.Execute(commandData, ref message, new ElementSet());
                Console.WriteLine("  result: " + result + (string.IsNullOrEmpty(message) ? string.Empty : " (" + message + ")"));
            }
            catch (Exception e)
            {
                Report("the command", e);
            }
            // This also runs after a command threw, so forms it showed before failing are still
            // closed.
            PumpAndCloseForms();
        }

        /// <summary>
        /// Lets a form the command showed be drawn, then closes every open form so the host ends.
        /// </summary>
        private static void PumpAndCloseForms()
        {
            Stopwatch watch = Stopwatch.StartNew();
            // At 20 ms per sleep, the 1000 ms loop calls DoEvents about 50 times.
            while (watch.ElapsedMilliseconds < PumpMilliseconds)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            // OpenForms is copied first because closing a form removes it from that collection,
            // which would change it during the enumeration.
            List<System.Windows.Forms.Form> forms = new List<System.Windows.Forms.Form>();
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
            {
                forms.Add(form);
            }
            foreach (System.Windows.Forms.Form form in forms)
            {
                Console.WriteLine("  form \"" + form.Text + "\" was shown; closing it");
                form.Close();
            }
            // One more DoEvents lets the closed forms handle their close messages.
            System.Windows.Forms.Application.DoEvents();
        }

        private static void Report(string what, Exception e)
        {
            Console.WriteLine("  " + what + " threw " + e.GetType().FullName + ": " + e.Message);
            // Each nested inner exception is printed on its own line, down to the innermost one.
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                Console.WriteLine("    inner " + inner.GetType().FullName + ": " + inner.Message);
            }
        }
    }
}
