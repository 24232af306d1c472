/*
 * Queries stock per SKU for a branch (Sucursal) or a single deposit, optionally at a chosen date
 * and with prices from a price list, and shows the rows in a grid. The constructor loads the
 * branches, picks the session's branch and fills the deposit combo before any query runs.
 * BtnConsultar_Click does the main work: it reads the SKU filter, picks one of three stock queries
 * from the Deposito and ChkStockFecha state, attaches SKU data to the rows and, if asked,
 * collapses them to one row per product and quality. The query leaves its results in StockSKUs,
 * ShowReservadoColumn, ShowPedidoColumn and agruparPorProducto. ChangeColumnsVisibility, the row
 * filter, the report and the label printing all read that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Entities;
using System.Windows.Controls;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Common.BL.Utils;
using MileLio.Reports.ListadosOperativos;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Reports.ListadosOperativos.Adapters;
using MileLio.Commons.UI.Interfaces;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.ParamObjects;
using DevExpress.Xpf.Bars;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.Exceptions;
using MileLio.Common.BL;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Interaction logic for ConsultaGeneralStock.xaml
    /// </summary>
    public partial class ConsultaGeneralStock : CasoUso
    {
        /// <summary>
        /// Column helper for the grid; its delegate reads StockSKUs[idx] at call time, so it always
        /// sees the list assigned by the latest query.
        /// </summary>
        private SKUEmpresaSelectionDataHelper _SKUHelper;
        public Entities.Sucursal Sucursal { get; set; }
        public Deposito Deposito { get; set; }
        /// <summary>
        /// Starts true; passed to every stock query and also used by GridData_CustomRowFilter to
        /// hide rows whose quantities are all zero.
        /// </summary>
        public bool ShowWithStock { get; set; }
        /// <summary>
        /// Prices are requested and price columns shown only when this is true and
        /// ListaPrecioSelection is not null.
        /// </summary>
        public bool ShowPrice { get; set; }        
        /// <summary>
        /// Null until the first query; each query replaces the whole list, with grouped rows when
        /// grouping by product.
        /// </summary>
        public List<ConsultaStock> StockSKUs { get; set; }
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Starts at the current time; used only when ChkStockFecha is checked.
        /// </summary>
        public DateTime FechaStock { get; set; }        
        
        /// <summary>
        /// Price list whose ID is passed to the SKU lookups; null hides the price columns and
        /// empties the currency text.
        /// </summary>
        private ListaPrecioSelectionData ListaPrecioSelection;
        /// <summary>
        /// Copied from the radio button only when a query runs, since its Selected/Unselected
        /// handlers are empty; GridData_Loaded therefore follows the mode of the last query.
        /// </summary>
        private bool agruparPorProducto { get; set; }

        public ConsultaGeneralStock(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            ShowWithStock = true;            
            // Branches are loaded once with the Empresa and Depositos expressions;
            // CmbSucursales_SelectedIndexChanged later reads Depositos from these same objects.
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true
                , x => x.Empresa, x => x.Depositos);
            // Single throws unless exactly one loaded branch has the session branch's ID; without
            // a session branch the first one is used, or null if none were loaded.
            if (App.SessionManager.Sucursal != null)
                Sucursal = Sucursales.Single(x => x.ID == App.SessionManager.Sucursal.ID);
            else
                Sucursal = Sucursales.FirstOrDefault();
            // Sucursal, Sucursales and FechaStock are plain properties with no change
            // notification, so they are set before InitializeComponent creates the bindings.
            FechaStock = DateTime.Now;
            InitializeComponent();
            // GridData, showCategories and BarManager exist only after InitializeComponent, so
            // grid setup and the helper come after it.
            SetManinGridForCasosUsoGridView(GridData);
            _SKUHelper = new SKUEmpresaSelectionDataHelper(GridData, showCategories, BarManager, idx=>StockSKUs[idx].SKUEmpresaData);            
            // In the Valijas application the price list panel is hidden and the branch cannot be
            // changed.
            if (app.ApplicationID == Utils.ApplicationID.Valijas)
            {
                SpListaPrecio.Visibility = Visibility.Collapsed;
                CmbSucursales.IsEnabled = false;
            }
            // Called by hand to fill the deposit combo for the initial branch; the handler ignores
            // its arguments, so a null event argument is fine.
            CmbSucursales_SelectedIndexChanged(CmbSucursales, null);
            SKUFilterControl.Init(Facade, _QueryHelper, App);
            // Subscribed after Init so the filter control is ready before unit changes are
            // reported.
            SKUFilterControl.UnidadGestionChanged += SKUFilterControl_UnidadGestionChanged;
        }

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get { return null; }
        }

        #region eventhandlers
        /// <summary>
        /// Set by each query; ChangeColumnsVisibility shows the reserved column from this value.
        /// </summary>
        public bool ShowReservadoColumn
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by each query; shown only for branch-level queries on current stock.
        /// </summary>
        public bool ShowPedidoColumn
        {
            get;
            private set;
        }

        /// <summary>
        /// Also called directly with null arguments at the end of each query. Grouped rows stand
        /// for a product and quality, so the size and EsSaldo columns are hidden then, while
        /// quality stays visible because it is part of the group key.
        /// </summary>
        private void GridData_Loaded(object sender, RoutedEventArgs e)
        {
            _SKUHelper.CalidadColumn.Visible = true;
            if (agruparPorProducto)
            {
                _SKUHelper.EsSaldoColumn.Visible = false;
                _SKUHelper.TalleColumn.Visible = false;
            }
            else
            {
                _SKUHelper.EsSaldoColumn.Visible = true;
                _SKUHelper.TalleColumn.Visible = true;
            }
        }

        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // HandleSearch runs the delegate with the wait cursor; the outer catch hands any
                // exception to the shared handler.
                using (WaitCursorHelper wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(this.GridData, wait, delegate (WaitCursorHelper waitCursor)
                    {
                        GC.Collect();
                        // The grouping choice is captured here and kept for GridData_Loaded and
                        // the grouping step below.
                        agruparPorProducto = RbAgruparPorPrducto.IsSelected;
                        var filtro = SKUFilterControl.GetFilter();
                        bool incluirPrecios = ShowPrice && ListaPrecioSelection != null;
                        List<SKUEmpresaSelectionData> skusEmpresa = null;                        
                        // With an empty filter no SKU list is fetched and null goes to the stock
                        // query; the block after the query then loads SKU data only for the rows
                        // it returned.
                        if (!filtro.IsEmpty())
                            skusEmpresa =
                                    Facade.GetSKUsEmpresaByFilter(filtro, null
                                    , BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll, SKUFilterControl.IncluirCategorias, incluirPrecios
                                    , ListaPrecioSelection.GetSelectionEntityID(), false, null, _QueryHelper, false);

                        // Grouped rows mix several SKUs, so the SKU code and name columns are
                        // hidden and kept out of the column chooser.
                        ColSKUCod.ShowInColumnChooser = ColSKUCod.Visible = !agruparPorProducto;
                        ColSKUFullNombre.ShowInColumnChooser = ColSKUFullNombre.Visible = !agruparPorProducto;

                        _SKUHelper.SoloDatosProducto = agruparPorProducto;
                        // Three cases: deposit with date uses GetStockRealAFecha and hides both
                        // columns; deposit without date hides only pedido; no deposit queries the
                        // branch and hides both columns only when a date is set.
                        ShowReservadoColumn = true;
                        ShowPedidoColumn = true;
                        if (Deposito != null)
                        {
                            ShowPedidoColumn = false;
                            if (ChkStockFecha.IsChecked.GetValueOrDefault())
                            {
                                ShowReservadoColumn = false;
                                StockSKUs = Facade.GetStockRealAFecha(skusEmpresa, Deposito.GetEntityID(), FechaStock, ShowWithStock, _QueryHelper);
                            }
                            else
                            {
                                StockSKUs = Facade.GetConsultaStockSKUEmpresaEnDeposito(skusEmpresa, Deposito.ID, true, ShowWithStock, _QueryHelper);
                            }
                        }
                        else
                        {
                            //si es stock al dia no se pueden ver los reservados
                            if (ChkStockFecha.IsChecked.GetValueOrDefault())
                            {
                                ShowPedidoColumn = false;
                                ShowReservadoColumn = false;
                            }
                            // The branch-level query needs a branch; the BusinessException ends
                            // the search with an error message.
                            if (Sucursal == null)
                                throw new BusinessException("!!! Debe seleccionar la Sucursal", ExceptionType.Error);
                            // FechaStock is passed only when the date box is not unchecked, and
                            // the checked state is passed as a flag as well.
                            StockSKUs = Facade.GetConsultaStockSKUsEmpresa(skusEmpresa, new List<long>() { Sucursal.ID }, true
                                , null, ChkStockFecha.IsChecked == false ? default(DateTime?) : FechaStock
                                , ShowWithStock, ChkStockFecha.IsChecked.GetValueOrDefault(), _QueryHelper);
                        }
                        //Si skusEmpresa es null, hay que buscarlos para poder filtrarlos
                        if (skusEmpresa == null)
                        {
                            // Distinct IDs keep the lookup small; with no rows returned nothing is
                            // looked up and StockSKUs stays as returned.
                            var ids = StockSKUs.Select(x => x.IDSkuEmpresa).Distinct().ToList<long>();
                            if (ids.Any())
                            {
                                var f = new ProductoFilterParam(ids);
                                //recuperar precios en caso de que se pidan
                                var sk = Facade.GetSKUsEmpresaByFilter(f, null
                                    , BaseWindows.PrincipalBase.SKUFilterUnidadesGestionAll, SKUFilterControl.IncluirCategorias, incluirPrecios
                                    , ListaPrecioSelection.GetSelectionEntityID(), false, null, _QueryHelper, false);
                                //pasar lista a diccionario
                                var dictskusEmpresa = sk.ToDictionary(x => x.ID);
                                StockSKUs.ForEach(x => x.SKUEmpresaData = dictskusEmpresa[x.IDSkuEmpresa]);
                            }
                        }
                        // En el caso de querer agrupar por producto, dejar solo una fila por grupo de producto
                        if (agruparPorProducto)
                        {
                            // Groups by product and quality, keeping the first row's SKU data,
                            // branch and deposit and summing only CantDeposito. Example: rows for
                            // product 10, quality 1 with 3 and 5 units become one row with 8.
                            var consultastock = StockSKUs.GroupBy(r => new { r.SKUEmpresaData.IDProducto, r.SKUEmpresaData.IDCalidad }).Select(g => new ConsultaStock
                            {
                                SKUEmpresaData = g.First().SKUEmpresaData,
                                Sucursal = g.First().Sucursal,
                                Deposito = g.First().Deposito,
                                CantDeposito = g.Sum(x => x.CantDeposito)
                            }).ToList();                            
                            StockSKUs = consultastock;
                        }
                        // The grid is bound to these properties and needs the notifications to
                        // pick up the new list and column flag.
                        this.RaisePropertyChanged(this, x => x.StockSKUs);
                        this.RaisePropertyChanged(this, x => x.ShowReservadoColumn);
                        // Column visibility depends on the flags this query just set, so it is
                        // applied after them.
                        ChangeColumnsVisibility();
                        GridData_Loaded(null, null);
                    });
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }
        
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // Clears the price list, the SKU filter and the grid filter text; the rows already
                // in StockSKUs stay until the next query.
                ListaPrecioSelection = null;
                SelListaPrecio.Entity = null;                
                SKUFilterControl.ClearFilter();
                GridData.FilterString = null;
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SelListaPrecio_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                // A query is repeated only when a different, non-null list is chosen while rows
                // are shown; clearing the list only updates the columns.
                var needsUpdate = false;
                var nuevaListaPrecio = e.NewValue as ListaPrecioSelectionData;
                if (nuevaListaPrecio != null && !nuevaListaPrecio.Equals(ListaPrecioSelection)
                    && StockSKUs != null && StockSKUs.Any())
                    needsUpdate = true;

                ListaPrecioSelection = nuevaListaPrecio;
                ChangeColumnsVisibility();

                if (needsUpdate)
                    BtnConsultar_Click(sender, null);
                txtMoneda.Text = ListaPrecioSelection == null ? "" : ListaPrecioSelection.Moneda;
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChangeColumnsVisibility()
        {
            // Guards calls that can come before the grid exists.
            if (GridData != null)
            {
                ColPrecio.ShowInColumnChooser = ColPrecio.Visible = (ListaPrecioSelection != null && ShowPrice);
                ColPrecioIvaInc.ShowInColumnChooser = ColPrecioIvaInc.Visible = (ListaPrecioSelection != null && ShowPrice);
                // Theoretical stock is shown only when the date box is unchecked.
                bool showSRT = ChkStockFecha.IsChecked == false;
                ColStockTeo.ShowInColumnChooser = ColStockTeo.Visible = showSRT;
                // With a deposit the same column holds current stock minus reserved, so its header
                // changes.
                ColStockTeo.Header = Deposito == null ? Commons.Properties.EntitiesFields.Property_StockTeorico : Commons.UI.Properties.Labels.StockActualMenosReservado;
                ColStockReservado.ShowInColumnChooser = ColStockReservado.Visible = ShowReservadoColumn;
                ColStockPedido.ShowInColumnChooser = ColStockPedido.Visible = ShowPedidoColumn;                
                // The total-with-VAT column follows ColPrecio, so it appears only when prices are
                // shown.
                ColTotalPrecioIvaIncDepo.Visible = ColPrecio.Visible;
                // Widths are refit after the visible column set changes.
                GridControlHelper.BestFitColumns(GridData);
            }
        }

        

        /// <summary>
        /// Hides rows whose quantities are all zero when ShowWithStock is set.
        /// </summary>
        private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            try
            {
                var row = GridData.GetRow(e.ListSourceRowIndex) as ConsultaStock;                
                if (row != null)
                {                    
                    if (ShowWithStock)
                        e.Visible = !row.AreAllZero();
                    else
                        e.Visible = true;
                    // Handled is set only for hidden rows, so visible rows still go through the
                    // grid's own filter string.
                    e.Handled = e.Visible ? false : true;
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowWithStock_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the rows through GridData_CustomRowFilter again so the new ShowWithStock
                // value takes effect without a new query.
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowPrice_Checked(object sender, RoutedEventArgs e)
        {
            try
            {                
                ChangeColumnsVisibility();
                SpListaPrecio.Visibility = ShowPrice ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                // When prices are turned on with no list chosen and a session branch exists, the
                // first current price list of that branch is loaded and pushed to the selector.
                if (ListaPrecioSelection == null && App.SessionManager.Sucursal != null)
                {
                    var lp = Facade.GetPrimeraListaPrecioSucursalVigente(App.SessionManager.Sucursal.GetEntityID(), _QueryHelper);
                    if (lp != null)
                        ListaPrecioSelection = new ListaPrecioSelectionData().CreateSelectionDataFromEntity(lp.ListaPrecio) as ListaPrecioSelectionData;
                    this.RaisePropertyChanged(this, x => x.ListaPrecioSelection);
                    SelListaPrecio.Entity = ListaPrecioSelection;
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SKUFilterControl_UnidadGestionChanged(object sender, UnidadGestionChangedEventArgs e)
        {
            try
            {
                // The size column is shown only when the chosen management unit uses sizes; a null
                // unit hides it.
                _SKUHelper.TalleColumn.Visible= e.NewValue != null && e.NewValue.UsaTalles;
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        private void bGroupPrd_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Grid grouping by product code; the product name column is hidden while grouped.
                if (bGroupPrd.IsChecked.Value)
                {
                    GridData.GroupBy(ColCodProd, false);
                    ColNomProd.Visible = false;
                }
                else
                {
                    GridData.ClearGrouping();
                    ColNomProd.Visible = true;
                }                    
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbSucursales_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The deposit is reset on every branch change, so a deposit from another branch
                // cannot stay selected.
                Deposito = null;
                if (Sucursal != null)
                {
                    // Only non-deleted deposits are listed; when the branch has exactly one
                    // deposit in Sucursal.Depositos it is selected automatically.
                    CmbDepositos.ItemsSource = Sucursal.Depositos.Where(x => !x.Borrado).ToList();
                    if (Sucursal.Depositos.Count == 1)
                        Deposito = Sucursal.Depositos.FirstOrDefault();
                }
                else
                    CmbDepositos.ItemsSource = new List<Deposito>();
                // Notifies the binding so the deposit combo shows the reset or auto-selected
                // deposit.
                this.RaisePropertyChanged(this, x => x.Deposito);
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void StockReport_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Does nothing until a query has returned rows; the query is then run again so the
                // report matches the current filter and options.
                if (StockSKUs != null && StockSKUs.Any())
                {
                    using (this.WaitCursor())
                    {
                        BtnConsultar_Click(sender, e);
                        var report = new ReporteGeneralStock();

                        var reportData = new ConsultaStockData();
                        reportData.Fecha = DateTime.Now;
                        reportData.Sucursal = Sucursal != null ? Sucursal.Nombre : null;
                        reportData.Deposito = Deposito != null ? Deposito.Nombre : null;
                        reportData.Empresa = Facade.Empresa != null ? Facade.Empresa.Nombre : null;
                        var filtro = SKUFilterControl.GetFilter();
                                                
                        // Product codes from the filter are joined with "|" for the report header.
                        reportData.FilterCodigoProducto = StringUtils.Flatten(filtro.CodigosInternoProducto, "|");
                        reportData.FilterCodigoBarras = filtro.CodigoBarraSKU;
                        reportData.FilterNombreProducto = filtro.Nombre;
                        reportData.FilterBusquedaTodosLosCampos = filtro.BusquedaTodosLosCampos;
                        reportData.FilterIncluirInactivos = filtro.IncluirInactivos;
                        reportData.FilterUnidadGestion = filtro.UnidadGestion != null ? filtro.UnidadGestion.Nombre : null;
                        reportData.FilterValoresCategoria = filtro.Filters.Select(x => new KeyValuePair<string, string>(x.Categoria.Nombre, x.Valor)).ToList();
                        reportData.FilterTemporada = filtro.Temporada != null ? filtro.Temporada.Nombre : null;
                        reportData.FilterTalle = filtro.Talle != null ? filtro.Talle.ToString() : null;
                        reportData.FilterCalidad = filtro.Calidad != null ? filtro.Calidad.Nombre : null;
                        // Prices are included only when the price column is actually visible.
                        reportData.IncludePrecios = ColPrecioIvaInc.Visible;
                        reportData.ListaPrecios = ListaPrecioSelection;

                        // Rows with zero deposit quantity are left out of the report.
                        reportData.SKUs = StockSKUs.Where(x => x.CantDeposito != 0).Select(x => new ConsultaStockSKUData
                        {
                            Producto = x.SKUEmpresaData.ProductoCodigo,
                            ProductoNombre = x.SKUEmpresaData.Producto,
                            SKUNombre = x.SKUEmpresaData.Nombre,
                            ProductoID = x.SKUEmpresaData.IDProducto,
                            SKUEmpresaID = x.SKUEmpresaData.ID,
                            CodigoBarras = x.SKUEmpresaData.CodigoInterno,
                            Stock = x.CantDeposito,
                            PrecioIVaInc = x.SKUEmpresaData.PrecioIVAInc
                        }).ToList();
                        // The report takes a single header object that holds the SKU rows.
                        report.DataSource = new List<ConsultaStockData> { reportData };
                        report.ShowPreviewDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bImpEtiquetas_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    // Without query rows there is nothing to print.
                    if (StockSKUs == null || StockSKUs.Count() == 0)
                        return;

                    // Label printing needs categories in the SKU data, so it requires the
                    // include-categories option.
                    if(!SKUFilterControl.IncluirCategorias)
                        throw new BusinessException(Commons.UI.Properties.Labels.ImpresionEtiquetas_ErrorIncluirEtiquetas);


                    // Maps each SKU to the number of labels to print.
                    var skusList = new Dictionary<Entities.SKUEmpresaSelectionData,short>();
                    foreach (var stock in StockSKUs)
                        if (Convert.ToInt16(stock.CantDeposito) > 0)
                        {
                            var skue = stock.SKUEmpresaData;
                            // Label counts are keyed by CodigoInterno. The first row with a code
                            // adds its stock as the count; a later row with the same code adds its
                            // stock to the count of the key already held for that code.
                            if (skusList.Any(x=>skue.CodigoInterno == x.Key.CodigoInterno))
                            {
                                var existente = skusList.Where(x => skue.CodigoInterno == x.Key.CodigoInterno).FirstOrDefault();
                                skusList[existente.Key] = (short)(existente.Value + stock.CantDeposito);
                            }
                            else
                            {
                                skue.Precio= stock.SKUEmpresaData.Precio;
                                skue.Moneda = stock.SKUEmpresaData.Moneda;
                                skue.MonedaSimbolo = stock.SKUEmpresaData.MonedaSimbolo;
                                skusList.Add(skue, (short)stock.CantDeposito);
                            }
                            
                        }
                    // The popup takes the counts and the wait cursor owned by this using block.
                    var impresion = new Misc.ImpresionEtiquetas(App, skusList);
                    impresion.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RbAgruparPorPrducto_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void RbAgruparPorPrducto_Unselected(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Selector callback that opens the price list selection.
        /// </summary>
        private object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            return this.SelectEntity<ListaPrecio>(wait);
        }

        /// <summary>
        /// Selector callback for typed codes; returns the first matching price list, or null when
        /// nothing matches.
        /// </summary>
        private object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetListasPreciosByFilters(code, null, false, null).FirstOrDefault();
        }
    }
}
