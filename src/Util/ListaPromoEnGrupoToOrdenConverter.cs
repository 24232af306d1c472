/*
 * Joins the Orden values of a list of PromocionEnGrupo items into one display string for a one-way
 * binding.
 */
using MileLio.Entities;
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {

    /// <summary>
    /// Convertidor para promociones en grupo.
    /// </summary>
    public class ListaPromoEnGrupoToOrdenConverter : MarkupExtension, IValueConverter {

        public ListaPromoEnGrupoToOrdenConverter() {
        }

        #region Miembros de IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var result = string.Empty;
            // A null value yields an empty string, and so does any value that is not an IList.
            if (value != null) {
                var obj = value as IList;
                if (obj == null) {
                    return "";
                }

                // Each element is cast to PromocionEnGrupo, so a list holding other types throws.
                // The separator is added only once the result is non-empty, so orders 1, 3 and 2
                // become "1; 3; 2".
                foreach (PromocionEnGrupo val in obj) {
                    result = result + (string.IsNullOrEmpty(result) ? "" : "; ") + val.Orden.ToString();
                }
            }
            return result;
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
