using System;
using System.Linq.Expressions;

namespace MileLio.Commons.UI.BaseWindows
{
    public static class CasoUsoExtensions
    {
        /// <summary>
        /// Raises PropertyChanged on the screen for the property that the expression reads, as in
        /// this.RaisePropertyChanged(x => x.Sucursal).
        /// </summary>
        public static void RaisePropertyChanged<T>(this T casoUso, Expression<Func<T, object>> property) where T : CasoUso
        {
            casoUso.RaisePropertyChanged(CasoUso.GetPropertyName(property));
        }
    }
}
