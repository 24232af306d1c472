/*
 * Shows a date without its time as two-digit day, month and year by delegating to
 * CultureConverter. Any binding parameter is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {

    /// <summary>
    /// Convertidor de datos para las fechas sin Hora.
    /// </summary>
    public class OnlyDateConverter : MarkupExtension, IValueConverter {

        public OnlyDateConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The explicit format replaces CultureConverter's short date default, so the
            // day-first, two-digit layout holds whatever the configured culture's pattern is.
            return new CultureConverter().Convert(value, targetType, "{0:dd/MM/yy}", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return new CultureConverter().ConvertBack(value, targetType, "{0:dd/MM/yy}", culture);
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
