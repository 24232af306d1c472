using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// The filter of the product searches: a product code, a text searched in every field, a
    /// management unit and whether rows carry the product's image. Init must run before a search.
    /// </summary>
    public class ProductoFilter : UserControl
    {
        private readonly TextEdit _txtBuscar;
        private readonly CheckEdit _chkImagen;
        private CommonFacade _facade;

        public ProductoFilter()
        {
            CmbCodigoProducto = new TextEdit() { Margin = new Thickness(4) };
            _txtBuscar = new TextEdit() { Margin = new Thickness(4) };
            cmbUnidadGestion = new ComboBoxTree() { Margin = new Thickness(4), DisplayMemberPath = "Nombre" };
            _chkImagen = new CheckEdit() { Margin = new Thickness(4), Content = "Incluir imagen" };

            Grid grid = FilterLayout.CreateGrid();
            FilterLayout.AddRow(grid, "Código", CmbCodigoProducto);
            FilterLayout.AddRow(grid, "Buscar", _txtBuscar);
            FilterLayout.AddRow(grid, "Unidad de gestión", cmbUnidadGestion);
            FilterLayout.AddRow(grid, null, _chkImagen);
            Content = grid;
        }

        public TextEdit CmbCodigoProducto { get; private set; }

        public ComboBoxTree cmbUnidadGestion { get; private set; }

        /// <summary>
        /// The context the searches use; null makes each search open its own.
        /// </summary>
        public QueryHelper _QueryHelper { get; set; }

        public bool IncludeImagenIsCheked
        {
            get { return _chkImagen.IsChecked == true; }
        }

        /// <summary>
        /// The management units offered are the session's enabled ones.
        /// </summary>
        public void Init(CommonFacade facade, QueryHelper queryHelper)
        {
            _facade = facade;
            _QueryHelper = queryHelper;
            cmbUnidadGestion.ItemsSource = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
        }

        public ProductoFilterParam GetFilter()
        {
            string codigo = StringUtils.ToStringOrEmpty(CmbCodigoProducto.EditValue).Trim();
            string texto = StringUtils.ToStringOrEmpty(_txtBuscar.EditValue).Trim();
            return new ProductoFilterParam()
            {
                CodigosInternoProducto = codigo.Length > 0 ? new List<string>() { codigo } : null,
                BusquedaTodosLosCampos = texto.Length > 0 ? texto : null,
                UnidadGestion = cmbUnidadGestion.SelectedItem as UnidadGestion,
                IncluirImagen = IncludeImagenIsCheked
            };
        }

        /// <summary>
        /// One row per company product that has a SKU matching the filter, in code order.
        /// </summary>
        public List<EntitySelectionData> ExcecuteSearch(WaitCursorHelper wait)
        {
            List<SKUEmpresaSelectionData> skus = _facade.GetSKUsEmpresaByFilter(GetFilter(), null, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, QHelper: _QueryHelper);

            List<ProductoEmpresaSelectionData> result = new List<ProductoEmpresaSelectionData>();
            foreach (long idProductoEmpresa in skus.Select(x => x.IDProductoEmpresa).Where(x => x != 0).Distinct())
            {
                ProductoEmpresa productoEmpresa = _facade.GetObjectByID<ProductoEmpresa>(idProductoEmpresa, _QueryHelper, true,
                    x => x.Producto.TipoProducto, x => x.Producto.UnidadGestion, x => x.Producto.Temporada,
                    x => x.Producto.ImagenPrincipal, x => x.Empresa, x => x.SKUsEmpresa);
                ProductoEmpresaSelectionData row = ProductoEmpresaSelection.CreateSelectionData(productoEmpresa, null);
                if (row == null)
                    continue;
                if (!IncludeImagenIsCheked)
                    row.Thumbnail = null;
                result.Add(row);
            }
            return result.OrderBy(x => x.CodigoInterno).Cast<EntitySelectionData>().ToList();
        }

        /// <summary>
        /// Empties the filter; with clearUnidadGestion the management unit too.
        /// </summary>
        public void ClearFilter(bool clearUnidadGestion = true)
        {
            CmbCodigoProducto.EditValue = null;
            _txtBuscar.EditValue = null;
            if (clearUnidadGestion)
                cmbUnidadGestion.SelectedItem = null;
        }
    }
}
