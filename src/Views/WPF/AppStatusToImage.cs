using System;
using System.Windows;
using System.Windows.Data;
using Ac.Dock.Api.Model.Apps;
using Ixvira.SmartRevit.Models;
using Ac.Mui;
using Localization = Ac.Mui.Localization;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// Convert App Settings from store
    /// </summary>
    [ValueConversion(typeof(SmartRevitAppBase), typeof(String))]
    public class AppHiddenStatusToImage : IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">SmartRevitAppBase boolean item</param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // A value that is not a bool throws here and gets the default hide icon.
                    bool isHidden = (bool)value;
                    bool isOnHover = parameter != null && parameter.ToString() == "OnHover";

                    // Example: hidden and not hovered gives show_16x16, because clicking would
                    // show the tool.
                    if (isHidden)
                    {
                        if (isOnHover)
                            return "/Ixvira.SmartRevit;component/Resources/hide_16x16.png";
                        else
                            return "/Ixvira.SmartRevit;component/Resources/show_16x16.png";
                    }
                    else
                    {
                        if (isOnHover)
                            return "/Ixvira.SmartRevit;component/Resources/show_16x16.png";
                        else
                            return "/Ixvira.SmartRevit;component/Resources/hide_16x16.png";
                    }
                }
            }
            catch { }
            
            //default value is hide
            return "/Ixvira.SmartRevit;component/Resources/hide_16x16.png";
        }

        /// <summary>
        /// Converting back value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert Hidden Satus To Tool Tip
    /// </summary>
    public class AppHiddenStatusToTooltip : IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">SmartRevitAppBase boolean item</param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    bool isHidden = (bool)value;
                    bool isOnHover = parameter != null && parameter.ToString() == "OnHover";

                    if (isHidden)
                    {
                        if (isOnHover)
                            return Localization.GetString("toolTipHideTool", "Hide tool");
                        else
                            return Localization.GetString("toolTipShowTool", "Show tool");
                    }
                    else
                    {
                        if (isOnHover)
                            return Localization.GetString("toolTipShowTool", "Show tool");
                        else
                            return Localization.GetString("toolTipHideTool", "Hide tool");
                    }
                }
            }
            catch { }
            
            //default value is hide
            return Localization.GetString("toolTipHideTool", "Hide tool");
        }

        /// <summary>
        /// Converting back value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert App Status
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(String))]
    public class AppStatusToImage : IValueConverter
    {

        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">Store Application</param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                AppDescription app = value as AppDescription;
                if (app != null)
                {
                    // A pending restart takes priority over every install status.
                    if (ApplicationControllers.IsAppInRestartState(app.AppGUID))
                        return "/Ixvira.SmartRevit;component/Resources/restart.png"; //restart

                    switch (app.AppInstallStatus)
                    {
                        case AppStoreStatus.Install:
                            return "/Ixvira.SmartRevit;component/Resources/download.png"; //download
                        case AppStoreStatus.Installed:
                            //if not activated trial or comercial app, need to activate
                            if (app.IsAppTrialOrActivated())
                                return "/Ixvira.SmartRevit;component/Resources/installed.png"; //installed
                            else
                                return "/Ixvira.SmartRevit;component/Resources/lock.png"; //lock
                        case AppStoreStatus.Update:
                            return "/Ixvira.SmartRevit;component/Resources/update.png"; //update
                        case AppStoreStatus.ComingSoon:
                            // ComingSoon shares the update icon.
                            return "/Ixvira.SmartRevit;component/Resources/update.png"; //update
                        default:
                            // Unlisted statuses return null, so no image is shown.
                            return null;
                    }
                }
            }
            catch { }

            // Also reached after an exception; passing the input through gives the binding a value
            // that is not an image path.
            return value;
        }

        /// <summary>
        /// Converting back value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Translate Enum Values
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(String))]
    public class TranslateEnumValue : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">SmartRevitAppBase </param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // For an enum, ToString gives the member name, which GetField resolves; a
                    // value that is not an enum usually finds no field and is returned unchanged.
                    System.Reflection.FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
                    if (fieldInfo != null)
                    {
                        Extensions.LocalizedAttribute[] attribs = (Extensions.LocalizedAttribute[])fieldInfo.GetCustomAttributes(typeof(Extensions.LocalizedAttribute), false);
                        return ((attribs.Length > 0) && (!string.IsNullOrEmpty(attribs[0].Description))) ? attribs[0].Description : value.ToString();
                    }
                }
            }
            catch { }

            return value;
        }

        /// <summary>
        /// Converting back value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overrided Provide value method for using this item as markup extension
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning this lets XAML use the converter inline as a markup extension, with no
            // resource entry.
            return this;
        }

    }

    /// <summary>
    /// Convert App Status
    /// </summary>
    [ValueConversion(typeof(AppStoreStatus), typeof(String))]
    public class AppStatusToText : IValueConverter
    {
        /// <summary>
        /// Convert method
        /// </summary>
        /// <param name="value">Store Application</param>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                AppDescription app = value as AppDescription;
                if (app != null)
                {
                    if (ApplicationControllers.IsAppInRestartState(app.AppGUID))
                        return Localization.GetString("labelRestart", "Restart"); //restart

                    switch (app.AppInstallStatus)
                    {
                        case AppStoreStatus.Install: //download
                            return Localization.GetString("labelInstall", "Install");
                        case AppStoreStatus.Update: //update
                            return Localization.GetString("labelUpdate", "Update");
                        case AppStoreStatus.ComingSoon: //update
                            return Localization.GetString("labelComingSoon", "Coming Soon");
                        case AppStoreStatus.Installed:

                            //if not activated trial or comercial app, need to Activate
                            if (app.AppCommerceType == AppCommercialType.Commercial)
                            {
                                if (!app.IsAppTrialOrActivated())
                                    return Localization.GetString("labelActivate", "Activate");
                                else
                                    return Localization.GetString("labelOpen", "Open");
                            }
                            else
                                return Localization.GetString("labelOpen", "Open");
                    }
                }
            }
            catch { }

            return value;
        }

        /// <summary>
        /// Converting back value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Visible when app is installed and not in progress
    /// </summary>
    public class AppIsInstalledAndNotInProgressToVisable : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Convert is installed and is in not in progress
        /// </summary>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values != null && values.Length > 0)
                {
                    // Anything other than an app gives Collapsed.

                    //two binding parameter version
                    SmartRevitAppBase app = values[0] as SmartRevitAppBase;
                    if (app != null)
                    {
                        switch (app.AppInstallStatus)
                        {
                            case AppStoreStatus.Installed:
                            case AppStoreStatus.Update:
                                // Example: Installed with no progress bar shown gives Visible; the
                                // same app during install gives Collapsed.
                                if (!app.IsInstallProgressVisible)
                                    return Visibility.Visible;

                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch { }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Overrided Provide value method for using this item as markup extension
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Converting back value
        /// not in use
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object[] ConvertBack(Object value,
            Type[] targetType,
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns an array of one null whatever the target count; two-way binding is not
            // supported in any useful way.
            return new Object[1];
        }
    }

    /// <summary>
    /// Visible when app is installed and not in progress
    /// </summary>
    public class AppStatusToVisibility : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Convert app is installed and NOT in progress
        /// </summary>
        /// <param name="targetType">String</param>
        /// <param name="parameter">Null</param>
        /// <param name="culture">null</param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    SmartRevitAppBase app = value as SmartRevitAppBase;
                    if (app != null)
                    {
                        switch (app.AppInstallStatus)
                        {
                            case AppStoreStatus.Installed:
                            case AppStoreStatus.Update:
                                if (!app.IsInstallProgressVisible)
                                    return Visibility.Visible;

                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch { }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Converting back value
        /// (not in use)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overrided Provide value method for using this item as markup extension
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
