// Stand-in for Revit's ribbon control (AdWindows.dll, Autodesk.Windows): the one ribbon of the
// process with its tabs, panels and items. Plain objects, no WPF: hiding and showing sets IsVisible,
// and RibbonControl.ActiveTab records the tab brought to front.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Created with the class, so Ribbon is never null here; in AdWindows it can be null until
        /// the ribbon has been built.
        /// </summary>
        private static readonly RibbonControl ribbon = new RibbonControl();

        public static RibbonControl Ribbon
        {
            get { return ribbon; }
        }
    }

    public class RibbonControl
    {
        private readonly ObservableCollection<RibbonTab> tabs = new ObservableCollection<RibbonTab>();

        public ObservableCollection<RibbonTab> Tabs
        {
            get { return tabs; }
        }

        public RibbonTab ActiveTab { get; set; }

        /// <summary>
        /// There is no window to focus in the stand-in; reports success.
        /// </summary>
        public bool Focus()
        {
            return true;
        }
    }

    public class RibbonTab
    {
        private readonly ObservableCollection<RibbonPanel> panels = new ObservableCollection<RibbonPanel>();

        public RibbonTab()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Only this assembly can set Id here, where AdWindows lets any code set a tab's Id.
        /// </summary>
        public string Id { get; internal set; }

        public ObservableCollection<RibbonPanel> Panels
        {
            get { return panels; }
        }

        public bool IsVisible { get; set; }
    }

    public class RibbonPanel
    {
        public RibbonPanel()
        {
            IsVisible = true;
        }

        public RibbonPanelSource Source { get; internal set; }

        public bool IsVisible { get; set; }
    }

    public class RibbonPanelSource
    {
        private readonly RibbonItemCollection items = new RibbonItemCollection();

        public string Id { get; internal set; }

        public RibbonItemCollection Items
        {
            get { return items; }
        }
    }

    public class RibbonItem
    {
        public RibbonItem()
        {
            IsVisible = true;
        }

        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public string Text { get; internal set; }

        public bool IsVisible { get; set; }
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }

    public class RibbonListButton : RibbonItem
    {
        private readonly RibbonItemCollection items = new RibbonItemCollection();

        public RibbonItemCollection Items
        {
            get { return items; }
        }
    }

    public class RibbonRowPanel : RibbonItem
    {
        private readonly RibbonItemCollection items = new RibbonItemCollection();

        public RibbonItemCollection Items
        {
            get { return items; }
        }
    }
}
