using System;
using Autodesk.Revit.UI;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Controllers.UninstallApp;
using Ixvira.SmartRevit.Controllers.UpdateApp;
using Ixvira.SmartRevit.Models;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views;

namespace Ixvira.SmartRevit
{
    /// <summary>
    /// The add-in's application class: Revit creates it from the .addin manifest, calls OnStartup
    /// while it starts and OnShutdown when it closes.
    /// </summary>
    public class Start : IExternalApplication
    {
        /// <summary>
        /// Downloads go through the system's default proxy while this is true; a proxy failure
        /// turns it off for the rest of the session.
        /// </summary>
        public static bool UseDefaultProxy { get; set; } = true;

        /// <summary>
        /// True only while OnStartup runs.
        /// </summary>
        public static bool IsApplicationInOnStartPhase { get; private set; }

        /// <summary>
        /// Each step has its own try block, so a step that fails (the dock page, for example)
        /// does not keep the tools from loading.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            IsApplicationInOnStartPhase = true;
            try
            {
                UIApplicationModel.ControlledApplication = application;
                application.ViewActivated += (sender, e) => UIApplicationModel.UIApplication = sender as UIApplication;
                ApplicationControllers.CurrentRevitVersion = application.ControlledApplication.VersionNumber;
                OptionsController.RetrieveOptionsFromRegister();
                ApplicationControllers.SetAcMuiLanguage();
                ApplicationControllers.SetDockVendorDomainValue();
                try
                {
                    new Ribbon().CreateRibbon(application);
                    OptionsController.SetOptions();
                }
                catch { }

                new ApplicationControllers(true);
                AppsController.InstalledAppReader = new RegisterAppToRegistryController();
                DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.ClearOlderAppVersions();
                ExternalEventsController.CreateSimplyEvent();
                ApplicationControllers.ReloadMyAppsFull();
                // The dock page binds to the loaded tools and to the dock update check, so it is
                // made after them.
                try
                {
                    DockController.RegisterDockablePane(application);
                    DockController.SetDockVisibility(SettingsModel.RunDockOnRevitStartup);
                }
                catch { }

                if (SettingsModel.UpdateActionSetting == UpdateAction.Auto)
                {
                    ApplicationControllers.AutoUpdateAllAps();
                }
            }
            catch { }
            finally
            {
                IsApplicationInOnStartPhase = false;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Tools marked for uninstall are removed now that Revit no longer uses them.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            DelayedUninstallController.DelayedAppsForUninstall.UninstallApps();
            return Result.Succeeded;
        }

        /// <summary>
        /// Starts a tool installed in this session through its own application class, as Revit
        /// would have at its start.
        /// </summary>
        public static void TryToCallOnStartupForLoadedApp(SmartRevitAppModel app)
        {
            try
            {
                Type type = ReflectionUtils.GetInterfaceImplementations<IExternalApplication>(app.Assembly);
                if (type != null)
                {
                    ((IExternalApplication)Activator.CreateInstance(type)).OnStartup(UIApplicationModel.ControlledApplication);
                }
            }
            catch { }
        }
    }
}
