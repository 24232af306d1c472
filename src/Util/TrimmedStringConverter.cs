using System;
using System.Globalization;
using System.Windows.Data;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Shows the value as it is and writes strings back to the source without leading or trailing
    /// spaces; any other value passes through unchanged both ways.
    /// </summary>
    public class TrimmedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            return text == null ? value : text.Trim();
        }
    }
}
