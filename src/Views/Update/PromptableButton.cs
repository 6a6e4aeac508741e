using System.Windows;
using System.Windows.Controls;

namespace Ixvira.SmartRevit.Views.Update
{
    /// <summary>
    /// A dock button that carries a count to show as a badge (updates for My Tools, unread
    /// news). The badge itself is drawn by a PromptAdorner added for this button; 0 shows
    /// nothing.
    /// </summary>
    public class PromptableButton : Button
    {
        public static readonly DependencyProperty PromptCountProperty =
            DependencyProperty.Register(
                "PromptCount",
                typeof(int),
                typeof(PromptableButton),
                new FrameworkPropertyMetadata(0));

        public int PromptCount
        {
            get { return (int)GetValue(PromptCountProperty); }
            set { SetValue(PromptCountProperty, value); }
        }
    }
}
