// Stand-in for the ZonaTools XPlorerBar WPF controls: the bar, its sections and items, and the theme
// switch the add-in calls. Each derives from the nearest WPF control, which supplies the rest.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZonaTools.XPlorerBar
{
    public class XPlorerBar : ItemsControl
    {
        public bool AllowMultipleExpands { get; set; }
    }

    /// <summary>
    /// Header, Content, IsExpanded and the Expanded event come from Expander.
    /// </summary>
    public class XPlorerSection : Expander
    {
    }

    /// <summary>
    /// The Click event comes from ButtonBase.
    /// </summary>
    public class XPlorerItem : ButtonBase
    {
        public string ItemText { get; set; }
    }

    public static class ThemeManager
    {
        /// <summary>
        /// No themes ship with the stand-in: the element keeps its default look.
        /// </summary>
        public static void SetTheme(DependencyObject element, string themeName)
        {
        }
    }
}
