/*
 * WPF value converters and a quick product search used by the remito edit screen. One converter
 * unwraps grid cell data and passes the label lookup to its base class. Another maps a
 * DepositoUbicacion to the matching item in the screen's ubicacionSKULineaLookup resource, and
 * maps that item back to its tag. A third supplies labels for three remito types, and a
 * multi-value converter shows an indicator only when current stock is below the quantity to send.
 * The markup extensions return themselves so they can be used inline in XAML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MileLio.Commons.Interfaces;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.UI.Busquedas;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Data;
using System.Windows.Markup;
using Control = System.Windows.Controls.Control;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Stock
{
    public class RemitoEditAccionesDiferenciasLabelConverter : 
        AccionesDiferenciasRemitoLabelConverter
    {

        public GridControl Grid
        {
            get;
            set;
        }

        public override object Convert(object value, 
            Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // Grid cells arrive wrapped as EditGridCellData, and the label is computed from the
            // cell's Value; any other input goes to the base converter unchanged.
            var data = value as EditGridCellData;
            if (data == null)
                return base.Convert(value, targetType, parameter, culture);

            var entity = data.Data as RowTypeDescriptor;
            if (entity == null)
                return base
                    .Convert(data.Value, targetType, parameter, culture);

            return base
                .Convert(data.Value, targetType, parameter, culture);
        }

    }

    public class RemitoEditLineaUbicacionConverter : MarkupExtension, IValueConverter
    {

        public RemitoEdit CasoUso
        {
            get;
            set;
        }

        public object Convert(
            object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            var ubicacion = value as DepositoUbicacion;
            // Requires CasoUso to be set and the resource to hold a List of ComboBoxEditItem whose
            // Tags are DepositoUbicacion. Single throws unless exactly one item has the same ID,
            // so the combo gets the existing list instance.
            var col = CasoUso.Resources["ubicacionSKULineaLookup"] as CollectionViewSource;
            var coll = col.Source as List<ComboBoxEditItem>;
            return coll.Single(x => ((x.Tag as DepositoUbicacion).ID == ubicacion.ID));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // Returns the DepositoUbicacion stored in the item's Tag, reversing Convert.
            return (value as ComboBoxEditItem).Tag;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public partial class RemitoEdit
    {
        async Task<object> QuickFind(string searchText)
        {
            // The session branch, when there is one, narrows the product search; otherwise the
            // default EntityID is sent.
            var sucursal = default(EntityID<Sucursal>);
            if (App.SessionManager.Sucursal is object)
                sucursal = new EntityID<Sucursal>(
                    App.SessionManager.Sucursal.ID);
            return await Facade
                .QuickFindProductos(searchText, 
                sucursal, 
                9, 
                null);
        }
    }

    public class TipoRemitoLabelConverter : EnumLabelConverter
    {
        /// <summary>
        /// Values and labels are matched by position, so both arrays must keep the same order and
        /// length.
        /// </summary>
        public static readonly TipoRemito[] Values = 
            new TipoRemito[]
            { 
                TipoRemito.INTERNO, 
                TipoRemito.A_CLIENTE, 
                TipoRemito.CONSIGNACION 
            };
        private static readonly string[] labels = 
            new string[] 
            { 
                MileLio.Commons.Properties.Enums.TipoRemito_INTERNO, 
                MileLio.Commons.Properties.Enums.TipoRemito_A_CLIENTE,
                MileLio.Commons.Properties.Enums.TipoPedido_CONSIGNACION
            };

        public override string[] Labels
        {
            get { return labels; }
        }
    }

    public class RemitoLineaHayStockSuficienteConverter :
        MarkupExtension, IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any exception, such as a value that cannot be converted to double, hides the
            // indicator instead of failing the binding.
            try
            {
                // Expects exactly two bound values, current stock and then quantity to send; any
                // other count hides the indicator.
                if (values == null ||
                    values.Length != 2)
                    return Visibility.Hidden;
                if (values[0] == null ||
                    values[0].ToString() == "{DependencyProperty.UnsetValue}" ||
                    values[1].ToString() == "{DependencyProperty.UnsetValue}")
                    return Visibility.Hidden;
                double? stockActual = values[0] as double?;
                if (stockActual == null)
                    stockActual = System.Convert.ToDouble(values[0]);
                double cantidadEnviar = System.Convert.ToDouble(values[1]);

                return (stockActual >= cantidadEnviar)
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
            catch
            { return Visibility.Hidden; }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
