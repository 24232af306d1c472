/*
 * Turns a bound value into a localized true/false label from Labels and back again, and works
 * inline in XAML as a markup extension. Both directions return null in the designer, on null
 * input, or when the value matches neither case.
 */
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {
    /// <summary>
    /// Convertidor de datos de bool a string.
    /// </summary>
    public class BoolToStringConverter : MarkupExtension, IValueConverter {

        public BoolToStringConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is null || DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                return null;
            }
            // A database null is treated like a missing value, so the bound control shows nothing.
            if (value is DBNull) {
                return null;
            }

            // The value is turned into text first, so a boxed bool and a string such as " false "
            // both parse. bool.TryParse ignores case and surrounding whitespace.
            if (bool.TryParse(StringUtils.ToStringOrEmpty(value), out bool valueBool)) {
                return valueBool ? Labels.Boolean_True : Labels.Boolean_False;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is null || DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                return null;
            }

            if (!(value is string valueString)) {
                valueString = value?.ToString() ?? "";
            }
            // The text is compared with the same labels that Convert produces, so a round trip
            // gives back the original bool.
            if (valueString.EqualsIgnoreCaseTrimmed(Labels.Boolean_True)) {
                return true;
            }
            if (valueString.EqualsIgnoreCaseTrimmed(Labels.Boolean_False)) {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Returning this lets the converter be written inline in a binding without declaring it as
        /// a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
