/*
 * Shows only the hour and minute of a value by delegating to CultureConverter. Any binding
 * parameter is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {

    /// <summary>
    /// Convertidor de datos para horas sin Fecha.
    /// </summary>
    public class OnlyTimeConverter : MarkupExtension, IValueConverter {

        public OnlyTimeConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // HH is the 24-hour clock, 00 to 23, so half past two in the afternoon shows as 14:30.
            // A null value yields null.
            return new CultureConverter().Convert(value, targetType, "{0:HH:mm}", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return new CultureConverter().ConvertBack(value, targetType, "{0:HH:mm", culture);
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
