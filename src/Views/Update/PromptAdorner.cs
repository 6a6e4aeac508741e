using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ixvira.SmartRevit.Views.Update
{
    /// <summary>
    /// Draws a PromptableButton's PromptCount as a red badge at the button's top-right corner
    /// while the count is above 0 and the button is shown; counts above 99 read "99+". Redraws
    /// when the count or the button's visibility changes. Any other element gets no badge.
    /// </summary>
    public class PromptAdorner : Adorner
    {
        private const double BadgeSize = 16;

        public PromptAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The badge must not take the button's clicks.
            IsHitTestVisible = false;

            PromptableButton button = adornedElement as PromptableButton;
            if (button != null)
            {
                DependencyPropertyDescriptor countDescriptor = DependencyPropertyDescriptor.FromProperty(PromptableButton.PromptCountProperty, typeof(PromptableButton));
                countDescriptor.AddValueChanged(button, (sender, e) => InvalidateVisual());
                button.IsVisibleChanged += (sender, e) => InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            PromptableButton button = AdornedElement as PromptableButton;
            if (button == null || !button.IsVisible || button.PromptCount <= 0)
            {
                return;
            }

            string text = button.PromptCount > 99 ? "99+" : button.PromptCount.ToString(CultureInfo.InvariantCulture);
            FormattedText formattedText = new FormattedText(
                text,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface("Segoe UI"),
                10,
                Brushes.White,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            double width = Math.Max(BadgeSize, formattedText.Width + 6);
            Rect badge = new Rect(AdornedElement.RenderSize.Width - width, 0, width, BadgeSize);
            drawingContext.DrawRoundedRectangle(Brushes.Red, null, badge, BadgeSize / 2, BadgeSize / 2);
            drawingContext.DrawText(formattedText, new Point(badge.X + (width - formattedText.Width) / 2, badge.Y + (BadgeSize - formattedText.Height) / 2));
        }
    }
}
