/*
 * Fills a grid's unbound columns from per-row selection data that a caller-supplied delegate
 * returns, not from the bound list. The base helper holds the grid, the column prefix, the size
 * column and the category map. The override passes each row's list-source index to the delegate
 * and copies one field of the returned object into the requested cell.
 */
using System;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using System.Windows.Forms;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using System.Windows;
using MileLio.Entities;
using MileLio.Commons.Properties;


namespace MileLio.Commons.UI
{
    public class MovimientoStockSelectionDataHelper : SKUHelper
    {
        /// <summary>
        /// Called once per requested cell with the row's index in the underlying list. Returning
        /// null leaves the cell untouched.
        /// </summary>
        public delegate MovimientoStockSelectionData GetMovimientoStockSelectionDataDelegate(int idx);

        private GetMovimientoStockSelectionDataDelegate _GetMovimientoStockMethod;

        /// <summary>
        /// Passes null for the category menu and bar manager to the base.
        /// </summary>
        public MovimientoStockSelectionDataHelper(GridControl grid, GetMovimientoStockSelectionDataDelegate getMovimientoStockSelectionData)
            : this(grid, null, null, getMovimientoStockSelectionData)
        {
        }

        public MovimientoStockSelectionDataHelper(GridControl grid, BarSubItem showCategories, BarManager barManager,
           GetMovimientoStockSelectionDataDelegate getMovimientoStockSelectionData)
            : base(grid, showCategories, barManager)
        {
            _GetMovimientoStockMethod = getMovimientoStockSelectionData;
        }

        protected override void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            // Only fetch requests are served, so set-data requests leave e unchanged.
            if (!e.IsGetData || e.Column == null) return;

            if (_GetMovimientoStockMethod == null) return;
            MovimientoStockSelectionData movSelectionData = _GetMovimientoStockMethod(e.ListSourceRowIndex);

            if (movSelectionData == null) return;
            // Columns whose names lack the helper's prefix keep whatever value another handler
            // gave them.
            if (!e.Column.Name.StartsWith(ColumnPrefix)) return;

            object value = null;

            // The size column is matched by identity and the rest by field name. Several of them
            // always show the literal "N/A".
            if (e.Column == TalleColumn)
                value = movSelectionData.Talle;
            else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Calidad)
                value = movSelectionData.CalidadSKU;
            else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Temporada)
                value = "N/A";
            else if (e.Column.FieldName == "SKUHelper_EsSaldo")
                value = movSelectionData.EsSaldoSKU;
            else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_Importado)
                value = "N/A";
            else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_TagOn)
                value = "N/A";
            else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_UnidadGestion)
                value = "N/A";
            else
            {
                // Any other prefixed column is read as a category column. Its Tag must hold a
                // boxed long key, and an unknown key or missing value gives null.
                CategoriaProducto categoria = null;
                _Categorias.TryGetValue((long)e.Column.Tag, out categoria);
                if (categoria != null)
                {
                    TuplaCategoriaValor cv = movSelectionData.GetValorCategoria(categoria.ID);
                    if (cv != null)
                       value = cv.Valor;
                }
            }

            // Every prefixed column reaches this line, so an unmatched cell is set to null.
            e.Value = value;
        }

    }
}
