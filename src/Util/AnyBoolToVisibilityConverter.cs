/*
 * Shows an element when at least one bound value is boolean true and hides it otherwise. The
 * parameter "Invert" flips the result, and "Hidden" makes the hidden state Hidden rather than
 * Collapsed. ProvideValue returns the converter itself, so it can be written inline in XAML.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util
{
    public class AnyBoolToVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            bool invert = parameter is string && (string)parameter == "Invert";
            bool hidden = parameter is string && (string)parameter == "Hidden";
            // With no values the result matches an all-false input, so it is Visible only when
            // "Invert" is given.
            if (values == null || !values.Any())
                return (invert) ? Visibility.Visible : (hidden) ? Visibility.Hidden : Visibility.Collapsed;

            bool acceptFlag = true;
            foreach (var value in values)
            {
                
                // A non-bool value, null included, counts as false; for example {false, true}
                // gives Visible, or Collapsed with "Invert".
                if (value is bool && (bool) value)
                {
                    acceptFlag = true;
                    break;
                }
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

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
