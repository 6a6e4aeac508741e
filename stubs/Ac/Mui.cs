// Stand-in for the add-in maker's library Ac.Mui (localization and app-domain settings),
// written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ac.Mui
{
    /// <summary>
    /// Localized strings, read from "Strings\&lt;language&gt;.txt" in the folder of this assembly.
    /// Each line is "key=value" (the first '=' splits); blank lines and lines starting with '#'
    /// are ignored; the two characters "\n" in a value become a newline. Each file is read once
    /// per language and cached. Lookup order: current language, "en", the fallback, the key.
    /// </summary>
    public static class Localization
    {
        private const string DefaultLanguage = "en";
        private static readonly object sync = new object();
        private static readonly Dictionary<string, Dictionary<string, string>> cache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static string language = DefaultLanguage;

        /// <summary>
        /// Two-letter language code; a blank value means "en".
        /// </summary>
        public static string Language
        {
            get { return language; }
            set { language = String.IsNullOrWhiteSpace(value) ? DefaultLanguage : value.Trim(); }
        }

        public static string GetString(string key)
        {
            return GetString(key, null);
        }

        public static string GetString(string key, string fallback)
        {
            if (key == null)
            {
                return fallback;
            }

            string value;
            if (GetStrings(Language).TryGetValue(key, out value))
            {
                return value;
            }
            if (GetStrings(DefaultLanguage).TryGetValue(key, out value))
            {
                return value;
            }
            return fallback ?? key;
        }

        private static Dictionary<string, string> GetStrings(string lang)
        {
            lock (sync)
            {
                Dictionary<string, string> strings;
                if (!cache.TryGetValue(lang, out strings))
                {
                    strings = ReadFile(lang);
                    cache[lang] = strings;
                }
                return strings;
            }
        }

        private static Dictionary<string, string> ReadFile(string lang)
        {
            var strings = new Dictionary<string, string>(StringComparer.Ordinal);
            try
            {
                string folder = Path.GetDirectoryName(typeof(Localization).Assembly.Location);
                string file = Path.Combine(Path.Combine(folder, "Strings"), lang + ".txt");
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        string trimmed = line.Trim();
                        if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                        {
                            continue;
                        }
                        int split = line.IndexOf('=');
                        if (split <= 0)
                        {
                            continue;
                        }
                        string key = line.Substring(0, split).Trim();
                        if (key.Length > 0)
                        {
                            strings[key] = line.Substring(split + 1).Replace("\\n", "\n");
                        }
                    }
                }
            }
            catch
            {
                // An unreadable file counts as empty; lookups fall through to the next source.
            }
            return strings;
        }
    }

    /// <summary>
    /// Publishes dock-wide settings in the app domain (AppDomain.SetData) so that loaded tools
    /// can read them with AppDomain.CurrentDomain.GetData.
    /// </summary>
    public static class ConfigAppDomain
    {
        public static void SetDesiredLanguage(string language)
        {
            AppDomain.CurrentDomain.SetData("DesiredLanguage", language);
        }

        public static void SetDockVendorDomainValue(string vendor)
        {
            AppDomain.CurrentDomain.SetData("DockVendor", vendor);
        }
    }

    /// <summary>
    /// Type only: src names it in a using alias and calls nothing on it.
    /// </summary>
    public static class MessageBox
    {
    }

    /// <summary>
    /// Type only: src names it in a using alias and uses no member.
    /// </summary>
    public enum MessageBoxButton
    {
    }

    /// <summary>
    /// Type only: src names it in a using alias and uses no member.
    /// </summary>
    public enum MessageBoxResult
    {
    }
}
