// Stand-in for Revit's dockable panes (RevitAPIUI.dll, Autodesk.Revit.UI): pane ids, the data a
// provider fills in, and the panes themselves. Panes are registered once per process, as in one
// Revit session; the built-in Properties palette counts as registered from the start.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.Revit.UI
{
    public enum DockPosition
    {
        Right,
        Bottom
    }

    public class DockablePaneId
    {
        private readonly Guid guid;

        public DockablePaneId(Guid guid)
        {
            this.guid = guid;
        }

        public override bool Equals(object obj)
        {
            DockablePaneId other = obj as DockablePaneId;
            return other != null && other.guid == guid;
        }

        public override int GetHashCode()
        {
            return guid.GetHashCode();
        }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            // A fixed id chosen by this stand-in.
            private static readonly DockablePaneId propertiesPalette = new DockablePaneId(new Guid("dcfc0d21-f95a-47da-89b8-db9720cd117e"));

            public static DockablePaneId PropertiesPalette
            {
                get { return propertiesPalette; }
            }
        }
    }

    public class DockablePaneState
    {
        public DockablePaneState()
        {
        }

        public DockPosition DockPosition { get; set; }

        public DockablePaneId TabBehind { get; set; }
    }

    /// <summary>
    /// The pane's content is kept in an object field, so this class loads without WPF.
    /// </summary>
    public class DockablePaneProviderData
    {
        private object frameworkElement;

        public DockablePaneProviderData()
        {
            InitialState = new DockablePaneState();
        }

        public FrameworkElement FrameworkElement
        {
            get { return (FrameworkElement)frameworkElement; }
            set { frameworkElement = value; }
        }

        public DockablePaneState InitialState { get; set; }
    }

    /// <summary>
    /// One object per registered pane; every lookup of an id gives the same object, so its shown
    /// state is shared. A pane starts shown.
    /// </summary>
    public class DockablePane
    {
        private static readonly Dictionary<DockablePaneId, DockablePane> registeredPanes = new Dictionary<DockablePaneId, DockablePane>
        {
            { DockablePanes.BuiltInDockablePanes.PropertiesPalette, new DockablePane("Properties") }
        };

        private readonly string title;

        private bool isShown = true;

        private DockablePane(string title)
        {
            this.title = title;
        }

        public void Show()
        {
            isShown = true;
        }

        public void Hide()
        {
            isShown = false;
        }

        public bool IsShown()
        {
            return isShown;
        }

        public string GetTitle()
        {
            return title;
        }

        public static bool PaneIsRegistered(DockablePaneId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            return registeredPanes.ContainsKey(id);
        }

        /// <summary>
        /// Throws ArgumentException when the id is already registered, as Revit does.
        /// </summary>
        internal static void Register(DockablePaneId id, string title)
        {
            if (registeredPanes.ContainsKey(id))
            {
                throw new ArgumentException("A dockable pane with this id has already been registered.", "id");
            }
            registeredPanes.Add(id, new DockablePane(title));
        }

        /// <summary>
        /// Throws InvalidOperationException when the id is not registered.
        /// </summary>
        internal static DockablePane Find(DockablePaneId id)
        {
            DockablePane pane;
            if (!registeredPanes.TryGetValue(id, out pane))
            {
                throw new InvalidOperationException("No dockable pane has been registered with this id.");
            }
            return pane;
        }
    }
}
