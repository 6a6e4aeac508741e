using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Ixvira.SmartRevit.Models;

namespace Ixvira.SmartRevit.Views.Themes
{
    /// <summary>
    /// The dock's appearance and vendor settings. They come from Config\DefaultUserConfig.xml
    /// beside the add-in assembly (ConstantsModel.DefaultUserConfig); where the user's
    /// UserConfig.xml (ConstantsModel.UserConfig) exists, each key it contains replaces the
    /// default one. Both files are read on every call, so edits apply without a restart.
    /// File format: a root element &lt;UserConfig&gt; with one child element per key, e.g.
    /// &lt;UserConfig&gt;&lt;Vendor&gt;AGA&lt;/Vendor&gt;&lt;RssNewsFeed&gt;-1&lt;/RssNewsFeed&gt;&lt;/UserConfig&gt;.
    /// Only ApplyCurrentTheme touches WPF.
    /// </summary>
    public static class ThemeManager
    {
        private const string ThemeDictionaryUri = "/Ixvira.SmartRevit;component/Views/Themes/General/ItemStylesGeneral.xaml";

        /// <summary>
        /// The key's text, trimmed; null when neither file has the key (or cannot be read).
        /// </summary>
        public static string GetValue(string key)
        {
            XElement element = GetElement(key);
            return element != null ? element.Value.Trim() : null;
        }

        public static string GetVendorValue()
        {
            return GetValue("Vendor");
        }

        /// <summary>
        /// XPath that selects the news items in the RSS document.
        /// </summary>
        public static string GetXPATH()
        {
            return GetValue("NewsXPath");
        }

        public static string GetGettingStartedLink()
        {
            return GetValue("GettingStartedLink");
        }

        /// <summary>
        /// The theme named by &lt;Theme&gt;; its Name is empty when none is set.
        /// </summary>
        public static Theme SelectedTheme
        {
            get { return new Theme { Name = GetValue("Theme") ?? String.Empty }; }
        }

        /// <summary>
        /// Merges the theme's resource dictionary into the element's resources, once per
        /// element. Errors are swallowed, so a page still opens without its styles.
        /// </summary>
        public static void ApplyCurrentTheme(FrameworkElement element)
        {
            try
            {
                if (element == null)
                {
                    return;
                }
                Uri source = new Uri(ThemeDictionaryUri, UriKind.Relative);
                if (element.Resources.MergedDictionaries.Any(d => d.Source != null && d.Source.OriginalString == ThemeDictionaryUri))
                {
                    return;
                }
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = source;
                element.Resources.MergedDictionaries.Add(dictionary);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The key's element from the user's file when it has one, else from the default file.
        /// Used by the value lookups and by HelpItemsCollection for structured keys.
        /// </summary>
        internal static XElement GetElement(string key)
        {
            if (String.IsNullOrWhiteSpace(key))
            {
                return null;
            }
            XElement element = FindElement(GetUserConfigPath(), key);
            if (element == null)
            {
                element = FindElement(GetDefaultConfigPath(), key);
            }
            return element;
        }

        /// <summary>
        /// ConstantsModel.UserConfig; null when ConstantsModel cannot give it.
        /// </summary>
        private static string GetUserConfigPath()
        {
            try
            {
                Uri file = ConstantsModel.UserConfig;
                return file != null ? file.LocalPath : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ConstantsModel.DefaultUserConfig; when ConstantsModel cannot give it, the same file is
        /// taken from beside this assembly.
        /// </summary>
        private static string GetDefaultConfigPath()
        {
            try
            {
                Uri file = ConstantsModel.DefaultUserConfig;
                if (file != null)
                {
                    return file.LocalPath;
                }
            }
            catch
            {
            }
            string folder = Path.GetDirectoryName(typeof(ThemeManager).Assembly.Location);
            return Path.Combine(Path.Combine(folder, "Config"), "DefaultUserConfig.xml");
        }

        private static XElement FindElement(string path, string key)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    return null;
                }
                XDocument document = XDocument.Load(path);
                if (document.Root == null)
                {
                    return null;
                }
                return document.Root.Element(key);
            }
            catch
            {
                // A missing or malformed file counts as having no keys.
                return null;
            }
        }
    }
}
