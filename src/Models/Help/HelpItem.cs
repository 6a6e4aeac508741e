/*
 * Holds one help entry's content: a title, plain or flow-document text, an optional link and
 * image, and defaults for the image layout.
 */
using System.Windows;
using System.Windows.Documents;

namespace Ixvira.SmartRevit.Models.Help
{
    public class HelpItem
    {
        public Thickness ImageMargin { get => imageMargin; set => imageMargin = value; }
        public double ImageWidth { get => imageWidth; set => imageWidth = value; }
        public string Title { get; set; }
        public string Text { get; set; }
        public FlowDocument FlowDocumentText { get; set; }
        public System.Uri Link { get; set; }
        public string LinkText { get; set; }
        public string ImageSource { get; set; }
        public bool IsGettingStartedHelpItem { get; set; }
        /// <summary>
        /// Computed on each read, so it tracks Link: a null Link gives false.
        /// </summary>
        public bool LinkVisible => Link != null;

        private Thickness imageMargin = new Thickness(10, 10, 10, 0);
        private double imageWidth = 48;

        public HelpItem()
        {
        }

        /// <summary>
        /// Leaves FlowDocumentText and IsGettingStartedHelpItem unset, and keeps the image margin
        /// and width at their field defaults.
        /// </summary>
        public HelpItem(string title, string text, System.Uri link, string linkText, string imageSource)
        {
            Title = title;
            Text = text;
            Link = link;
            LinkText = linkText;
            ImageSource = imageSource;
        }
    }
}
