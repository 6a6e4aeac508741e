/*
 * Shows, hides and creates a Revit ribbon panel for one app, and exposes a shared command that
 * toggles it. The RelayCommand passes an app model to Create(object). That method may first ask a
 * free tool's user for client details. CreateOrHide then switches between HideToolbar and
 * CreateToolbar on the app's own manager. Both of those queue their ribbon work on
 * CommandQueueController, set the app's IsCreateRevitToolbar flag and record the created state in
 * the registry. The panel and tab names stored after the first build are what every later lookup
 * uses to find the ribbon items again.
 */
using Ac.AppApi.Models.RevitRibon;
using Ac.Dock.Api.Model.Apps;
using Autodesk.Windows;
using Ixvira.SmartRevit.Controllers;
using Ixvira.SmartRevit.Utils;
using Ixvira.SmartRevit.Views.WPF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixvira.SmartRevit.Models.Revit
{
    public class AppRevitToolbarManager
    {
        /// <summary>
        /// Stays empty until SetCreatedToolbarInfo runs after the first successful build, so every
        /// Find before that searches with empty names.
        /// </summary>
        private string createdPanelName = "";

        private string createdTabName = "";

        /// <summary>
        /// Static, so one command object is shared by every manager; it is built lazily the first
        /// time the property is read.
        /// </summary>
        static ICommand _createRevitToolbar;

        /// <summary>
        /// Null when neither discovery route in GetRevitToolbarCreatorFromAssembly succeeds. In
        /// that case CreateToolbar and HideToolbar both return false without touching the ribbon.
        /// </summary>
        IRevitToolbar revitToolBarCreator;

        #region prop

        public AppRevitToolbarManager()
        { }

        public AppRevitToolbarManager(Assembly appAssembly)
        {
            // The object that builds the ribbon is chosen once, at construction, and is reused for
            // every later create and hide.
            RevitToolBarCreator = GetRevitToolbarCreatorFromAssembly(appAssembly);
        }

        public string CreatedPanelName
        {
            get { return createdPanelName; }
            set { createdPanelName = value; }
        }

        public string CreatedTabName
        {
            get { return createdTabName; }
            set { createdTabName = value; }
        }
        #endregion

        /// <summary>
        /// Create toolbar of the ribon command command
        /// </summary>
        public static ICommand CreateRevitToolbar
        {
            get
            {
                if (_createRevitToolbar == null)
                {
                    // The parameter arrives typed as object, so this binds to Create(object), the
                    // overload that checks the type and the free-tool case.
                    _createRevitToolbar = new RelayCommand(param => Create(param));
                }
                return _createRevitToolbar;
            }
            set
            {
                _createRevitToolbar = value;
            }
        }
        public IRevitToolbar RevitToolBarCreator
        {
            get
            {
                return revitToolBarCreator;
            }

            set
            {
                revitToolBarCreator = value;
            }
        }
        /// <summary>
        /// Prefers a type in the assembly that implements IRevitToolbar, created through its
        /// parameterless constructor. Any failure there is swallowed so the fallback still runs.
        /// The fallback looks for a CreateMenu type with a Create method and is kept only if
        /// IsValid finds that method; otherwise null is returned.
        /// </summary>
        private static IRevitToolbar GetRevitToolbarCreatorFromAssembly(Assembly appAssembly)
        {
            IRevitToolbar revitToolBarCreator = null;
            try
            {
                Type t = ReflectionUtils.GetInterfaceImplementations<IRevitToolbar>(appAssembly);
                if (t != null)
                {
                    revitToolBarCreator = (IRevitToolbar)Activator.CreateInstance(t);
                }
            }
            catch
            {
            }
            if (revitToolBarCreator == null)
            {
                RevitToolbarCreatorFromReflection c = new RevitToolbarCreatorFromReflection(appAssembly);
                if (c.IsValid())
                {
                    revitToolBarCreator = c;
                }
            }
            return revitToolBarCreator;
        }
        #region createCommand
        /// <summary>
        /// Ignores anything that is not a SmartRevitAppModel. A free tool whose client info has
        /// errors goes through the prompt first. That task is not awaited, so this returns before
        /// the user answers, and the toolbar changes only if they confirm.
        /// </summary>
        public static void Create(object param)
        {
            try
            {
                if (param is SmartRevitAppModel)
                {
                    SmartRevitAppModel app = param as SmartRevitAppModel;
                    if (app.AppCommerceType == AppCommercialType.FreeTool && ClientInfoSingleton.HasErrors())
                    {

                        CreateForFreeToolWithInfoFill(app);
                    }
                    else
                    {
                        CreateOrHide(app);
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Builds or hides the toolbar only when the client info dialog reports OK; a cancelled
        /// dialog leaves the ribbon as it was.
        /// </summary>
        public static async Task CreateForFreeToolWithInfoFill(SmartRevitAppModel app)
        {
            try
            {
                if (app != null)
                {
                    bool isOK = await ModalContentMessageBoxUtils.ShowFreeToolClientInfo();
                    if (isOK)
                    {
                        CreateOrHide(app);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Toggles the toolbar: a visible panel is hidden, and otherwise the panel is created. The
        /// call to Create(app) binds to the SmartRevitAppModel overload, not the object one,
        /// because the argument's static type is the model.
        /// </summary>
        public static void CreateOrHide(SmartRevitAppModel app)
        {
            try
            {
                if (app != null && app.ToolbarManager != null)
                {
                    if (app.ToolbarManager.IsRibonVisible())
                    {
                        app.ToolbarManager.HideToolbar(app);
                    }
                    else
                    {
                        AppRevitToolbarManager.Create(app);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Builds only when the panel is not already visible, but registers the help URL in either
        /// case. Exceptions from CreateToolbar are swallowed so that the help URL is still set.
        /// </summary>
        internal static void Create(SmartRevitAppModel app)
        {
            if (app != null && app.ToolbarManager != null)
            {
                if (!app.ToolbarManager.IsRibonVisible())
                {
                    try
                    {
                        app.ToolbarManager.CreateToolbar(app);
                    }
                    catch { }
                }
                OverrideHelpUrl(app);
            }
        }

        /// <summary>
        /// Publishes the help URL in the AppDomain under a key made of the app GUID followed by
        /// HelpUrl. For example, GUID abc gives the key abcHelpUrl, which any code in the same
        /// domain can read with GetData.
        /// </summary>
        internal static void OverrideHelpUrl(SmartRevitAppModel app)
        {
            try
            {
                AppDomain.CurrentDomain.SetData(app.AppGUID + "HelpUrl", app.HelpUrl);
            }
            catch { }
        }

        #endregion
        #region HideToolbar

        /// <summary>
        /// Reports the panel's own IsVisible only when both the tab and the panel are found. A
        /// missing tab or panel, or any exception, counts as not visible, which sends CreateOrHide
        /// down the create branch.
        /// </summary>
        private bool IsRibonVisible()
        {
            bool res = false;
            try
            {
                RibbonTab rt;
                RibbonPanel rp;
                RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                if (rt != null && rp != null)
                {
                    res = rp.IsVisible;
                }
            }
            catch { }
            return res;
        }
        /// <summary>
        /// Hides the panel at once, and the tab as well when none of its panels is left visible.
        /// For example, a tab with panel A visible and panel B just hidden stays shown. The
        /// creator's own HideToolbar and the flag and registry update run later from the queue, so
        /// a true result means the work was queued, not that it has finished.
        /// </summary>
        internal bool HideToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (revitToolBarCreator != null)
                {
                    RibbonTab rt;
                    RibbonPanel rp;
                    RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                    if (rt != null && rp != null)
                    {
                        rp.IsVisible = false;

                        if (rt.Panels.Count(x => x.IsVisible) == 0)
                        {
                            rt.IsVisible = false;
                        }
                    }
                    Action a = () =>
                    {
                        revitToolBarCreator.HideToolbar(UIApplicationModel.ControlledApplication);
                        if (app != null)
                        {
                            app.IsCreateRevitToolbar = false;
                            RegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    };
                    CommandQueueController.EnqueueTask(a);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Queues Create(app), which queues the CreateToolbar work in turn, so the build is
        /// enqueued from inside an already queued task.
        /// </summary>
        public void SetFloating(SmartRevitAppModel app)
        {
            try
            {
                Action a = () =>
                {

                    Create(app);
                    RibbonTab rt;
                    RibbonPanel rp;
                    RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                };
                CommandQueueController.EnqueueTask(a);
            }
            catch
            {
            }
        }



        #endregion

        /// <summary>
        /// Sets the MUI language before queuing so that it is in place when the creator runs. The
        /// queued work reveals and activates an existing panel. Otherwise it asks the creator to
        /// build, records the returned names, looks the panel up again, activates its tab and hides
        /// About and Update items. In both cases the app is then flagged as created and saved to
        /// the registry. Returns true once the work is queued.
        /// </summary>
        internal bool CreateToolbar(SmartRevitAppModel app)
        {
            try
            {
                if (revitToolBarCreator != null)
                {
                    ApplicationControllers.SetAcMuiLanguage();

                    Action a = () =>
                    {
                        RibbonTab rt;
                        RibbonPanel rp;
                        RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                        if (rp != null)
                        {
                            rt.IsVisible = true;
                            rp.IsVisible = true;
                            ComponentManager.Ribbon.ActiveTab = rt;
                        }
                        else
                        {
                            List<string> panelAndTabNames = revitToolBarCreator.CreateToolbar(UIApplicationModel.ControlledApplication);

                            // A null or empty list leaves the stored names as they were, and the
                            // tab is not activated, but the flag and registry update below still
                            // run.
                            if (!CollectionUtils.IsNullOrEmptyIList(panelAndTabNames))
                            {
                                SetCreatedToolbarInfo(panelAndTabNames);
                                RegisterAppToRegistryController.SetAppToolbarCreated(app);
                                RevitRibbonUtils.Find(CreatedTabName, CreatedPanelName, out rt, out rp);
                                if (rt != null)
                                {
                                    ComponentManager.Ribbon.ActiveTab = rt;
                                    HideAboutItem(rp);
                                }

                            }
                        }
                        if (app != null)
                        {
                            app.IsCreateRevitToolbar = true;
                            RegisterAppToRegistryController.SetAppToolbarCreated(app);
                        }
                    };
                    CommandQueueController.EnqueueTask(a);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Only items in the panel's Source collection are inspected; a panel without a source is
        /// left unchanged.
        /// </summary>
        private void HideAboutItem(RibbonPanel rp)
        {
            try
            {
                if (rp != null)
                {
                    var s = rp.Source;
                    if (s != null)
                    {
                        Hide(s.Items);
                    }
                }
            }
            catch { }


        }
        /// <summary>
        /// Entries are compared exactly against an item's Name and Text, and case-insensitively as
        /// a suffix of its Id.
        /// </summary>
        static List<string> CommandstoHide = new List<string>() { "commandAbout", "cAbout", "About","commandUpdate","cUpdate","Update Now!"
        };
        /// <summary>
        /// Walks the panel's items and recurses into list buttons and row panels. An item is hidden
        /// when its Name or Text equals an entry, or when its Id ends with any entry, ignoring
        /// case. For example, the Id MyApp.CAbout ends with cabout and is hidden. Items already
        /// hidden skip the Id test.
        /// </summary>
        private static void Hide(RibbonItemCollection items)
        {
            foreach (var ri in items)
            {
                if (CommandstoHide.Contains(ri.Name) || CommandstoHide.Contains(ri.Text))
                {
                    ri.IsVisible = false;
                }
                if (ri.IsVisible && !string.IsNullOrWhiteSpace(ri.Id))
                {
                    if (CommandstoHide.Any(x => ri.Id.ToLower().EndsWith(x.ToLower())))
                    {
                        ri.IsVisible = false;
                    }

                }
                var rlb = ri as RibbonListButton;
                if (rlb != null)
                {
                    Hide(rlb.Items);
                }
                else
                {
                    var rrp = ri as RibbonRowPanel;
                    if (rrp != null)
                    {
                        Hide(rrp.Items);
                    }
                }
            }
        }

        private static void HideIfFound(RibbonItemCollection items)
        {
            foreach (RibbonItem ri in items)
            {
                if (CommandstoHide.Contains(ri.Name))
                {
                    ri.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Reads the list as panel name, then tab name, and uses a third entry as the tab name when
        /// the second is blank. For example, [Tools, "", MyTab] gives panel Tools and tab MyTab. A
        /// list too short for the indexes read throws inside the try, which keeps whatever was
        /// assigned before the throw.
        /// </summary>
        private void SetCreatedToolbarInfo(List<string> panelAndTabNames)
        {
            try
            {
                if (panelAndTabNames != null && panelAndTabNames.Count > 0)
                {
                    CreatedPanelName = panelAndTabNames[0];
                    CreatedTabName = panelAndTabNames[1];
                    if (string.IsNullOrWhiteSpace(CreatedTabName))
                    {
                        CreatedTabName = panelAndTabNames[2];
                    }
                }
            }
            catch { }
        }





    }
}
