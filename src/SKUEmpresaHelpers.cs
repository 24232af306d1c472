/*
 * Two grid helpers built on SKUHelper fill the values of unbound grid columns, one row at a time,
 * as the grid asks for them. Each CustomUnboundColumnData override calls the delegate given to its
 * constructor with the row's list source index, then chooses the cell value by comparing the
 * column's FieldName against ColumnPrefix plus an EntitiesFields name. SKUEmpresaHelper reads
 * through a full SKUEmpresa entity and its related objects, while SKUEmpresaSelectionDataHelper
 * reads a flat SKUEmpresaSelectionData row and uses the inherited _Temporadas and
 * GetUnidadGestionNombre lookups. Any prefixed column that no field name matches is treated as a
 * product category, using the inherited _Categorias keyed by the column's Tag.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.ValidationRules;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;

namespace MileLio.Commons.UI
{
    /// <summary>
    /// Fills unbound columns from SKUEmpresa entities, following SKU, Temporada, Calidad,
    /// ProductoEmpresa and Producto references for each cell.
    /// </summary>
    public class SKUEmpresaHelper : SKUHelper
    {
        /// <summary>
        /// Receives the grid's list source row index and returns that row's entity; returning null
        /// leaves the cell value unchanged.
        /// </summary>
        public delegate SKUEmpresa GetSKUEmpresaDelegate(int idx);

        private GetSKUEmpresaDelegate _GetSKUEmpresaMethod = null;

        public bool AutoCategorias { get; set; }

        public SKUEmpresaHelper(GridControl grid, GetSKUEmpresaDelegate getSKUEmpresa) :
            this(grid, null, null, getSKUEmpresa)
        {
        }

        /// <summary>
        /// The two-argument constructor passes null for both the category bar item and the bar
        /// manager.
        /// </summary>
        public SKUEmpresaHelper(GridControl grid, BarSubItem showCategories, BarManager barManager, GetSKUEmpresaDelegate getSKUEmpresa) :
            base(grid, showCategories, barManager)
        {
            _GetSKUEmpresaMethod = getSKUEmpresa;
        }

        protected override void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            try
            {
                // Only value reads are handled; when the grid writes an edited unbound value back,
                // nothing is stored.
                if (!e.IsGetData || e.Column == null)
                    return;

                if (_GetSKUEmpresaMethod == null)
                    return;

                // ListSourceRowIndex is the index in the data source, not the visible row handle,
                // so sorting or filtering the grid does not change which entity is returned.
                SKUEmpresa skuEmpresa = _GetSKUEmpresaMethod(e.ListSourceRowIndex);

                if (skuEmpresa != null)
                {
                    // Columns whose Name lacks the inherited prefix are skipped, and their e.Value
                    // stays as the grid set it.
                    if (e.Column.Name.StartsWith(ColumnPrefix))
                    {
                        // Stays null, shown as an empty cell, when the matching branch finds no
                        // related object.
                        object val = null;

                        if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Talle)
                        {
                            var talle = skuEmpresa.SKU.Talle;

                            if (talle != null)
                                val = talle;
                        }
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Calidad)
                        {
                            // A missing Calidad gives an empty string here, while the other
                            // branches leave null.
                            val = skuEmpresa.Calidad != null ? skuEmpresa.Calidad.Nombre : "";
                        }
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Temporada)
                        {
                            var temporada = skuEmpresa.SKU.Temporada;

                            if (temporada != null)
                                val = temporada.Nombre;
                        }
                        else if (e.Column.FieldName == "SKUHelper_Temporada Cod.")
                        {
                            // This column is matched by a literal field name rather than
                            // ColumnPrefix plus a constant, so changing ColumnPrefix does not move
                            // it.
                            var temporada = skuEmpresa.SKU.Temporada;

                            if (temporada != null)
                                val = temporada.Codigo;
                        }
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Proveedor)
                        {
                            // The null-conditional chain yields null when either the
                            // ProductoEmpresa or its Proveedor is missing.
                            val = skuEmpresa.ProductoEmpresa?.Proveedor?.Nombre;
                        }
                        else if (e.Column.FieldName == "SKUHelper_EsSaldo")
                            val = skuEmpresa.EsSaldo;
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_Importado)
                            val = skuEmpresa.ProductoEmpresa?.Importado;
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_TagOn)
                            val = skuEmpresa.ProductoEmpresa?.TagOn;
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.SKU_Bloqueado)
                            val = skuEmpresa.EstadoSKU == EstadoSKU.Inactivo;
                        else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_UnidadGestion)
                        {
                            // Each link is null-checked, and "N/A" is shown when any of them is
                            // missing, unlike the blank cell the other branches leave.
                            if (skuEmpresa.SKU != null && skuEmpresa.SKU.Producto != null && skuEmpresa.SKU.Producto.UnidadGestion != null)
                                val = skuEmpresa.SKU.Producto.UnidadGestion.Nombre;
                            else
                                val = "N/A";
                        }
                        else //Atributos
                        {
                            CategoriaProducto prod = null;

                            // The unboxing cast needs the column Tag to hold a boxed long. A null
                            // Tag or a Tag of another type throws, and an ID not found in
                            // _Categorias leaves the cell null.
                            _Categorias.TryGetValue((long)e.Column.Tag, out prod);

                            if (prod != null)
                            {
                                // The category value is resolved through the entity itself from
                                // the CategoriaProducto found for this column.
                                var cpe = skuEmpresa.GetValorCategoria(prod);
                                if (cpe != null)
                                    val = cpe.Valor;
                            }
                        }

                        e.Value = val;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Fills the same unbound columns as SKUEmpresaHelper, but from flat SKUEmpresaSelectionData
    /// rows, using the inherited lookups where a row holds only an ID.
    /// </summary>
    public class SKUEmpresaSelectionDataHelper : SKUHelper
    {

        /// <summary>
        /// Called with the list source row index; a null result leaves the cell untouched.
        /// </summary>
        public delegate SKUEmpresaSelectionData GetSKUEmpresaSeelctionDataDelegate(int idx);

        private GetSKUEmpresaSeelctionDataDelegate _GetSKUEmpresaMethod = null;

        public bool AutoCategorias { get; set; }

        /// <summary>
        /// When true, cells are filled from product-level data, so the size column is emptied and
        /// hidden.
        /// </summary>
        private bool _soloDatosProducto = false;

        public bool SoloDatosProducto
        {
            get { return _soloDatosProducto; }
            set
            {
                _soloDatosProducto = value;

                // Hides the inherited size column and removes it from the column chooser together,
                // so the user cannot bring it back while product-only mode is on.
                TalleColumn.Visible =
                TalleColumn.ShowInColumnChooser = !_soloDatosProducto;
            }
        }

        public SKUEmpresaSelectionDataHelper(GridControl grid, GetSKUEmpresaSeelctionDataDelegate getSKUEmpresaSelectionData) :
            this(grid, null, null, getSKUEmpresaSelectionData)
        {
        }

        public SKUEmpresaSelectionDataHelper(GridControl grid, BarSubItem showCategories, BarManager barManager, GetSKUEmpresaSeelctionDataDelegate getSKUEmpresaSelectionData) :
            base(grid, showCategories, barManager)
        {
            _GetSKUEmpresaMethod = getSKUEmpresaSelectionData;
        }

        protected override void CustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            if (!e.IsGetData || e.Column == null)
                return;

            if (_GetSKUEmpresaMethod == null)
                return;

            SKUEmpresaSelectionData skuEmpresaSelectionData = _GetSKUEmpresaMethod(e.ListSourceRowIndex);

            if (skuEmpresaSelectionData != null)
            {
                if (e.Column.Name.StartsWith(ColumnPrefix))
                {
                    object val = null;

                    if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Talle)
                        val = SoloDatosProducto ? null : skuEmpresaSelectionData.Talle;
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Calidad)
                        val = skuEmpresaSelectionData.Calidad;
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Temporada)
                        val = skuEmpresaSelectionData.TemporadaNombre;
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_Proveedor)
                        val = skuEmpresaSelectionData.Proveedor;
                    else if (e.Column.FieldName == "SKUHelper_Temporada Cod.")
                    {
                        // The season code is not held on the row, so it is read from the inherited
                        // _Temporadas by ID; a row with no season ID gets an empty cell.
                        if (skuEmpresaSelectionData.IDTemporada.HasValue)
                            val = _Temporadas[skuEmpresaSelectionData.IDTemporada.Value].Codigo;
                        else
                            val = null;
                    }
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_Importado)
                        val = skuEmpresaSelectionData.Importado;
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Property_TagOn)
                        val = skuEmpresaSelectionData.TagOn;
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.SKU_Bloqueado)
                        val = skuEmpresaSelectionData.EstadoSKU == EstadoSKU.Inactivo;
                    else if (e.Column.FieldName == "SKUHelper_EsSaldo")
                    {
                        if (SoloDatosProducto && skuEmpresaSelectionData.SaldoANivelProducto)
                        {
                            val = skuEmpresaSelectionData.EsSaldo;
                        }
                        else
                            val = skuEmpresaSelectionData.EsSaldo;
                    }
                    else if (e.Column.FieldName == ColumnPrefix + EntitiesFields.Entity_UnidadGestion)
                    {
                        // A blank or whitespace name falls back to a lookup by ID. For example, a
                        // name of "  " with IDUnidadGestion null calls GetUnidadGestionNombre(0).
                        if (StringUtils.IsNullOrWhiteSpace(skuEmpresaSelectionData.UnidadGestionNombre))
                            val = GetUnidadGestionNombre(skuEmpresaSelectionData.IDUnidadGestion.GetValueOrDefault());
                        else
                            val = skuEmpresaSelectionData.UnidadGestionNombre;
                    }
                    else //Atributos
                    {
                        CategoriaProducto prod = null;

                        // Same Tag rule as in SKUEmpresaHelper: the Tag must hold a boxed long
                        // category ID, and an unknown ID leaves the cell null.
                        _Categorias.TryGetValue((long)e.Column.Tag, out prod);

                        if (prod != null)
                        {
                            // Looked up by category ID, with the product-only flag passed along so
                            // the row can choose which level of value to return.
                            var cpe = skuEmpresaSelectionData.GetValorCategoria(prod.ID, SoloDatosProducto);
                            if (cpe != null)
                                val = cpe.Valor;
                        }
                    }

                    e.Value = val;
                }
            }
        }
    }
}
