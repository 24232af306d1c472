/*
 * Classifies a nullable deadline against today into one of four fixed status strings, for one-way
 * bindings only.
 */
using MileLio.Commons.Utils;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {

    /// <summary>
    /// Convertidor de datos para las fechas límites vencidas.
    /// </summary>
    public class FechaLimiteVencidaConverter : MarkupExtension, IValueConverter {
        public FechaLimiteVencidaConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The unboxing cast accepts only a DateTime or null. Any other type, including a date
            // string, throws InvalidCastException.
            DateTime? fechaLimite = (DateTime?)value;
            if (!fechaLimite.HasValue) {
                return "SIN_VENCIMIENTO";
            }
            else if (fechaLimite.Value.GetDateFloor() < DateTime.Today.GetDateFloor()) {
                return "VENCIDA";
            }
            else if (fechaLimite.Value.GetDateFloor() == DateTime.Today.GetDateFloor()) {
                return "VENCE_HOY";
            }
            return "NO_VENCIDA";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
