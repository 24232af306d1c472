/*
 * Formats dates for display, with or without the time, by passing a fixed composite format to
 * CultureConverter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {

    /// <summary>
    /// Convertidor de datos para las fechas con Hora.
    /// </summary>
    public class ComepleteDateConverter : MarkupExtension, IValueConverter {

        public ComepleteDateConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            string format = "{0:dd/MM/yyyy HH:mm}";
            // Only a boxed bool true switches to the date-only format. A ConverterParameter
            // written as text in XAML is a string, not a bool, so the time is still shown.
            if (parameter is bool onlyDate && onlyDate) {
                format = "{0:dd/MM/yyyy}";
            }
            return new CultureConverter().Convert(value, targetType, format, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return new CultureConverter().ConvertBack(value, targetType, "{0:dd/MM/yy HH:mm}", culture);
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
