using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixvira.SmartRevit.Views.WPF.Converters
{
    /// <summary>
    /// Hands a MultiBinding's values on as one object[] (in binding order), for commands that
    /// take several parameters, e.g. MyAppsWindow.InstallAll: group name, then the grouped view.
    /// </summary>
    public class ValuesToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding engine may reuse its array, so a copy is handed on.
            return values != null ? (object[])values.Clone() : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
