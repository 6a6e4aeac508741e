using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Ixvira.SmartRevit.Models.Help;
using Ixvira.SmartRevit.Views.Themes;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// The Help page's entries, read from the &lt;HelpItems&gt; key of the dock's config
    /// (ThemeManager). Each &lt;HelpItem&gt; has the child elements Title, Text, Link (an
    /// absolute address, optional), LinkText, ImageSource (optional) and IsGettingStarted
    /// (true/false). The getting-started entry links to GettingStartedLink when it has no Link
    /// of its own. A missing key gives an empty list.
    /// </summary>
    public class HelpItemsCollection : ObservableCollection<HelpItem>
    {
        public HelpItemsCollection()
        {
            try
            {
                XElement helpItems = ThemeManager.GetElement("HelpItems");
                if (helpItems == null)
                {
                    return;
                }
                foreach (XElement itemElement in helpItems.Elements("HelpItem"))
                {
                    HelpItem item = ReadItem(itemElement);
                    if (item != null)
                    {
                        Add(item);
                    }
                }
            }
            catch
            {
            }
        }

        private static HelpItem ReadItem(XElement itemElement)
        {
            string title = GetText(itemElement, "Title");
            string text = GetText(itemElement, "Text");
            if (String.IsNullOrWhiteSpace(title) && String.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            bool isGettingStarted;
            Boolean.TryParse(GetText(itemElement, "IsGettingStarted"), out isGettingStarted);

            string linkText = GetText(itemElement, "Link");
            if (String.IsNullOrWhiteSpace(linkText) && isGettingStarted)
            {
                linkText = ThemeManager.GetGettingStartedLink();
            }
            Uri link = null;
            if (!String.IsNullOrWhiteSpace(linkText))
            {
                Uri.TryCreate(linkText.Trim(), UriKind.Absolute, out link);
            }

            string linkCaption = GetText(itemElement, "LinkText");
            if (link != null && String.IsNullOrWhiteSpace(linkCaption))
            {
                linkCaption = link.ToString();
            }

            string imageSource = GetText(itemElement, "ImageSource");

            HelpItem item = new HelpItem(title, text, link, linkCaption, String.IsNullOrWhiteSpace(imageSource) ? null : imageSource);
            item.IsGettingStartedHelpItem = isGettingStarted;
            return item;
        }

        private static string GetText(XElement parent, string name)
        {
            XElement element = parent.Element(name);
            return element != null ? element.Value.Trim() : String.Empty;
        }
    }
}
