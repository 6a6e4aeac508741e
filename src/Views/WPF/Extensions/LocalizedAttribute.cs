using System;

namespace Ixvira.SmartRevit.Views.WPF.Extensions
{
    /// <summary>
    /// Display text of an enum member, e.g. [Localized("labelInstall", "Install")]; read by the
    /// TranslateEnumValue converter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LocalizedAttribute : Attribute
    {
        private readonly string resourceKey;
        private readonly string defaultDescription;

        public LocalizedAttribute(string resourceKey, string defaultDescription)
        {
            this.resourceKey = resourceKey;
            this.defaultDescription = defaultDescription;
        }

        /// <summary>
        /// The text for the key in the current language, else the default text.
        /// </summary>
        public string Description
        {
            get { return Ac.Mui.Localization.GetString(resourceKey, defaultDescription); }
        }
    }
}
