/*
 * Maps a single boolean, or a set of booleans that must all be true, to a Visibility, and maps
 * Visibility back to a boolean for the single form. Both forward conversions read the same
 * "Invert" and "Hidden" parameter strings. ProvideValue returns the instance, so it can be written
 * inline in XAML.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util
{
    public class BoolToVisibilityConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {

            bool invert = parameter is string && ((string)parameter) == "Invert";
            bool hidden = parameter is string && ((string)parameter) == "Hidden";

            if (value == null)
                return (invert) ? Visibility.Visible : (hidden) ? Visibility.Hidden : Visibility.Collapsed;

            // A non-null value that is not a bool is always shown, even with "Invert", unlike the
            // null case above.
            if (value is bool == false)
                return Visibility.Visible;

            // The value is shown when it differs from invert: true shows normally, and false shows
            // only when inverted.
            if ((bool)value != invert)
                return Visibility.Visible;

            return (hidden) ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is not read here. Visible gives true, while Hidden, Collapsed or any
            // non-Visibility value gives false, even when the forward conversion was inverted.
            if (value is Visibility == false)
                return false;
            Visibility visibility = (Visibility)value;
            return visibility == Visibility.Visible ? true : false;
        }

        #endregion

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            bool invert = parameter is string && (string)parameter == "Invert";
            bool hidden = parameter is string && (string)parameter == "Hidden";
            if (values == null || !values.Any())
                return (invert) ? Visibility.Visible : (hidden) ? Visibility.Hidden : Visibility.Collapsed;

            bool acceptFlag = true;
            foreach (var value in values)
            {
                // Every value must be true: a single false or any non-bool, null included, clears
                // the flag. For example {true, "x"} gives Collapsed, or Visible with "Invert".
                if (value is bool)
                    acceptFlag = acceptFlag && (bool)value;
                else
                    acceptFlag = false;
            }
            if (acceptFlag != invert)
                return Visibility.Visible;

            return (hidden) ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
