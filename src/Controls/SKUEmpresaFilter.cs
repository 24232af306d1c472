/*
 * Builds the SKU search filter as a grid of labelled editors plus a row of option checks, and
 * turns its state into a ProductoFilterParam and the extra arguments of the facade's SKU query.
 * Init must run first: it stores the facade, query context and app, and fills the management-unit
 * and price-list combos that GetFilter, GetFilterAsString and ExcecuteSearch read. The checks
 * choose what the query adds to each row: categories, prices of the chosen list, and stock of the
 * session branch. The company stock check stays as created until SetStockEmpresaOptionState shows
 * or hides it, and each change of the management unit is passed on through UnidadGestionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// The filter of the SKU searches: a SKU code, a text searched in every field, a management
    /// unit, and what the rows carry (categories, prices of a list, stock, image). Init must run
    /// before a search.
    /// </summary>
    public class SKUEmpresaFilter : UserControl
    {
        private readonly TextEdit _txtCodigoSKU;
        private readonly ComboBoxEdit _cmbUnidadGestion;
        private readonly ComboBoxEdit _cmbListaPrecio;
        private readonly CheckEdit _chkCategorias;
        private readonly CheckEdit _chkPrecios;
        private readonly CheckEdit _chkStock;
        private readonly CheckEdit _chkStockEmpresa;
        private readonly CheckEdit _chkImagen;
        /// <summary>
        /// Set only by Init; ExcecuteSearch calls through it, so Init must run before any search.
        /// </summary>
        private CommonFacade _facade;
        private QueryHelper _queryHelper;
        /// <summary>
        /// May stay null; ExcecuteSearch then searches without branch stock.
        /// </summary>
        private IIPointApp _app;

        public event EventHandler<UnidadGestionChangedEventArgs> UnidadGestionChanged;

        public SKUEmpresaFilter()
        {
            _txtCodigoSKU = new TextEdit() { Margin = new Thickness(4) };
            TxtBuscarTexto = new TextEdit() { Margin = new Thickness(4) };
            _cmbUnidadGestion = new ComboBoxEdit() { Margin = new Thickness(4), DisplayMember = "Nombre" };
            // The handler relays each change of the selected unit to UnidadGestionChanged
            // subscribers.
            _cmbUnidadGestion.SelectedIndexChanged += CmbUnidadGestion_SelectedIndexChanged;
            _cmbListaPrecio = new ComboBoxEdit() { Margin = new Thickness(4), DisplayMember = "Nombre" };
            // Only the categories check starts from an application default; the other checks start
            // unchecked.
            _chkCategorias = new CheckEdit() { Margin = new Thickness(4), Content = "Categorías", IsChecked = PrincipalBase.SKUFilterIncludeCategoriasByDefaultParam };
            _chkPrecios = new CheckEdit() { Margin = new Thickness(4), Content = "Precios" };
            _chkStock = new CheckEdit() { Margin = new Thickness(4), Content = "Stock de la sucursal" };
            _chkStockEmpresa = new CheckEdit() { Margin = new Thickness(4), Content = "Stock de la empresa" };
            _chkImagen = new CheckEdit() { Margin = new Thickness(4), Content = "Imagen" };

            StackPanel checks = new StackPanel() { Orientation = Orientation.Horizontal };
            checks.Children.Add(_chkCategorias);
            checks.Children.Add(_chkPrecios);
            checks.Children.Add(_chkStock);
            checks.Children.Add(_chkStockEmpresa);
            checks.Children.Add(_chkImagen);

            Grid grid = FilterLayout.CreateGrid();
            FilterLayout.AddRow(grid, "Código", _txtCodigoSKU);
            FilterLayout.AddRow(grid, "Buscar", TxtBuscarTexto);
            FilterLayout.AddRow(grid, "Unidad de gestión", _cmbUnidadGestion);
            FilterLayout.AddRow(grid, "Lista de precios", _cmbListaPrecio);
            FilterLayout.AddRow(grid, null, checks);
            Content = grid;
        }

        /// <summary>
        /// The text searched in every field of the product and the SKU.
        /// </summary>
        public TextEdit TxtBuscarTexto { get; private set; }

        public bool IncluirCategorias
        {
            get { return _chkCategorias.IsChecked == true; }
            set { _chkCategorias.IsChecked = value; }
        }

        /// <summary>
        /// True only when a price list is chosen as well.
        /// </summary>
        public bool IncluirPrecios
        {
            // Requiring a chosen list keeps ExcecuteSearch from reading the ID of a null list and
            // GetFilterAsString from reading a null list's name; prices checked with no list
            // counts as false.
            get { return _chkPrecios.IsChecked == true && ListaPrecios != null; }
        }

        public bool IncluirStock
        {
            get { return _chkStock.IsChecked == true; }
        }

        public bool IncluirStockEmpresa
        {
            // A hidden option counts as unchecked whatever its IsChecked holds.
            get { return _chkStockEmpresa.Visibility == Visibility.Visible && _chkStockEmpresa.IsChecked == true; }
        }

        public bool IncludeImagenIsCheked
        {
            get { return _chkImagen.IsChecked == true; }
        }

        /// <summary>
        /// The price list whose prices the rows carry; null when none is chosen.
        /// </summary>
        public ListaPrecio ListaPrecios
        {
            get { return _cmbListaPrecio.SelectedItem as ListaPrecio; }
        }

        /// <summary>
        /// How the company stock option is offered; SetStockEmpresaOptionState applies it. Null
        /// hides the option.
        /// </summary>
        public ParametroValor ShowStockEmpresaOption { get; set; }

        public void SetStockEmpresaOptionState()
        {
            if (ShowStockEmpresaOption == null)
            {
                // Unchecked as well as collapsed, so no hidden choice stays set.
                _chkStockEmpresa.IsChecked = false;
                _chkStockEmpresa.Visibility = Visibility.Collapsed;
                return;
            }

            _chkStockEmpresa.Visibility = Visibility.Visible;
            // Shown, it starts checked for every Codigo except
            // BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL, which shows it unchecked.
            _chkStockEmpresa.IsChecked = ShowStockEmpresaOption.Codigo != ParametrosValues.BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL;
        }

        /// <summary>
        /// The management units offered are the session's enabled ones, and the price lists the
        /// active ones.
        /// </summary>
        public void Init(CommonFacade facade, QueryHelper queryHelper, IIPointApp app)
        {
            _facade = facade;
            _queryHelper = queryHelper;
            _app = app;
            _cmbUnidadGestion.ItemsSource = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            // Only the active price lists are offered, each loaded with its Moneda and ordered by
            // Nombre.
            _cmbListaPrecio.ItemsSource = facade.GetAllObject<ListaPrecio>(queryHelper, true, x => x.Moneda)
                .Where(x => x.Activa).OrderBy(x => x.Nombre).ToList();
        }

        public void FocusCodigoSKU()
        {
            _txtCodigoSKU.Focus();
        }

        public ProductoFilterParam GetFilter()
        {
            // Trimmed input that ends up empty becomes null rather than an empty string: "  A1 "
            // gives "A1", "   " gives null.
            string codigo = StringUtils.ToStringOrEmpty(_txtCodigoSKU.EditValue).Trim();
            string texto = StringUtils.ToStringOrEmpty(TxtBuscarTexto.EditValue).Trim();
            // Categories, prices and stock are not part of this parameter; ExcecuteSearch passes
            // them to the query separately.
            return new ProductoFilterParam()
            {
                CodigoBarraSKU = codigo.Length > 0 ? codigo : null,
                BusquedaTodosLosCampos = texto.Length > 0 ? texto : null,
                UnidadGestion = _cmbUnidadGestion.SelectedItem as UnidadGestion,
                IncluirImagen = IncludeImagenIsCheked
            };
        }

        /// <summary>
        /// The filter in words, for the header of a printout.
        /// </summary>
        public string GetFilterAsString()
        {
            // Only criteria that are set appear, in fixed order, joined by "; ": code "A1" with
            // unit "Ropa" gives "Código: A1; Unidad de gestión: Ropa", and an empty filter gives
            // an empty string.
            List<string> partes = new List<string>();
            string codigo = StringUtils.ToStringOrEmpty(_txtCodigoSKU.EditValue).Trim();
            string texto = StringUtils.ToStringOrEmpty(TxtBuscarTexto.EditValue).Trim();
            UnidadGestion unidad = _cmbUnidadGestion.SelectedItem as UnidadGestion;
            if (codigo.Length > 0)
                partes.Add("Código: " + codigo);
            if (texto.Length > 0)
                partes.Add("Buscar: " + texto);
            if (unidad != null)
                partes.Add("Unidad de gestión: " + unidad.Nombre);
            // The price list appears only when the prices check is on and a list is chosen.
            if (IncluirPrecios)
                partes.Add("Lista de precios: " + ListaPrecios.Nombre);
            return string.Join("; ", partes);
        }

        /// <summary>
        /// Stock is that of the session branch.
        /// </summary>
        public List<EntitySelectionData> ExcecuteSearch(WaitCursorHelper wait)
        {
            EntityID<Sucursal> sucursalStock = null;
            // Branch stock is asked for only when its check is on and the app, its session and the
            // session branch all exist; otherwise sucursalStock stays null.
            if (IncluirStock && _app != null && _app.SessionManager != null && _app.SessionManager.Sucursal != null)
                sucursalStock = _app.SessionManager.Sucursal.GetEntityID();

            // Besides the filter, the query gets the enabled qualities and management units from
            // PrincipalBase, the categories and prices flags, and the price list's ID only when
            // prices are included.
            List<SKUEmpresaSelectionData> skus = _facade.GetSKUsEmpresaByFilter(GetFilter(),
                PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas,
                IncluirCategorias, IncluirPrecios, IncluirPrecios ? ListaPrecios.GetEntityID() : null,
                sucursalStock: sucursalStock, QHelper: _queryHelper);
            // Rows keep the order the query returns them in.
            return skus.Cast<EntitySelectionData>().ToList();
        }

        /// <summary>
        /// The option checks and the price list are left as they are.
        /// </summary>
        public void ClearFilter()
        {
            _txtCodigoSKU.EditValue = null;
            TxtBuscarTexto.EditValue = null;
            _cmbUnidadGestion.SelectedItem = null;
        }

        private void CmbUnidadGestion_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // A subscriber's exception is caught here and reported through ExceptionHandler, so it
            // does not escape the combo's event.
            try
            {
                if (UnidadGestionChanged != null)
                    UnidadGestionChanged(this, new UnidadGestionChangedEventArgs() { NewValue = _cmbUnidadGestion.SelectedItem as UnidadGestion });
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
