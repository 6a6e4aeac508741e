// Stand-in for Revit's UIControlledApplication (RevitAPIUI.dll, Autodesk.Revit.UI): what an add-in
// gets at start-up to build its ribbon and register its dockable pane. Tabs and panels are added to
// the one ribbon of the process, Autodesk.Windows.ComponentManager.Ribbon, as Revit does.
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly ControlledApplication controlledApplication;

        private readonly List<RibbonPanel> ribbonPanels = new List<RibbonPanel>();

        public UIControlledApplication(string versionNumber)
        {
            controlledApplication = new ControlledApplication(versionNumber);
        }

        public ControlledApplication ControlledApplication
        {
            get { return controlledApplication; }
        }

#pragma warning disable 67
        /// <summary>
        /// Never raised by the stand-in host.
        /// </summary>
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
#pragma warning restore 67

        /// <summary>
        /// Throws ArgumentException when a tab with that name already exists, as Revit does.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new ArgumentNullException("tabName");
            }
            if (FindTab(tabName) != null)
            {
                throw new ArgumentException("A ribbon tab named \"" + tabName + "\" already exists.", "tabName");
            }
            RibbonTab tab = new RibbonTab();
            tab.Id = tabName;
            ComponentManager.Ribbon.Tabs.Add(tab);
        }

        /// <summary>
        /// The tab must exist; a panel name may be used once per tab (ArgumentException otherwise).
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new ArgumentNullException("tabName");
            }
            if (string.IsNullOrEmpty(panelName))
            {
                throw new ArgumentNullException("panelName");
            }
            RibbonTab tab = FindTab(tabName);
            if (tab == null)
            {
                throw new ArgumentException("There is no ribbon tab named \"" + tabName + "\".", "tabName");
            }
            string sourceId = "CustomCtrl_%" + tabName + "%" + panelName;
            foreach (Autodesk.Windows.RibbonPanel existing in tab.Panels)
            {
                if (existing.Source != null && existing.Source.Id == sourceId)
                {
                    throw new ArgumentException("The tab \"" + tabName + "\" already has a panel named \"" + panelName + "\".", "panelName");
                }
            }

            Autodesk.Windows.RibbonPanel windowsPanel = new Autodesk.Windows.RibbonPanel();
            windowsPanel.Source = new RibbonPanelSource();
            windowsPanel.Source.Id = sourceId;
            tab.Panels.Add(windowsPanel);

            RibbonPanel panel = new RibbonPanel(tabName, panelName, windowsPanel);
            ribbonPanels.Add(panel);
            return panel;
        }

        /// <summary>
        /// The panels this application created on the tab; ArgumentException when there is no such
        /// tab.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new ArgumentNullException("tabName");
            }
            if (FindTab(tabName) == null)
            {
                throw new ArgumentException("There is no ribbon tab named \"" + tabName + "\".", "tabName");
            }
            List<RibbonPanel> panels = new List<RibbonPanel>();
            foreach (RibbonPanel panel in ribbonPanels)
            {
                if (panel.TabName == tabName)
                {
                    panels.Add(panel);
                }
            }
            return panels;
        }

        /// <summary>
        /// Checks the id is new (ArgumentException otherwise), lets the provider fill in a fresh
        /// DockablePaneProviderData, then records the pane, shown. If the provider throws, nothing
        /// is recorded and the exception reaches the caller.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (DockablePane.PaneIsRegistered(id))
            {
                throw new ArgumentException("A dockable pane with this id has already been registered.", "id");
            }
            provider.SetupDockablePane(new DockablePaneProviderData());
            DockablePane.Register(id, title);
        }

        /// <summary>
        /// The same object for every call with the same id; InvalidOperationException when the id
        /// is not registered.
        /// </summary>
        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            return DockablePane.Find(id);
        }

        private static RibbonTab FindTab(string tabName)
        {
            foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
            {
                if (tab.Id == tabName)
                {
                    return tab;
                }
            }
            return null;
        }
    }
}
