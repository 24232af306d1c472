/*
 * Runs a product (SKUEmpresa) search window whose criteria live in a separate SKUEmpresaFilter
 * control, captured the first time that control loads. GetFilteredItems passes each search to the
 * filter. Afterwards, SearchExecuted and AfterFilterdItemsSet show or hide grid columns to match
 * the filter's price, stock, image and categorias options, and SearchExecuted publishes the price
 * list's currency symbol. Filter text set before the filter exists is held and applied when it
 * loads. Row buttons open a per-sucursal stock popup, a full-size image viewer, or edit windows
 * for the focused product or SKUEmpresa.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MileLio.Common.BL;
using MileLio.Entities;
using MileLio.Commons.UI.Util;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Utils;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Common.BL.Utils;
using System.Windows.Input;
using MileLio.Common.BL.Model;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class SKUEmpresaSelection : SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>
    {
        /// <summary>
        /// Built once, on the grid's first load, and used by the search handler to toggle the
        /// categorias and proveedor columns.
        /// </summary>
        SKUEmpresaSelectionDataHelper SKUHelper;
        public string MonedaSimbolo{get;set;}
        public bool IsManagerApp { get; set; }
        public List<StockSucursal> LstStockSucursales { get; set; }
        public SKUEmpresaFilter ProductoFilter { get; set; }
        /// <summary>
        /// Se usa para abrir el selector pidiendo las categorias aunque el filtro esta configurado desde el parametro
        /// </summary>
        public bool ForceIncludeCategorias{get;set;}
        /// <summary>
        /// Holds text passed to SetFilterString before the filter control exists.
        /// ProductoFilter_Loaded applies it and then clears it.
        /// </summary>
        public string TextoBuscarAfeterLoaded { get; private set; }

        protected SKUEmpresaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // This runs before InitializeComponent, so XAML bindings see the app type from the
            // start.
            IsManagerApp = (App.ApplicationID == ApplicationID.Manager);
            InitializeComponent();
            AllowEdit = false;
            ShowClearButton = true;
            IsPopupMaximized = true;
            this.IsVisibleChanged += SKUEmpresaSelection_IsVisibleChanged;

            // The grid can raise this more than once, so the null check keeps a single helper. The
            // helper's row lookup casts the item at an index and yields null for items that are
            // not SKUEmpresaSelectionData.
            EntitySelectionControl.GridControlLoaded += (a, b) =>
            {
                if (SKUHelper == null)
                    SKUHelper = new SKUEmpresaSelectionDataHelper(EntitySelectionControl.GridData,
                        idx =>
                        {
                            return SelectionControl.ItemsSource[idx] as SKUEmpresaSelectionData;
                        });

                // Uses the constructor's app argument. The proveedor column is shown only in the
                // Pos app when its parameter allows it.
                if (app.ApplicationID == ApplicationID.Pos && PrincipalBase.SKUFilterAllowFilterByProveedorParam)
                    SKUHelper.SetColumnProveedorVisible();

            };
            
        }

        /// <summary>
        /// Expects ProductoFilter to be set already by ProductoFilter_Loaded. The categorias flag
        /// is re-applied before every search, so a forced window always searches with categorias.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            if (ForceIncludeCategorias)
                ProductoFilter.IncluirCategorias = true;
            return ProductoFilter.ExcecuteSearch(wait);
        }

        public override void AfterFilterdItemsSet()
        {
            base.AfterFilterdItemsSet();
            // Runs after the base handling so that the Thumbnail column follows the image checkbox
            // for each new result set.
            SelectionControl.GridData.Columns["Thumbnail"].Visible = ProductoFilter.IncludeImagenIsCheked;
        }

        public override void ClearFilter()
        {
            if (ProductoFilter != null)
                ProductoFilter.ClearFilter();
            GC.Collect();
        }

        public void SetFilterString(string filterText)
        {
            // Writes straight into the search box once the filter exists; otherwise the text waits
            // for the load handler.
            if (ProductoFilter != null)
                ProductoFilter.TxtBuscarTexto.Text = filterText;
            else
                TextoBuscarAfeterLoaded = filterText;
        }

        private void ProductoFilter_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Loaded can fire again when the control re-enters the visual tree. Only the
                    // first call configures the filter.
                    if (ProductoFilter != null)
                        return;

                    ProductoFilter = (SKUEmpresaFilter)sender;

                    if (App.ApplicationID == ApplicationID.Pos)
                    {
                        // In Pos, the stock-empresa option comes from a parameter, falling back to
                        // the not-selected code. Manager always uses the not-selected code, and
                        // other apps keep the filter's own setting.
                        ProductoFilter.ShowStockEmpresaOption = PrincipalBase.SKUFilterIncludeStockEmpresaByDefaultParam ?? new ParametroValor { Codigo = ParametrosValues.BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL };
                    }
                    if (App.ApplicationID == ApplicationID.Manager)
                    {
                        ProductoFilter.ShowStockEmpresaOption = new ParametroValor { Codigo = ParametrosValues.BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL };
                    }

                    // Runs after the option is assigned, so the option's state reflects the
                    // assigned code.
                    ProductoFilter.SetStockEmpresaOptionState();
                    if (!StringUtils.IsNullOrWhiteSpace(TextoBuscarAfeterLoaded))
                    {
                        ProductoFilter.TxtBuscarTexto.Text = TextoBuscarAfeterLoaded;
                        TextoBuscarAfeterLoaded = null;
                    }
                    if (ForceIncludeCategorias)
                        ProductoFilter.IncluirCategorias = true;
                    // Init comes last, after the pending text and the categorias flag are in
                    // place.
                    ProductoFilter.Init(Facade, new QueryHelper(), App);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Fires both when the window shows and when it hides, and moves focus to the SKU code box
        /// in either case.
        /// </summary>
        private void SKUEmpresaSelection_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (ProductoFilter != null)
                {
                    ProductoFilter.FocusCodigoSKU();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SKUEmpresaSelection_FilterExpandedChanged(object sender, FilterExpandedEventArgs e)
        {
            try
            {
                if (ProductoFilter != null)
                    ProductoFilter.FocusCodigoSKU();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void EntitySelectionControl_SearchExecuted(object sender, EntitySelectionSearchExecutedArgs e)
        {
            try
            {

                var lp = ProductoFilter.ListaPrecios;
                // Reset first so that a search without a price list shows an empty symbol instead
                // of the previous one. The property-changed call then refreshes any bindings to
                // it.
                MonedaSimbolo = "";
                if (lp != null)
                    MonedaSimbolo = lp.Moneda.Simbolo;
                RaisePropertyChanged(this, new Expression<Func<SKUEmpresaSelection, dynamic>>[] { x => x.MonedaSimbolo });

                var gridColPrecio = SelectionControl.GridData.Columns["PrecioIVAInc"];
                var gridColStockSucursal = SelectionControl.GridData.Columns["StockSucursal"];
                var gridColStockEmpresa = SelectionControl.GridData.Columns["StockEmpresa"];

                // Each column's visibility and its entry in the column chooser are set together,
                // so an excluded column cannot be re-added by hand.
                gridColPrecio.Visible = gridColPrecio.ShowInColumnChooser = ProductoFilter.IncluirPrecios;
                gridColStockSucursal.Visible = gridColStockSucursal.ShowInColumnChooser = ProductoFilter.IncluirStock;
                gridColStockEmpresa.Visible = gridColStockEmpresa.ShowInColumnChooser = ProductoFilter.IncluirStockEmpresa;

                // When categorias are included, their columns become available in the chooser. The
                // chooser opens automatically only if categorias are not included by default,
                // which prompts the user to choose columns.
                if (ProductoFilter.IncluirCategorias)
                {
                    SKUHelper.SetCategoriasColumnsColumnChooserVisibility(true);
                    if (!PrincipalBase.SKUFilterIncludeCategoriasByDefaultParam)
                        EntitySelectionControl.GridData.View.ShowColumnChooser();
                }
                else
                {
                    SKUHelper.SetCategoriasColumnsVisibility(false);
                    SKUHelper.SetCategoriasColumnsColumnChooserVisibility(false);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the row under the mouse. A click outside a data row, or on a row without an
            // image, does nothing.
            var rowHandle = SelectionControl.GridData.View.GetRowHandleByMouseEventArgs(e);
            var entitySelectionData = SelectionControl.GridData.GetRow(rowHandle) as SKUEmpresaSelectionData;
            if (entitySelectionData == null) return;
            var imageID = entitySelectionData.IDImagen;
            if (!imageID.HasValue) return;
            // Fetches the full-size image through the Facade rather than using the grid thumbnail,
            // then shows it in a modal viewer.
            var buffer = Facade.GetFullSizeImage(imageID.Value);
            var imageViewer = new Misc.ImageViewer(buffer, null, imageUrl: entitySelectionData.ImageURL);
            imageViewer.ShowDialog();
        }

        public override EntitySelectionData CreateDataFromEntity(MileLio.Commons.Interfaces.ISTEntity entity)
        {
            // The entity is cast with as, so anything that is not a SKUEmpresa arrives as null.
            return new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(entity as SKUEmpresa);
        }

        public ListaPrecio GetListaPrecioUtilizada()
        {
            // Returns whatever price list the filter currently holds, which requires the filter to
            // be loaded.
            return ProductoFilter.ListaPrecios;
        }




        private void StockEmpresa_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh list is built on every click, so rows from an earlier popup never carry
                // over.
                this.LstStockSucursales = new List<StockSucursal>();
                var stockSelData = EntitySelectionControl.GridData.GetFocusedItem<SKUEmpresaSelectionData>();

                Dictionary<long, StockSKUSucursales> dictStocksSucursales = Facade.GetFotoStockOtrasSucursales(new List<EntityID<Producto>> { new EntityID<Producto>(stockSelData.IDProducto) }, null, false, true);

                List<Sucursal> lsSucursales = Facade.GetAllObject<Sucursal>(null,true).ToList();

                // Walks every sucursal and keeps only those with non-zero stock. For example,
                // stocks of 5, 0 and 2 give two popup rows, and the popup opens only if at least
                // one row remains.
                foreach (Sucursal oSuc in lsSucursales)
                {
                    if (dictStocksSucursales.ContainsKey(stockSelData.ID) && dictStocksSucursales[stockSelData.ID].GetStockSucursal(oSuc.IDSucursal) != 0)
                    {
                        StockSucursal oStockSuc = new StockSucursal
                        {
                            Sucursal = oSuc.Nombre,
                            Stock = dictStocksSucursales[stockSelData.ID].GetStockSucursal(oSuc.IDSucursal),
                            Disponible = dictStocksSucursales[stockSelData.ID].GetStockDisponibleSucursal(oSuc.IDSucursal)
                        };
                        LstStockSucursales.Add(oStockSuc);
                    }
                }

                if(LstStockSucursales.Count > 0)
                {
                    ListStocks.ItemsSource = LstStockSucursales;
                    StockPopup.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void CloseStocksPopup(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is cleared as the popup closes, so the next click starts empty.
                this.LstStockSucursales = new List<StockSucursal>();
                StockPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnEditSKUEmpresa_Click(object sender, RoutedEventArgs e)
        {
            using (var wait = WaitCursor())
            {
                var stockSelData = EntitySelectionControl.GridData.GetFocusedItem<SKUEmpresaSelectionData>();
                if (stockSelData == null) return;
                // Opens the configuration by the row's IDProductoEmpresa, not its row ID. With no
                // focused row, the click does nothing.
                var entityID = new EntityID<ProductoEmpresa>(stockSelData.IDProductoEmpresa);
                App.OpenConfiguracionSKUEmpresa(ContainerWindow, entityID, wait);
            }
        }

        private void BtnEditProducto_Click(object sender, RoutedEventArgs e)
        {
            using (var wait = WaitCursor())
            {
                var stockSelData = EntitySelectionControl.GridData.GetFocusedItem<SKUEmpresaSelectionData>();
                if (stockSelData == null) return;
                // Creates a product edit form, loads the focused row's product, and attaches the
                // form to the window that hosts this selector, all under one wait cursor.
                var editWindow = App.NewEditForm<Producto>();
                editWindow.Select<Producto>(stockSelData.IDProducto, wait);
                App.Attach(editWindow, ContainerWindow, wait);
            }
        }

        /// <summary>
        /// One row of the stock popup, holding a sucursal name with its total stock and available
        /// quantity.
        /// </summary>
        public class StockSucursal
        {
            public string Sucursal { get; set; }
            public double Stock { get; set; }
            public double Disponible { get; set; }
            public string StockDisponible
            {
                // Formats with the current culture, so a Disponible of 3.5 shows "Disp: 3.5" or
                // "Disp: 3,5" depending on the culture.
                get { return string.Format("Disp: {0}", Disponible); }
            }
        }

    }
}
