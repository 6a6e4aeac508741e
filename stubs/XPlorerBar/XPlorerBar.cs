// Stand-in for the ZonaTools XPlorerBar WPF controls: the bar, its sections and items (buttons that
// show their text), and the theme switch the add-in calls. Each derives from the nearest WPF
// control, which supplies the rest.
using System.Windows;
using System.Windows.Controls;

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
    /// A button that shows ItemText; Click, raised with the item as its source, comes from Button.
    /// </summary>
    public class XPlorerItem : Button
    {
        public string ItemText
        {
            get { return Content as string; }
            set { Content = value; }
        }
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
