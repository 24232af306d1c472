/*
 * Builds a consolidated stock report for the session's company in a DevExpress grid and a linked
 * pivot grid, with one block of columns per selected branch plus optional price lists, sales,
 * historical sale rows and costs. BtnConsultar_Click drives each query: it reads the SKU filter
 * and radio options, asks Facade for SKUs, prices, stock and sales, and merges them per SKU id
 * into StockSKUSucursales objects. It then rebuilds the StockData DataTable and the matching grid
 * columns before filling rows. PrepareDataStructures must run before CreateSucursalColumns and
 * CreateListaPrecioColumns, and those before the row fillers, because rows write into columns by
 * prefixed name. Flags saved at query time and SKUsEmpresaDatas are shared state that
 * ChangeColumnsVisibility, RetrieveCostos and the _skuHelper row callback read later, when
 * checkboxes or radio buttons change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Server.BL.Model.ReportsDTO;

namespace MileLio.Commons.UI.Stock
{
    public partial class ConsolidadoStockAFecha : CasoUso
    {
        #region Campos

        /// <summary>
        /// Built in the constructor around GridData with a callback that maps a StockData row index
        /// to its SKUEmpresaSelectionData; its Calidad, Talle and EsSaldo columns are shown or
        /// hidden from this class.
        /// </summary>
        private SKUEmpresaSelectionDataHelper _skuHelper;
        /// <summary>
        /// Keyed by SKU empresa id; Item2 is the decimal cost that RetrieveCostos writes into
        /// COSTO_ACTUAL. The whole dictionary is replaced on every RetrieveCostos call.
        /// </summary>
        private Dictionary<long, Tuple<EntityID<SKUEmpresa>, decimal, string>> Costos;

        /// <summary>
        /// Dynamic column names are one of these prefixes followed by a branch ID (or a price list
        /// ID for COL_LP_ and the COL_VAL_ prefixes). No prefix here is the start of another, so a
        /// dynamic column matches exactly one StartsWith test in ChangeColumnsVisibility and
        /// IsDynamicColumnName.
        /// </summary>
        private const string COLUMN_NAME_PREFIX_SUCURSAL = "COL_SUC_";
        private const string COLUMN_NAME_PREFIX_LISTA_PRECIO = "COL_LP_";
        private const string COLUMN_NAME_PREFIX_TRANSIT = "COL_TRANS_SUC_";
        private const string COLUMN_NAME_PREFIX_AUDIT = "COL_AUDIT_SUC_";
        private const string COLUMN_NAME_PREFIX_RES = "COL_RES_SUC_";
        private const string COLUMN_NAME_PREFIX_SUM = "COL_SUM_SUC_";
        private const string COLUMN_NAME_PREFIX_DIS = "COL_DIS_SUC_";
        private const string COLUMN_NAME_PREFIX_VENTA = "COL_VTA_SUC_";
        /// <summary>
        /// The three COL_VAL_ prefixes name unbound grid columns computed by expression in
        /// CreateListaPrecioColumns; they get no DataTable column.
        /// </summary>
        private const string COLUMN_NAME_PREFIX_VALORIZADO_DEP = "COL_VAL_DEP_";
        private const string COLUMN_NAME_PREFIX_VALORIZADO_TRAN = "COL_VAL_TRAN_";
        private const string COLUMN_NAME_PREFIX_VALORIZADO_SUM = "COL_VAL_SUM_";

        /// <summary>
        /// Rebuilt at the start of every query and filled from prices, then stock, then sales; the
        /// first entry for a SKU id is kept. Read by the _skuHelper callback, by
        /// GenerarDiccionaricoHistoricoVentas and by RetrieveCostos.
        /// </summary>
        private Dictionary<long, SKUEmpresaSelectionData> SKUsEmpresaDatas;
        /// <summary>
        /// Captured from the radio buttons when a query runs, so transit-related columns stay
        /// hidden after a later radio change if the last query did not load transit data.
        /// </summary>
        private bool MercarderiaEnTransitoLoaded;
        /// <summary>
        /// Captured from ShowVenta at query time; sales columns need both this and the current
        /// ShowVenta to be true.
        /// </summary>
        private bool VentaLoaded;
        /// <summary>
        /// Number of branches in the last query; ChangeColumnsVisibility hides the general total
        /// columns unless it is greater than 1.
        /// </summary>
        private int SelectedScursalesCount;

        #endregion Campos

        //Lista de precios en ComboBoxedit (se podran elejir varios precios-->)
        #region "Propiedades"

        public System.Collections.IList SelectedListasPrecio { get; set; }

        /// <summary>
        /// Source of the price list combo; filled once in the constructor.
        /// </summary>
        public List<ListaPrecioSelectionData> ListasPrecioLookUp { get; set; }

        /// <summary>
        /// Set to true in the constructor; when true, rows whose stocks are all zero are skipped
        /// while filling and also hidden by GridData_CustomRowFilter.
        /// </summary>
        public bool ShowWithStock { get; set; }
        public bool ShowPrice { get; set; }
        public bool ShowCosto { get; set; }
        public bool ShowVenta { get; set; }
        public bool ShowHistorico { get; set; }
        /// <summary>
        /// Filled by LoadSucursales with the company's non-deleted branches, the session branch
        /// first when there is one.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; } = null;

        /// <summary>
        /// Starts as the current time; passed to the stock query only while ChkStockFecha is
        /// checked, otherwise null is passed.
        /// </summary>
        public DateTime FechaStock { get; set; }

        /// <summary>
        /// Date range for the sales query; either end may be null. ButtonCopyFechaStock_Click
        /// copies FechaStock into FechaVentaHasta.
        /// </summary>
        public DateTime? FechaVentaDesde { get; set; }
        public DateTime? FechaVentaHasta { get; set; }

        /// <summary>
        /// Replaced with a new table by PrepareDataStructures on each query; RaisePropertyChanged
        /// at the end of the query tells bindings about the new instance.
        /// </summary>
        public DataTable StockData { get; set; }

        /// <summary>
        /// Copied from RbAgruparPorPrducto when a query starts. While true, the ID_SKU_EMPRESA
        /// column holds a product ID rather than a SKU empresa ID, which the row callback and
        /// RetrieveCostos rely on.
        /// </summary>
        private bool agruparPorProducto { get; set; }

        #endregion "Propiedades"

        #region constructor

        /// <summary>
        /// Throws ErrorDeProgramacionException when the session has no company. Price list choices
        /// depend on the session: with a branch, only its first current list is offered, if it has
        /// one; without a branch, every list the filter returns is offered, highest ID first.
        /// </summary>
        public ConsolidadoStockAFecha(IIPointApp app)
            : base(app)
        {
            if (App.SessionManager.Empresa == null)
                throw new ErrorDeProgramacionException("No se puede entrar a ConsolidadoStock si la empresa es nula.");
            ShowWithStock = true;
            FechaStock = DateTime.Now;
            Costos = new Dictionary<long, Tuple<EntityID<SKUEmpresa>, decimal, string>>();
            StockData = new DataTable();
            SKUsEmpresaDatas = new Dictionary<long, SKUEmpresaSelectionData>();
            if (App.SessionManager.Sucursal != null)
            {
                ListasPrecioLookUp = new List<ListaPrecioSelectionData>();
                // lpsucursal may be null, in which case ListasPrecioLookUp stays empty.
                ListaPrecioSucursal lpsucursal = Facade.GetPrimeraListaPrecioSucursalVigente(App.SessionManager.Sucursal.GetEntityID(),
                                                                                        _QueryHelper);
                ListaPrecio lp = null;
                if (lpsucursal != null)
                    lp = lpsucursal.ListaPrecio;
                if (lp != null)
                    ListasPrecioLookUp.Add(
                        new ListaPrecioSelectionData().CreateSelectionDataFromEntity(lp) as ListaPrecioSelectionData);
            }
            else
                ListasPrecioLookUp =
                    Facade.GetListasPreciosByFilters(null, null, true, _QueryHelper).OrderByDescending(x => x.ID).ToList();

            // InitializeComponent must come before GridData, LstSucursales and the other named
            // controls are touched below.
            InitializeComponent();
            SetManinGridForCasosUsoGridView(GridData);
            LoadSucursales();
            // The callback receives a row position in StockData. In product mode it returns the
            // first SKU whose IDProducto equals the row's ID_SKU_EMPRESA value, or null when none
            // matches; in SKU mode the dictionary indexer throws KeyNotFoundException if the id is
            // not in SKUsEmpresaDatas.
            _skuHelper = new SKUEmpresaSelectionDataHelper(GridData, showCategories, BarManager,
                                                           delegate (int idx)
                                                           {
                                                               if (agruparPorProducto)
                                                               {
                                                                   var idProductoSel =
                                                                       StockData.Rows[idx].Field<long>("ID_SKU_EMPRESA");
                                                                   return
                                                                       SKUsEmpresaDatas.Where(
                                                                           x => x.Value.IDProducto == idProductoSel)
                                                                           .Select(x => x.Value).FirstOrDefault();
                                                               }
                                                               var row = StockData.Rows[idx];
                                                               return SKUsEmpresaDatas[row.Field<long>("ID_SKU_EMPRESA")];
                                                           });
            // Quality is kept out of view and out of the column chooser; the report puts it in
            // CALIDAD_NOMBRE instead.
            _skuHelper.CalidadColumn.Visible = false;
            _skuHelper.CalidadColumn.ShowInColumnChooser = false;
            SKUFilterControl.Init(Facade, _QueryHelper, App);
            // The same handler is also called directly with null arguments after each query to
            // reset the Talle column for the grouping mode.
            SKUFilterControl.UnidadGestionChanged += SKUFilterControl_UnidadGestionChanged;
            try
            {
                // If the user lacks the VER_COSTOS permission, the costs checkbox is disabled and
                // relabelled. Any exception in this check is swallowed, leaving the checkbox as
                // the XAML defines it.
                var selData = App.SessionManager.GetEntidadParaPermisoSeguridad();

                bool contienePermVerCostos = Facade.UsuarioTienePermiso(MileLio.Commons.Properties.FuncionesSeguridadCodes.VER_COSTOS, selData, App.SessionManager.PermisosUsuario);
                if (contienePermVerCostos == false)
                {
                    ChkShowCosto.IsEnabled = false;
                    ChkShowCosto.Content = @"Mostrar Costos  (No dispone de Permisos)";
                    ChkShowCostoLayoutItem.ToolTip = "Debe tener habilitado el permiso  \"Ver la solapa de \"compra/costos\" en edición de producto\" ";
                }
            }
            catch
            {
                //Nada
            }
        }
        #endregion constructor

        #region "Metodos"

        /// <summary>
        /// No modification container is provided to the base class.
        /// </summary>
        protected override Visual ModificationControlContainer
        {
            get { return null; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return null; }
        }

        /// <summary>
        /// Runs a full query inside the grid search helper: fetches data, merges it per SKU,
        /// rebuilds columns and rows, then costs, bindings and the pivot grid. Any exception ends
        /// up in ExceptionHandler.HandleException.
        /// </summary>
        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Read once here so every later step, including callbacks that run after the
                // query, sees the grouping mode that built the rows even if the radio button
                // changes afterwards.
                agruparPorProducto = RbAgruparPorPrducto.IsSelected;

                // Sorted by DescripcionAbreviada, which sets the left-to-right order of the branch
                // column blocks. With no branch selected the click does nothing.
                var selectedSucursales =
                    LstSucursales.SelectedItems.Cast<Sucursal>().OrderBy(x => x.DescripcionAbreviada).ToList();
                if (selectedSucursales == null || selectedSucursales.Count == 0)
                    return;



                using (WaitCursorHelper wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(GridData, wait, (waitCursor) =>
                    {
                        // A forced collection runs before and after the query, around the large
                        // temporary dictionaries and the discarded DataTable.
                        GC.Collect();
                        // One StockSKUSucursales per SKU empresa id, built from stock rows and
                        // then sales rows; the capacity of 2000 only presizes the dictionary.
                        Dictionary<long, StockSKUSucursales> diccionarioStocks = new Dictionary<long, StockSKUSucursales>(2000);
                        // True only when prices are shown and at least one list is selected; the
                        // row fillers write list prices only when it is set.
                        bool calcularPrecio = ShowPrice && SelectedListasPrecio != null && SelectedListasPrecio.Count > 0;
                        SKUsEmpresaDatas = new Dictionary<long, SKUEmpresaSelectionData>();

                        ProductoFilterParam aux = SKUFilterControl.GetFilter();
                        // aux and filterParams are the same object, so forcing IncluirInactivos
                        // and IncluirImagen changes the filter returned by the control.
                        aux.IncluirInactivos = true;

                        ProductoFilterParam filterParams =  aux;
                        List<SKUPrecioEdit> skusPrecioData = null;
                        List<ConsultaStock> stockData;
                        List<RptVentasPorArticulo> ventas = new List<RptVentasPorArticulo>();
                        Dictionary<long, SKUPrecioEditContainer> diccionarioPrecio;
                        filterParams.IncluirImagen = ChkImagen.IsChecked.GetValueOrDefault();

                        // With a non-empty filter, SKUs and their prices are fetched first and the
                        // stock query is limited to them. With an empty filter, skusPrecioData
                        // stays null, the stock and sales queries receive null SKU lists, and SKUs
                        // are resolved afterwards from the ids those queries return.
                        if (!filterParams.IsEmpty())
                        {
                            var skus = Facade.GetSKUsEmpresaByFilter(filterParams,
                                null,
                                PrincipalBase.SKUFilterUnidadesGestionAll,
                                SKUFilterControl.IncluirCategorias,
                                false,
                                null,
                                false,
                                null,
                                _QueryHelper);

                            // When no price list is selected, null is passed as the list of price
                            // list ids.
                            skusPrecioData = Facade.GetPreciosSKU(skus,
                                SelectedListasPrecio != null
                                    ? GetSelectedListasPrecioAsList().Select(x => x.GetEntityID()).ToList()
                                    : null,
                                _QueryHelper);
                        }

                        // Resets StockData and removes the previous query's dynamic grid columns
                        // and summaries; it has to run before the column creators below, which add
                        // to both.
                        PrepareDataStructures();
                        // In product mode the helper is told to show product data only, and
                        // grouping by product code is not offered because each row is already one
                        // product.
                        _skuHelper.SoloDatosProducto = agruparPorProducto;
                        bGroupPrd.IsVisible = !agruparPorProducto;
                        // Called with null event args, so the Talle column's visibility depends
                        // only on the grouping mode.
                        SKUFilterControl_UnidadGestionChanged(sender, null);

                        // Each branch gets seven double columns; prices add one bound and three
                        // unbound columns per selected list.
                        selectedSucursales.ForEach(suc => CreateSucursalColumns(suc));
                        if (ShowPrice && SelectedListasPrecio != null && SelectedListasPrecio.Count > 0)
                            GetSelectedListasPrecioAsList().ForEach(lista => CreateListaPrecioColumns(lista));

                        // Transit data is requested when any radio option other than deposit-only
                        // is selected.
                        MercarderiaEnTransitoLoaded = RbDepositoMasTransito.IsSelected || RbDepositoYTransito.IsSelected ||
                                                      RbDepositoYTransitoYReservado.IsSelected;
                        VentaLoaded = ShowVenta;
                        SelectedScursalesCount = selectedSucursales.Count;

                        stockData = new List<ConsultaStock>();
                        ventas = new List<RptVentasPorArticulo>();

                        // Visibility is applied with the freshly stored flags before the data
                        // arrives, so the empty columns already show the right layout.
                        ChangeColumnsVisibility();

                        // The SKU list is null when the filter was empty. The stock date is passed
                        // only while ChkStockFecha is checked, and that checkbox state is also
                        // passed on its own.
                        stockData = Facade.GetConsultaStockSKUsEmpresa(
                           GetSKUEmpresasFromSKUPRecioEdit(skusPrecioData),
                            selectedSucursales.Select(suc => suc.ID).ToList(),
                           MercarderiaEnTransitoLoaded,
                            null,
                            ChkStockFecha.IsChecked == false ? (DateTime?)null : FechaStock,
                           ShowWithStock,
                           ChkStockFecha.IsChecked.GetValueOrDefault(),
                           _QueryHelper);

                        // The image column follows the image checkbox, which also decided whether
                        // thumbnails were requested.
                        if (ChkImagen.IsChecked.Value == true)
                        {
                            ColImagen.Visible = true;
                        }
                        else
                        {
                            ColImagen.Visible = false;
                        }

                        // Sales are fetched only when ShowVenta is set; ShowHistorico picks the
                        // historical report type instead of the period-only one.
                        if (ShowVenta)
                            ventas = Facade.GetVentasPorArticulo(GetSKUEmpresasFromSKUPRecioEdit(skusPrecioData),
                                selectedSucursales.Select(suc => suc.ID).ToList(), FechaVentaDesde, FechaVentaHasta,
                                ShowHistorico
                                    ? CommonFacade.TipoReporteVentas.Historico
                                    : CommonFacade.TipoReporteVentas.SoloPeriodo, _QueryHelper);
                        // Empty-filter path: ids from stock and from sales are concatenated, each
                        // list de-duplicated on its own, and their SKUs and prices are fetched in
                        // one call. If neither query returned anything, skusPrecioData stays null.
                        if (skusPrecioData == null)
                        {
                            var list = stockData.Select(x => x.IDSkuEmpresa).Distinct().ToList();
                            list.AddRange(ventas.Select(x => x.IDSkuEmpresa).Distinct());
                            ProductoFilterParam pf2 = new ProductoFilterParam(list);
                            pf2.IncluirImagen = filterParams.IncluirImagen;
                            if (list.Any())
                            {
                                var skus2 = Facade.GetSKUsEmpresaByFilter(pf2,
                                    null,
                                    PrincipalBase.SKUFilterUnidadesGestionAll,
                                    SKUFilterControl.IncluirCategorias,
                                    false,
                                    null,
                                    false,
                                    null,
                                    _QueryHelper);

                                skusPrecioData = Facade.GetPreciosSKU(skus2,
                                    SelectedListasPrecio != null
                                        ? GetSelectedListasPrecioAsList().Select(x => x.GetEntityID()).ToList()
                                        : null,
                                    _QueryHelper);
                            }
                        }

                        // Leaves the lambda with the freshly prepared empty table, before rows,
                        // bindings, costs or the pivot grid are updated.
                        if (skusPrecioData == null) return;
                        // The capacity is only a size hint based on the distinct SKU ids in the
                        // stock result.
                        diccionarioPrecio = new Dictionary<long, SKUPrecioEditContainer>(stockData.Select(x => x.IDSkuEmpresa).Distinct().Count());

                        // Groups price rows by SKU: one SKUPrecioEditContainer per SKU id, holding
                        // one price per list via SetPrecio. A SKU with prices in three lists
                        // arrives as three SKUPrecioEdit entries and ends in one container.
                        foreach (SKUPrecioEdit pe in skusPrecioData)
                        {
                            SKUPrecioEditContainer skuPreciosContainer;
                            diccionarioPrecio.TryGetValue(pe.IDSKUEmpresa, out skuPreciosContainer);
                            if (skuPreciosContainer == null)
                            {
                                skuPreciosContainer = new SKUPrecioEditContainer(pe.IDSKUEmpresa);
                                diccionarioPrecio.Add(pe.IDSKUEmpresa, skuPreciosContainer);
                            }
                            skuPreciosContainer.SetPrecio(pe.IDListaPrecio, pe);

                            if (!SKUsEmpresaDatas.ContainsKey(pe.IDSKUEmpresa))
                                SKUsEmpresaDatas.Add(pe.IDSKUEmpresa, pe.SKU);
                        }

                        // Merges stock rows into one StockSKUSucursales per SKU id. A stock row
                        // without SKU data takes it from the price container; if the SKU is
                        // missing from diccionarioPrecio, the KeyNotFoundException is rethrown
                        // with a message naming the ID_SKU_EMPRESA.
                        foreach (ConsultaStock stock in stockData)
                        {
                            StockSKUSucursales stockProd;
                            diccionarioStocks.TryGetValue(stock.IDSkuEmpresa, out stockProd);
                            if (stockProd == null)
                            {
                                SKUEmpresaSelectionData skuEmpresa = stock.SKUEmpresaData;
                                if (skuEmpresa == null)
                                {
                                    try
                                    {
                                        skuEmpresa = diccionarioPrecio[stock.IDSkuEmpresa].GetSKUData();
                                        stock.SKUEmpresaData = skuEmpresa;
                                    }
                                    catch (KeyNotFoundException kex)
                                    {
                                        throw new Exception(String.Format("No se encontró el ID_SKU_EMPRESA {0}. Compruebe que está en la vista ALL_SKU_INFO.\nProbablemente no tenga un código de barras asociado.\nComuníquese con soporte para ver cuál es el producto afectado. REF: ID_SKU_EMPRESA {0}", stock.IDSkuEmpresa), kex);
                                    }
                                }
                                stockProd = new StockSKUSucursales()
                                {
                                    SKUData = skuEmpresa,
                                };
                                diccionarioStocks.Add(stock.IDSkuEmpresa, stockProd);
                            }
                            // A stock row without a branch object gets it from the selected
                            // branches by IDSucursal; First throws if the branch is not among
                            // them.
                            if (stock.Sucursal == null)
                                stock.Sucursal = selectedSucursales.Where(x => x.IDSucursal == stock.IDSucursal).First();

                            // Stores deposit, in-transit, reserved and audit quantities for this
                            // branch on the SKU's aggregate.
                            stockProd.SetStockSucursal(stock.Sucursal, stock.CantDeposito, stock.CantEnTransitoRecibir, stock.CantReservada, stock.CantEnAuditoria);
                            if (!SKUsEmpresaDatas.ContainsKey(stock.IDSkuEmpresa)) SKUsEmpresaDatas.Add(stock.IDSkuEmpresa, stock.SKUEmpresaData);
                        }

                        // Sales for SKUs that had no stock row create a new aggregate with SKU
                        // data from the price container; the indexer throws KeyNotFoundException
                        // if the SKU has no price entry.
                        foreach (RptVentasPorArticulo venta in ventas)
                        {
                            StockSKUSucursales stockProd;
                            diccionarioStocks.TryGetValue(venta.IDSkuEmpresa, out stockProd);
                            if (stockProd == null)
                            {
                                SKUEmpresaSelectionData skuEmpresa = diccionarioPrecio[venta.IDSkuEmpresa].GetSKUData();
                                venta.SKUEmpresaData = skuEmpresa;
                                stockProd = new StockSKUSucursales() { SKUData = skuEmpresa };
                                diccionarioStocks.Add(venta.IDSkuEmpresa, stockProd);
                            }
                            // Sales units are added per branch on the aggregate, so several sale
                            // rows for one SKU and branch accumulate.
                            stockProd.AddVentaSucursal(venta.IDSucursal, venta.Unidades);
                            if (!SKUsEmpresaDatas.ContainsKey(venta.IDSkuEmpresa)) SKUsEmpresaDatas.Add(venta.IDSkuEmpresa, stockProd.SKUData);
                        }

                        // Grid updates are suspended while rows are added; the finally block sorts
                        // and resumes the grid even when filling throws, and the exception then
                        // reaches the outer handler.
                        try
                        {
                            GridData.BeginDataUpdate();

                            // Exactly one grouping runs when either radio is selected; with
                            // neither, only historical sale rows, if any, reach the table.
                            if (RbAgruparPorPrducto.IsSelected)
                                AgruparRegistrosPorProducto(diccionarioStocks, selectedSucursales, calcularPrecio, diccionarioPrecio);
                            else if (RbAgruparPorSKU.IsSelected)
                                AgruparRegistrosPorSKU(diccionarioStocks, selectedSucursales, calcularPrecio, diccionarioPrecio);

                            // Historical rows come after the grouped rows because they first look
                            // up the SKU's stock row by primary key and reuse it.
                            if (ShowHistorico)
                                GenerarDiccionaricoHistoricoVentas(ventas, diccionarioPrecio, calcularPrecio);
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            // Sort order is product code, quality, size, then last sale date, all
                            // ascending.
                            SortGridData();
                            StockData.EndLoadData();
                            GridData.EndDataUpdate();
                        }

                        // Costs are read after the rows exist because RetrieveCostos writes into
                        // COSTO_ACTUAL on existing rows.
                        if (ShowCosto)
                            RetrieveCostos();
                        // Needed because StockData is a new DataTable instance, so bindings must
                        // be told to pick it up.
                        RaisePropertyChanged(this, x => x.StockData);
                        GridData.RefreshData();
                        GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);
                        // Fields are resynchronised with the columns created for this query.
                        CreatePivotGrid();
                        GC.Collect();
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Returns a 30x30 fully transparent 32-bit ARGB bitmap encoded as PNG bytes; rows without
        /// a usable thumbnail get it so the IMAGEN column holds an image for every row.
        /// </summary>
        private byte[] CreateTransparentPNG()
        {
            // Crea una imagen transparente de 30x30 píxeles usando System.Drawing
            using (var bitmap = new Bitmap(30, 30, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                // Clear paints every pixel with the transparent colour; the Graphics object is
                // disposed before the bitmap is saved.
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Transparent);  // Fondo transparente
                }

                // Convierte la imagen transparente a un array de bytes en formato PNG
                using (var ms = new MemoryStream())
                {
                    // Encoding goes through a MemoryStream and ToArray copies the encoded bytes
                    // out before the stream is disposed.
                    bitmap.Save(ms, ImageFormat.Png);  // Guardar la imagen en formato PNG
                    return ms.ToArray();  // Devuelve el array de bytes
                }
            }
        }

        /// <summary>
        /// Writes one StockData row per SKU aggregate, with per-branch stock, transit, audit,
        /// reserved, total, available and sales values, plus one price per selected list. SKU
        /// columns are made visible since each row is a single SKU.
        /// </summary>
        private void AgruparRegistrosPorSKU(Dictionary<long, StockSKUSucursales> diccionarioStocks, List<Sucursal> selectedSucursales, bool calcularPrecio, Dictionary<long, SKUPrecioEditContainer> diccionarioPrecios)
        {
            ColSKU.ShowInColumnChooser = ColSKU.Visible = true;
            ColSKUCod.ShowInColumnChooser = ColSKUCod.Visible = true;
            int addedColumns = StockData.Columns.Count;

            // Pre-declarar una variable para la imagen transparente (si no se encuentra)
            var tansParentImg = CreateTransparentPNG();  // Crear imagen transparente una sola vez

            // The transparent PNG is created once before this loop and the same byte array is
            // stored in every row that lacks a thumbnail. With ShowWithStock set, aggregates whose
            // stocks are all zero produce no row.
            foreach (var stock in diccionarioStocks.Values)
            {
                if (ShowWithStock)
                {
                    if (stock.TodosLosStocksSonCero)
                        continue;
                }
                long? imagenID = stock.SKUData.IDImagen;

                DataRow row = StockData.NewRow();
                // Part of the composite primary key, together with SALDO_VENTA, PRECIO_VENTA,
                // COSTO_VENTA and CALIDAD_NOMBRE.
                row["ID_SKU_EMPRESA"] = stock.SKUData.ID;
                row["CODIGO_PROD"] = stock.SKUData.ProductoCodigo;
                row["NOMBRE_PROD"] = stock.SKUData.Producto;
                row["NOMBRE_SKU"] = stock.SKUData.Nombre;
                row["CALIDAD_NOMBRE"] = stock.SKUData.Calidad;
                row["CODIGO_INTERNO"] = stock.SKUData.CodigoInterno;
                row["ALIQUIDAR"] = stock.SKUData.ProductoEmpresaALiquedar;

                // Si la imagen es nula o vacía, utiliza la imagen transparente predefinida
                if (stock.SKUData.Thumbnail != null && stock.SKUData.Thumbnail.Length > 10)
                {
                    // A thumbnail is used only when it is non-null and longer than 10 bytes;
                    // otherwise the transparent placeholder is stored and IDIMAGEN stays null, so
                    // clicking that image opens nothing.
                    row["IMAGEN"] = stock.SKUData.Thumbnail;
                    row["IDIMAGEN"] = stock.SKUData.IDImagen;
                }
                else
                {
                    row["IMAGEN"] = tansParentImg;  // Usar imagen transparente si no se encuentra imagen original
                }

                // Stored so GridData_CustomRowFilter can hide the row later when ShowWithStock is
                // on.
                row["TODOS_STOCK_CERO"] = stock.TodosLosStocksSonCero;
                row["TOTAL_GENERAL_STOCK"] = stock.StockTotal;
                row["TOTAL_GENERAL_STOCK_TRANSITO"] = stock.StockTotalTransito;
                row["TOTAL_GENERAL_STOCK_AUDIT"] = stock.StockTotalAuditoria;
                row["TOTAL_GENERAL_VENTA"] = stock.VentaTotal;
                row["SALDO_VENTA"] = stock.SKUData.EsSaldo;
                // Both are zero on stock rows, which is how GenerarDiccionaricoHistoricoVentas
                // finds this row by key (id, saldo, 0, 0, calidad) for a SKU's first sale.
                row["COSTO_VENTA"] = 0;
                row["PRECIO_VENTA"] = 0;
                row["MONEDA_VENTA"] = DBNull.Value;
                if (!stock.SKUData.FechaInicioVenta.HasValue)
                    row["FECHA_INICIO_VENTA"] = DBNull.Value;
                else row["FECHA_INICIO_VENTA"] = stock.SKUData.FechaInicioVenta.Value.ToShortDateString();
                row["PROVEEDOR"] = stock.SKUData.Proveedor;
                // By sucursal
                selectedSucursales.ForEach(x =>
                {
                    // Deposit, transit, audit and reserved come from the aggregate. SUM is deposit
                    // plus transit and DIS is deposit minus reserved: with 10 in deposit, 3 in
                    // transit and 4 reserved, SUM is 13 and DIS is 6. The double casts read back
                    // values just stored in double-typed columns.
                    row[COLUMN_NAME_PREFIX_SUCURSAL + x.IDSucursal.ToString()] = stock.GetStockSucursal(x.IDSucursal);
                    row[COLUMN_NAME_PREFIX_TRANSIT + x.IDSucursal.ToString()] = stock.GetStockTransitoSucursal(x.IDSucursal);
                    row[COLUMN_NAME_PREFIX_AUDIT + x.IDSucursal.ToString()] = stock.GetStockAuditoriaSucursal(x.IDSucursal);
                    row[COLUMN_NAME_PREFIX_RES + x.IDSucursal.ToString()] = stock.GetStockReservadoSucursal(x.IDSucursal);
                    row[COLUMN_NAME_PREFIX_SUM + x.IDSucursal.ToString()] = (double)row[COLUMN_NAME_PREFIX_SUCURSAL + x.IDSucursal.ToString()] + (double)row[COLUMN_NAME_PREFIX_TRANSIT + x.IDSucursal.ToString()];
                    row[COLUMN_NAME_PREFIX_DIS + x.IDSucursal.ToString()] = (double)row[COLUMN_NAME_PREFIX_SUCURSAL + x.IDSucursal.ToString()] - (double)row[COLUMN_NAME_PREFIX_RES + x.IDSucursal.ToString()];
                    // In historical mode the per-branch sales cells stay empty here;
                    // GenerarDiccionaricoHistoricoVentas writes units on the sale rows instead.
                    if (!ShowHistorico)
                        row[COLUMN_NAME_PREFIX_VENTA + x.IDSucursal.ToString()] = stock.GetVentaSucursal(x.IDSucursal);
                });
                // By lista
                if (calcularPrecio)
                {
                    // Each list column gets the SKU's PrecioIVAInc for that list; the indexer
                    // throws KeyNotFoundException if the SKU has no price container.
                    GetSelectedListasPrecioAsList().ForEach(x =>
                    {
                        var colName = String.Format("{0}{1}", COLUMN_NAME_PREFIX_LISTA_PRECIO, x.GetEntityID().ID);
                        row[colName] = diccionarioPrecios[stock.IDSkuEmpresa].GetPrecio(x.GetEntityID().ID).PrecioIVAInc;
                    });
                }
                StockData.Rows.Add(row);
            }
        }
        /// <summary>
        /// Converts the clicked point to a row handle and reads IDIMAGEN; for rows whose IDIMAGEN
        /// is DBNull the as-cast yields null and nothing opens. Otherwise the full-size image is
        /// fetched and shown in a modal viewer.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int handle = GridData.View.GetRowHandleByMouseEventArgs(e);
            DataRowView dataRowView = GridData.GetRow(handle) as DataRowView;
            if (dataRowView == null) return;
            long? imageID = dataRowView.Row["IDIMAGEN"] as long?;
            if (imageID.HasValue)
            {
                var bytes = Facade.GetFullSizeImage(imageID.Value);
                var viewer = new Misc.ImageViewer(bytes);
                viewer.ShowDialog();
            }
        }

        /// <summary>
        /// Writes one row per product and quality, summing the SKU aggregates of the group per
        /// branch. SKU columns are hidden because a row spans several SKUs.
        /// </summary>
        private void AgruparRegistrosPorProducto(Dictionary<long, StockSKUSucursales> diccionarioStocks,
            List<Sucursal> selectedSucursales,
            bool calcularPrecio,
            Dictionary<long, SKUPrecioEditContainer> diccionarioPrecios)
        {
            ColSKU.ShowInColumnChooser = ColSKU.Visible = false;
            ColSKUCod.ShowInColumnChooser = ColSKUCod.Visible = false;


            // The group key is product ID, code, name and quality, so a product whose SKUs carry
            // two qualities gives two rows with the same ID, kept apart in the primary key by
            // CALIDAD_NOMBRE.
            foreach (var prod in diccionarioStocks.GroupBy(x => new { x.Value.SKUData.IDProducto, x.Value.SKUData.ProductoCodigo, x.Value.SKUData.Producto, x.Value.SKUData.Calidad }))
            {
                int addedColumns = StockData.Columns.Count;
                // A group is skipped only when ShowWithStock is on and every SKU in it has all
                // stocks at zero.
                bool todosStocksCero = prod.All(x => x.Value.TodosLosStocksSonCero);
                if (ShowWithStock & todosStocksCero) continue;
                decimal? precioEnVigencia = null;
                decimal? precioIvaIncEnVigencia = null;
                // The pair is set only when every SKU in the group has the same Precio and
                // PrecioIVAInc; with two different pairs both stay null.
                if (ShowPrice && SelectedListasPrecio != null && SelectedListasPrecio.Count > 0)
                {
                    var precios =
                        prod.Select(x => new
                        {
                            Precio = x.Value.SKUData.Precio,
                            PrecioIVAInc = x.Value.SKUData.PrecioIVAInc
                        }).Distinct();
                    if (precios.Any() && precios.Distinct().Count() == 1)
                    {
                        precioEnVigencia = precios.First().Precio;
                        precioIvaIncEnVigencia = precios.First().PrecioIVAInc;
                    }
                }
                DataRow row = StockData.NewRow();
                // Holds the product ID here, so readers of this column must check
                // agruparPorProducto before treating it as a SKU id.
                row["ID_SKU_EMPRESA"] = prod.Key.IDProducto; //agrupado mas afuera por CODIGO_PROD asi q NO se repite
                row["CODIGO_PROD"] = prod.Key.ProductoCodigo;
                row["NOMBRE_PROD"] = prod.Key.Producto;
                row["CALIDAD_NOMBRE"] = prod.Key.Calidad;
                // Blank because the row covers several SKUs; IMAGEN, IDIMAGEN, ALIQUIDAR and
                // PROVEEDOR are not set and remain DBNull.
                row["NOMBRE_SKU"] = "";
                row["CODIGO_INTERNO"] = "";
                row["TODOS_STOCK_CERO"] = todosStocksCero;
                // These totals are placeholders replaced with the sums computed after the branch
                // loop.
                row["TOTAL_GENERAL_STOCK"] = 0.0;
                row["TOTAL_GENERAL_STOCK_TRANSITO"] = 0.0;
                row["TOTAL_GENERAL_VENTA"] = 0.0;
                row["SALDO_VENTA"] = false;
                row["COSTO_VENTA"] = 0;
                row["PRECIO_VENTA"] = 0;
                row["MONEDA_VENTA"] = DBNull.Value;

                // The sale start date is taken from the first SKU of the group.
                if (!prod.First().Value.SKUData.FechaInicioVenta.HasValue)
                    row["FECHA_INICIO_VENTA"] = DBNull.Value;
                else row["FECHA_INICIO_VENTA"] = prod.First().Value.SKUData.FechaInicioVenta.Value.ToShortDateString();
                // Running totals over all selected branches, filled by the per-branch lambda
                // below.
                double stockTotal = 0.0;
                double stockReservado = 0.0;
                double transitoTotal = 0.0;
                double ventaTotal = 0.0;
                // By sucursal
                selectedSucursales.ForEach(x =>
                {
                    // Sums every SKU of the group for this branch: two SKUs with 5 and 7 in
                    // deposit and 2 and 1 reserved give 12 in deposit, 3 reserved and 9 available.
                    double stock = 0;
                    double transito = 0;
                    double res = 0;
                    double ventas = 0;

                    foreach (var item in prod)
                    {
                        stock += item.Value.GetStockSucursal(x.IDSucursal);
                        transito += item.Value.GetStockTransitoSucursal(x.IDSucursal);
                        res += item.Value.GetStockReservadoSucursal(x.IDSucursal);
                        ventas += item.Value.GetVentaSucursal(x.IDSucursal);
                    }
                    row[COLUMN_NAME_PREFIX_SUCURSAL + x.IDSucursal.ToString()] = stock;
                    row[COLUMN_NAME_PREFIX_TRANSIT + x.IDSucursal.ToString()] = transito;
                    row[COLUMN_NAME_PREFIX_RES + x.IDSucursal.ToString()] = res;
                    // Audit is summed separately through LINQ and does not enter the running
                    // totals; its general total comes from each SKU's StockTotalAuditoria.
                    row[COLUMN_NAME_PREFIX_AUDIT + x.IDSucursal.ToString()] = prod.Sum(item => item.Value.GetStockAuditoriaSucursal(x.IDSucursal));
                    row[COLUMN_NAME_PREFIX_SUM + x.IDSucursal.ToString()] = transito + stock;
                    row[COLUMN_NAME_PREFIX_DIS + x.IDSucursal.ToString()] = stock - res;

                    if (!ShowHistorico)
                        row[COLUMN_NAME_PREFIX_VENTA + x.IDSucursal.ToString()] = ventas;
                    stockTotal += stock;
                    stockReservado += res;
                    transitoTotal += transito;
                    ventaTotal += ventas;
                });

                row["TOTAL_GENERAL_STOCK"] = stockTotal;
                row["TOTAL_GENERAL_STOCK_TRANSITO"] = transitoTotal;
                row["TOTAL_GENERAL_STOCK_AUDIT"] = prod.Sum(item => item.Value.StockTotalAuditoria);
                row["TOTAL_GENERAL_VENTA"] = ventaTotal;
                // By lista
                if (calcularPrecio)
                {
                    // The list price for the product is the plain average of each SKU's
                    // PrecioIVAInc, not weighted by stock: SKUs priced 100 and 120 give 110. A SKU
                    // missing from diccionarioPrecios makes the indexer throw.
                    GetSelectedListasPrecioAsList().ForEach(x =>
                    {
                        var colName = $"{COLUMN_NAME_PREFIX_LISTA_PRECIO}{x.GetEntityID().ID}";
                        var listaSKUs = prod.Select(p => p.Value.IDSkuEmpresa).ToList();
                        var precios = new List<decimal>();
                        foreach (var skuID in listaSKUs)
                            precios.Add(diccionarioPrecios[skuID].GetPrecio(x.GetEntityID().ID).PrecioIVAInc);
                        row[colName] = precios.Average();
                    });
                }
                StockData.Rows.Add(row);
            }
        }

        /// <summary>
        /// Adds or updates one row per distinct sale condition of a SKU. Sales are sorted by SKU,
        /// saldo flag, price, cost and newest sale first; the first sale of each SKU reuses the
        /// SKU's stock row, found with price and cost 0, and stamps its price and cost on it. Later
        /// sales look for a row with their exact key and add a new row when none exists.
        /// </summary>
        private void GenerarDiccionaricoHistoricoVentas(List<RptVentasPorArticulo> ventas,
            Dictionary<long, SKUPrecioEditContainer> diccionarioPrecios,
            bool calcularPrecio)
        {
            // Returns on an empty list, where First below would throw.
            if (!ventas.Any()) return;

            ventas = ventas.OrderBy(v => v.IDSkuEmpresa).ThenBy(v => v.EsSaldoVenta)
                .ThenBy(v => v.PrecioVenta).ThenBy(v => v.CostoVenta).ThenByDescending(v => v.UltimaVenta)
                .ToList();

            // False until the first sale of the current SKU has been placed; it is reset whenever
            // the SKU id changes.
            bool isFirstElementOfGroup = false;
            long lastSKU = ventas.First().IDSkuEmpresa;
            DataRow rowActual = null;

            foreach (var venta in ventas)
            {
                if (lastSKU != venta.IDSkuEmpresa)
                {
                    lastSKU = venta.IDSkuEmpresa;
                    rowActual = null;
                    isFirstElementOfGroup = false;
                }

                // Used only for the quality, which is the last part of the primary key.
                var skueData = SKUsEmpresaDatas.FirstOrDefault(x => x.Key == venta.IDSkuEmpresa);

                // Key values follow the PrimaryKey order: id, saldo, price, cost, quality. Example
                // for SKU 7: a first sale at price 50 finds the stock row (7, false, 0, 0, q) and
                // turns it into (7, false, 50, …); a later sale at 60 finds no row and adds one,
                // and another at 60 with the same cost from a different branch lands on that new
                // row.
                if (isFirstElementOfGroup)
                    rowActual = StockData.Rows.Find(new object[] {venta.IDSkuEmpresa,venta.EsSaldoVenta,
                                                                                 venta.PrecioVenta, venta.CostoVenta ?? 0,
                                                                                skueData.Value.Calidad});
                else rowActual = StockData.Rows.Find(new object[] { venta.IDSkuEmpresa, venta.EsSaldoVenta, 0, 0, skueData.Value.Calidad });
                if (rowActual == null)
                {
                    var skue = SKUsEmpresaDatas[venta.IDSkuEmpresa];

                    rowActual = StockData.NewRow();
                    rowActual["ID_SKU_EMPRESA"] = skue.ID;
                    rowActual["CODIGO_PROD"] = skue.ProductoCodigo;
                    rowActual["NOMBRE_PROD"] = skue.Producto;
                    rowActual["NOMBRE_SKU"] = skue.Nombre;
                    rowActual["CODIGO_INTERNO"] = skue.CodigoInterno;
                    rowActual["ALIQUIDAR"] = skue.ProductoEmpresaALiquedar;
                    rowActual["SALDO_VENTA"] = venta.EsSaldoVenta;
                    rowActual["COSTO_VENTA"] = venta.CostoVenta ?? 0;
                    rowActual["PRECIO_VENTA"] = venta.PrecioVenta;
                    rowActual["TODOS_STOCK_CERO"] = false;
                    rowActual["ULTIMA_FECHA_VENTA"] = venta.UltimaVenta;
                    rowActual["MONEDA_VENTA"] = venta.MonedaSimbolo;
                    rowActual["CALIDAD_NOMBRE"] = skue.Calidad;
                    StockData.Rows.Add(rowActual);
                }
                else
                {
                    // Each sale that reaches an existing row overwrites these fields, so the last
                    // sale processed for that row decides them.
                    rowActual["SALDO_VENTA"] = venta.EsSaldoVenta;
                    rowActual["COSTO_VENTA"] = venta.CostoVenta ?? 0;
                    rowActual["PRECIO_VENTA"] = venta.PrecioVenta;
                    rowActual["TODOS_STOCK_CERO"] = false;
                    rowActual["ULTIMA_FECHA_VENTA"] = venta.UltimaVenta;
                    rowActual["MONEDA_VENTA"] = venta.MonedaSimbolo;
                }

                // Marks the SKU's first sale as placed so later sales of the same SKU search by
                // their own price and cost.
                if (!isFirstElementOfGroup)
                {
                    isFirstElementOfGroup = true;
                    rowActual["COSTO_VENTA"] = venta.CostoVenta ?? 0;
                    rowActual["PRECIO_VENTA"] = venta.PrecioVenta;
                }

                // Units go into the branch's sales column; a second sale for the same row and
                // branch overwrites the value rather than adding to it.
                rowActual[COLUMN_NAME_PREFIX_VENTA + venta.IDSucursal.ToString()] = venta.Unidades;
                // By lista
                if (calcularPrecio)
                {
                    // List prices are written on every historical row, from the SKU's price
                    // container.
                    GetSelectedListasPrecioAsList().ForEach(x =>
                    {
                        var colName = $"{COLUMN_NAME_PREFIX_LISTA_PRECIO}{x.GetEntityID().ID}";
                        rowActual[colName] = diccionarioPrecios[venta.IDSkuEmpresa].GetPrecio(x.GetEntityID().ID).PrecioIVAInc;
                    });
                }
            }
        }

        /// <summary>
        /// Flattens price entries to SKUs; a SKU priced in several lists appears once per list, so
        /// Distinct drops repeated entries. Null in gives null out.
        /// </summary>
        private static List<SKUEmpresaSelectionData> GetSKUEmpresasFromSKUPRecioEdit(List<SKUPrecioEdit> skusPrecioData)
        {
            return skusPrecioData == null
                ? null
                : skusPrecioData.Select(x => x.SKU).Distinct().ToList();
        }

        /// <summary>
        /// Null when nothing was selected; Cast throws InvalidCastException if the selected items
        /// are not ListaPrecioSelectionData.
        /// </summary>
        private List<ListaPrecioSelectionData> GetSelectedListasPrecioAsList()
        {
            return SelectedListasPrecio == null
                ? null
                : SelectedListasPrecio.Cast<ListaPrecioSelectionData>().ToList();
        }

        /// <summary>
        /// Brings the pivot's fields in line with the grid: a field is removed when its grid column
        /// is gone or kept out of the column chooser, and made visible when its column is visible.
        /// Fields are never hidden here. Missing columns get new fields, and dynamic ones go to the
        /// data area.
        /// </summary>
        private void CreatePivotGrid()
        {
            PivotData.BeginUpdate();
            foreach (var field in PivotData.Fields.ToList())
            {
                var column = GridData.Columns
                    .Where(x => x.FieldName == field.FieldName && x.ShowInColumnChooser)
                    .FirstOrDefault();
                if (column == null) PivotData.Fields.Remove(field);
                else if (column.Visible) field.Visible = true;
            }

            foreach (var column in GridData.Columns.Where(x => x.ShowInColumnChooser))
            {
                if (PivotData.Fields.Where(x => x.FieldName == column.FieldName).Any()) continue;
                var pivotField = new PivotGridField();
                pivotField.Visible = column.Visible;
                // Keeps the grid column so PivotData_CustomUnboundFieldData can read the grid's
                // cell value, including computed unbound columns.
                pivotField.Tag = column;
                pivotField.FieldName = column.FieldName;
                pivotField.Caption = column.Header?.ToString() ?? "";
                // Only String, Boolean and Integer unbound types are mapped; other types, such as
                // the Decimal of the valorized columns, leave the field's default.
                if (column.UnboundType == DevExpress.Data.UnboundColumnType.String)
                    pivotField.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
                if (column.UnboundType == DevExpress.Data.UnboundColumnType.Boolean)
                    pivotField.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.Boolean;
                if (column.UnboundType == DevExpress.Data.UnboundColumnType.Integer)
                    pivotField.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.Integer;
                pivotField.UnboundExpression = column.UnboundExpression;
                PivotData.Fields.Add(pivotField);

                if (IsDynamicColumnName(column.Name))
                {
                    pivotField.Area = DevExpress.Xpf.PivotGrid.FieldArea.DataArea;
                }
            }
            // StockData is assigned on every rebuild because the query replaces the DataTable
            // instance.
            PivotData.DataSource = StockData;
            PivotData.EndUpdate();
        }

        /// <summary>
        /// Fields without a GridColumn tag are left alone; tagged ones convert the pivot's list
        /// index to a grid row handle and take the grid's cell value.
        /// </summary>
        private void PivotData_CustomUnboundFieldData(object sender, PivotCustomFieldDataEventArgs e)
        {
            var column = e.Field.Tag as GridColumn;
            if (column == null) return;
            var handle = GridData.GetRowHandleByListIndex(e.ListSourceRowIndex);
            e.Value = GridData.GetCellValue(handle, column);
        }

        /// <summary>
        /// Clears the selected price lists, the SKU filter and the grid's filter string; existing
        /// rows and columns stay until the next query.
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedListasPrecio != null)
                    SelectedListasPrecio.Clear();
                if (SelectedListasPrecio != null)
                {
                    SelectedListasPrecio.Clear();
                    RaisePropertyChanged(this, x => x.SelectedListasPrecio);
                }
                SKUFilterControl.ClearFilter();
                GridData.FilterString = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridData_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            try
            {
                DataRowView dataRowView = GridData.GetRowByListIndex(e.ListSourceRowIndex) as DataRowView;
                if (dataRowView != null)
                {
                    e.Visible = ShowWithStock ? !dataRowView.Row.Field<bool>("TODOS_STOCK_CERO") : true;
                    e.Handled = e.Visible ? false : true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowWithStock_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshing re-runs GridData_CustomRowFilter with the new ShowWithStock value.
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowPrice_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Price columns and the price list panel follow the checkbox.
                ChangeColumnsVisibility();
                SpListaPrecio.Visibility = ShowPrice ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowCosto_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Costs are fetched before the visibility update so the cost column has values
                    // when it appears.
                    if (ShowCosto)
                    {
                        RetrieveCostos();
                    }
                    ChangeColumnsVisibility();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkMostrarEnTransito_Checked(object sender, RoutedEventArgs e)
        {
            ChangeColumnsVisibility();
        }

        /// <summary>
        /// Maps the four stock radio options and the flags to column visibility. For example,
        /// deposit-plus-transit with transit loaded shows per-branch SUM and AUDIT columns and
        /// ColTotalStockSum, while per-branch deposit and transit columns are hidden. Visibility
        /// and column-chooser presence are set together for most columns.
        /// </summary>
        private void ChangeColumnsVisibility()
        {
            // Returns while GridData does not exist yet.
            if (GridData == null) return;
            ColCosto.Visible = ShowCosto;
            ColTotalStock.Visible = ColTotalStock.ShowInColumnChooser = RbDepositoYTransito.IsSelected || RbSoloDeposito.IsSelected;
            // Transit totals need the last query to have loaded transit data and an option other
            // than deposit-only.
            ColTotalStockTransito.Visible = ColTotalStockTransito.ShowInColumnChooser = MercarderiaEnTransitoLoaded && (!RbSoloDeposito.IsSelected);
            ColTotalStockSum.Visible = ColTotalStockSum.ShowInColumnChooser = (MercarderiaEnTransitoLoaded && RbDepositoMasTransito.IsSelected);
            ColTotalVta.Visible = ColTotalVta.ShowInColumnChooser = VentaLoaded && ShowVenta;
            // The cost total shows with costs only while the transit total is hidden.
            ColTotalCostoSum.Visible = ShowCosto && !ColTotalStockTransito.Visible;
            // The audit total starts hidden on each call but remains available in the column
            // chooser.
            ColTotalStockAuditoria.Visible = false;
            ColTotalStockAuditoria.ShowInColumnChooser = true;
            //Columnas dinamicas por sucursal-precio.

            foreach (var column in GridData.Columns)
            {
                // Per-branch deposit columns show for every option except deposit-plus-transit.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_SUCURSAL))
                {
                    column.Visible = column.ShowInColumnChooser =
                        ((RbDepositoYTransito.IsSelected || RbSoloDeposito.IsSelected) || RbDepositoYTransitoYReservado.IsSelected);
                }

                // Reserved columns show only for the deposit, transit and reserved option, and
                // only if transit was loaded.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_RES))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (MercarderiaEnTransitoLoaded && RbDepositoYTransitoYReservado.IsSelected);
                }

                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_TRANSIT))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (MercarderiaEnTransitoLoaded && (RbDepositoYTransito.IsSelected || RbDepositoYTransitoYReservado.IsSelected));
                }

                // Audit columns show with any transit option, provided transit was loaded.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_AUDIT))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (MercarderiaEnTransitoLoaded && (RbDepositoYTransito.IsSelected || RbDepositoYTransitoYReservado.IsSelected || RbDepositoMasTransito.IsSelected));
                }

                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_SUM))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (MercarderiaEnTransitoLoaded && RbDepositoMasTransito.IsSelected);
                }

                // Available columns (deposit minus reserved) share the condition of the reserved
                // ones.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_DIS))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (MercarderiaEnTransitoLoaded && RbDepositoYTransitoYReservado.IsSelected);
                }

                // The sales style is reapplied on every call along with visibility.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_VENTA))
                {
                    column.Visible = column.ShowInColumnChooser = VentaLoaded && ShowVenta;
                    column.Style = ((Style)FindResource("GridColumnVentaStyle"));
                }

                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_LISTA_PRECIO))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (SelectedListasPrecio != null && SelectedListasPrecio.Count > 0 && ShowPrice);
                }

                // The three valorized columns follow the visibility of their total column as it
                // stands here, before the single-branch check below. With one branch, deposit-only
                // and prices on, COL_VAL_DEP_ columns show although ColTotalStock is then hidden.
                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_SUM))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (SelectedListasPrecio != null && SelectedListasPrecio.Count > 0 && ShowPrice && ColTotalStockSum.Visible);
                }

                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_DEP))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (SelectedListasPrecio != null && SelectedListasPrecio.Count > 0 && ShowPrice && ColTotalStock.Visible);
                }

                if (column.Name.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_TRAN))
                {
                    column.Visible = column.ShowInColumnChooser =
                        (SelectedListasPrecio != null && SelectedListasPrecio.Count > 0 && ShowPrice && ColTotalStockTransito.Visible);
                }

                // Sale-condition columns are shown only in historical mode.
                if (column.Name.Equals("ColCostoVenta"))
                    column.Visible = ShowHistorico;
                if (column.Name.Equals("ColPrecioVenta"))
                    column.Visible = ShowHistorico;
                if (column.Name.Equals("ColMonedaVenta"))
                    column.Visible = ShowHistorico;
                if (column.Name.Equals("ColSaldoVenta"))
                    column.Visible = ShowHistorico;
                if (column.Name.Equals("ColUltimaFechaVenta"))
                    column.Visible = ShowHistorico;
            }

            // General totals show only when the last query covered more than one branch.
            if (ColTotalStock.Visible)
                ColTotalStock.Visible = SelectedScursalesCount > 1;

            if (ColTotalStockTransito.Visible)
                ColTotalStockTransito.Visible = SelectedScursalesCount > 1;

            if (ColTotalStockSum.Visible)
                ColTotalStockSum.Visible = SelectedScursalesCount > 1;

            if (ColTotalVta.Visible)
                ColTotalVta.Visible = SelectedScursalesCount > 1;

            // Column widths are refitted after the visibility changes.
            GridControlHelper.BestFitColumns(GridData);

            if (PivotData.IsVisible)
            {
                CreatePivotGrid(); //mejor recrear aca que en el change de visibility porq los fields estan desincronizados
            }
        }




        /// <summary>
        /// The Talle column shows only in SKU mode; with event args it also needs the new unit to
        /// use sizes. EsSaldo is always shown, with its label taken from Labels.
        /// </summary>
        private void SKUFilterControl_UnidadGestionChanged(object sender, UnidadGestionChangedEventArgs e)
        {
            try
            {
                _skuHelper.TalleColumn.Visible = (e == null)
                                                     ? !agruparPorProducto
                                                     : (!agruparPorProducto && (e.NewValue != null && e.NewValue.UsaTalles));
                _skuHelper.EsSaldoColumn.Visible = true;
                _skuHelper.EsSaldoColumn.Header = Labels.ConsolidadoStockAFecha_ColumnEsSaldoHoy;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void bGroupPrd_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Grouping by product code hides the product name column, which the group rows
                // stand in for; ungrouping brings it back.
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
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds the preview's detail line from the selected branch names, ordered by ID, and the
        /// SKU filter text, then hands the grid to the print helper. With branches A and B it reads
        /// "Filtro Artículos:  Sucursales = { A, B } " followed by the filter text.
        /// </summary>
        public void PrintGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    string detallesPreview = "Filtro Artículos:  ";

                    var selectedSucursales = LstSucursales.SelectedItems.Cast<Sucursal>().OrderBy(x => x.IDSucursal);

                    if (selectedSucursales.Any())
                    {
                        detallesPreview += "Sucursales = { ";
                        foreach (var suc in selectedSucursales)
                            detallesPreview += suc.Nombre + ", ";
                        // Removes the separator left after the last branch name.
                        if (detallesPreview.EndsWith(", "))
                            detallesPreview = detallesPreview.Substring(0, detallesPreview.Length - 2);
                        detallesPreview += " } ";
                    }

                    detallesPreview += SKUFilterControl.GetFilterAsString();

                    GridControlHelper.PrintGridPreview(e.Item, ContainerWindow, App.SessionManager.Sucursal, App.SessionManager.Usuario, Titulo, wait, detallesPreview);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkShowHistorico_Checked(object sender, RoutedEventArgs e)
        {
            // Historical mode forces SKU grouping, since historical rows are keyed by SKU id.
            RbAgruparPorSKU.IsSelected = true;
        }

        private void ChkShowVenta_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning sales off also turns historical mode off, both the checkbox and the
            // property.
            ChkShowHistorico.IsChecked = false;
            ShowHistorico = false;
        }

        private void RbAgruparPorPrducto_Selected(object sender, RoutedEventArgs e)
        {
            // The product-grouping alert label shows only while that radio is selected.
            lblAlertaProducto.Visibility = Visibility.Visible;
        }

        private void RbAgruparPorPrducto_Unselected(object sender, RoutedEventArgs e)
        {
            lblAlertaProducto.Visibility = Visibility.Collapsed;
        }

        private void ComboBoxEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                // Stores the combo's selection; the query, the column creators and
                // ChangeColumnsVisibility read it through SelectedListasPrecio.
                SelectedListasPrecio = ((ComboBoxEdit)sender).SelectedItems;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ViewNroSerieLote_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing unless lot-based stock management is enabled.
                if (!PrincipalBase.GestionStockPorLoteHabilitado)
                    return;
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // The popup is filled with series from DummyData.
                    Misc.ConsultaSerieLote consulta = new Misc.ConsultaSerieLote(App, DummyData.GetInstance().GetSeriesDisponibles(1, 5));
                    consulta.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            // Search callback for a price list, delegated to the base SelectEntity.
            return this.SelectEntity<ListaPrecio>(wait);
        }

        private object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            // Returns the first price list matching the code, or null when none matches.
            return Facade.GetListasPreciosByFilters(code, null, false).FirstOrDefault();
        }

        #region LoadStuff

        /// <summary>
        /// Loads the company with the path Sucursales[0].Depositos, keeps non-deleted branches
        /// ordered by abbreviation, and moves the session branch to the front. Returns without
        /// loading when the session has no company.
        /// </summary>
        private void LoadSucursales()
        {
            if (App.SessionManager.Empresa == null)
                return;
            Empresa e = Facade.GetEmptyObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper, true, x => x.Sucursales[0].Depositos);
            // s is the session branch as found in the loaded company, or null when the session has
            // none or it is not among the company's branches.
            Sucursal s = App.SessionManager.Sucursal != null ? e.Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault() : null;
            // Except removes s from the filtered list so the insert below does not duplicate it. s
            // itself skips the Borrado filter.
            Sucursales = e.Sucursales
                .Where(x => !x.Borrado)
                .OrderBy(x => x.DescripcionAbreviada)
                .Except(new List<Sucursal> { s }).ToList();
            if (s != null)
                Sucursales.Insert(0, s);
            // The list control re-sorts by Borrado descending, then by name, so the order built in
            // Sucursales does not carry over; a deleted session branch would sort first.
            LstSucursales.ItemsSource = Sucursales
                .OrderByDescending(x => x.Borrado)
                .ThenBy(x => x.Nombre);

            // With a single branch it is preselected so a query can run without choosing.
            if (Sucursales != null && Sucursales.Count == 1)
                LstSucursales.SelectAll();
        }

        /// <summary>
        /// Discards the previous table, builds the fixed schema of the new one with its composite
        /// key, and removes last query's dynamic grid columns and their summaries. Branch and price
        /// list columns are added afterwards by the column creators.
        /// </summary>
        private void PrepareDataStructures()
        {
            if (StockData != null)
            {
                StockData.Clear();
                StockData.Dispose();
                // Done while the old table is still bound, before the new instance replaces it.
                GridData.RefreshData(); //con el StockData.Clear no alcanza parece q el gridControl mantiene un datasource interno que hay q refrescar, SIN mantiene los datos x sucursal de ser el mismo producto
            }
            StockData = new DataTable();
            var pk = new DataColumn("ID_SKU_EMPRESA", typeof(long));
            StockData.Columns.Add(pk);
            StockData.Columns.Add("CODIGO_PROD", typeof(string));
            StockData.Columns.Add("NOMBRE_PROD", typeof(string));
            StockData.Columns.Add("NOMBRE_SKU", typeof(string));
            StockData.Columns.Add("CODIGO_INTERNO", typeof(string));
            StockData.Columns.Add("COSTO_ACTUAL", typeof(decimal));
            StockData.Columns.Add("ALIQUIDAR", typeof(bool));
            StockData.Columns.Add("IMAGEN", typeof(Byte[]));
            StockData.Columns.Add("IDIMAGEN", typeof(long));
            var pk2 = new DataColumn("MONEDA_VENTA", typeof(string));
            var pk3 = new DataColumn("COSTO_VENTA", typeof(decimal));
            var pk4 = new DataColumn("PRECIO_VENTA", typeof(decimal));
            var pk5 = new DataColumn("SALDO_VENTA", typeof(bool));
            var pk6 = new DataColumn("ULTIMA_FECHA_VENTA", typeof(DateTime));
            var pk7 = new DataColumn("CALIDAD_NOMBRE", typeof(string));
            var pk8 = new DataColumn("FECHA_INICIO_VENTA", typeof(DateTime));
            StockData.Columns.Add(pk2);
            StockData.Columns.Add(pk3);
            StockData.Columns.Add(pk4);
            StockData.Columns.Add(pk5);
            StockData.Columns.Add(pk6);
            StockData.Columns.Add(pk7);
            StockData.Columns.Add(pk8);
            StockData.Columns.Add("TODOS_STOCK_CERO", typeof(bool));
            StockData.Columns.Add("TOTAL_GENERAL_STOCK", typeof(double));
            StockData.Columns.Add("TOTAL_GENERAL_STOCK_TRANSITO", typeof(double));
            StockData.Columns.Add("TOTAL_GENERAL_VENTA", typeof(double));
            StockData.Columns.Add("PROVEEDOR", typeof(string));
            StockData.Columns.Add("TOTAL_GENERAL_STOCK_AUDIT", typeof(double));

            // Key is (ID_SKU_EMPRESA, SALDO_VENTA, PRECIO_VENTA, COSTO_VENTA, CALIDAD_NOMBRE), so
            // one SKU can hold its stock row plus one row per sale condition, e.g. (7, false, 0,
            // 0, q) and (7, false, 60, 40, q). Adding a row with an existing key throws
            // ConstraintException, and Rows.Find relies on this key.
            StockData.PrimaryKey = new DataColumn[] { pk, pk5, pk4, pk3, pk7 };

            // Dynamic columns are found by Name, which the creators set equal to FieldName.
            var dynColumns = GridData.Columns
                .Where(x => IsDynamicColumnName(x.Name))
                .ToList();
            dynColumns.ForEach(x => GridData.Columns.Remove(x));
            var dynSummaries = new List<GridSummaryItem>();
            // Summaries are matched by their Tag, which the creators set to the column's field
            // name.
            foreach (GridSummaryItem x in GridData.TotalSummary)
            {
                var tag = x.Tag.ToStringOrEmpty() ?? "";
                if (IsDynamicColumnName(tag))
                    dynSummaries.Add(x);
            }
            foreach (var x in dynSummaries)
                GridData.TotalSummary.Remove(x);
        }

        /// <summary>
        /// True when the name or tag starts with any dynamic column prefix; used to clean up old
        /// columns and summaries and to put pivot fields in the data area.
        /// </summary>
        private static bool IsDynamicColumnName(string tagOrName)
        {
            return tagOrName.StartsWith(COLUMN_NAME_PREFIX_LISTA_PRECIO)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_SUCURSAL)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_RES)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_TRANSIT)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_AUDIT)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_SUM)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_DIS)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_VENTA)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_DEP)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_TRAN)
                || tagOrName.StartsWith(COLUMN_NAME_PREFIX_VALORIZADO_SUM);
        }

        /// <summary>
        /// Adds seven double columns for one branch: deposit, reserved, transit, audit, total,
        /// available and sales. Each gets a DataTable column, a read-only grid column with Name
        /// equal to FieldName for the prefix checks, and a Sum total summary tagged with the field
        /// name so PrepareDataStructures can remove it. The initial visibility set here is replaced
        /// by ChangeColumnsVisibility right after creation.
        /// </summary>
        private void CreateSucursalColumns(Sucursal suc)
        {
            // The branch ID becomes the suffix of every column name for this branch.
            string sucId = suc.ID.ToString();

            #region Sucursal colum

            StockData.Columns.Add(COLUMN_NAME_PREFIX_SUCURSAL + sucId, typeof(System.Double));
            var col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_SUCURSAL + sucId
            };
            col.Name = col.FieldName;
            // The full branch name goes in the tooltip, the abbreviation in the header.
            col.HeaderToolTip = suc.Nombre;
            col.Header = suc.DescripcionAbreviada;
            col.Visible = col.ShowInColumnChooser = RbDepositoYTransito.IsSelected || RbSoloDeposito.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            GridData.Columns.Add(col);

            var tsi = GridData.TotalSummary;
            var si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);


            // Reserved column; with the summary below it totals reserved stock for this branch
            // across visible rows.
            StockData.Columns.Add(COLUMN_NAME_PREFIX_RES + sucId, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_RES + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (RESERVADO)";
            col.Header = suc.DescripcionAbreviada + " (RES)";
            col.Visible = col.ShowInColumnChooser = RbDepositoYTransito.IsSelected || RbSoloDeposito.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Transit column, styled with GridColumnTransitStyle; unlike the deposit and reserved
            // columns its width is not fixed.
            StockData.Columns.Add(COLUMN_NAME_PREFIX_TRANSIT + sucId, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_TRANSIT + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (TRANSITO)";
            col.Header = suc.DescripcionAbreviada + " (TRANS)";
            col.Visible = col.ShowInColumnChooser = RbDepositoYTransito.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            col.Style = ((Style)FindResource("GridColumnTransitStyle"));
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            //AUDITORÍA
            StockData.Columns.Add(COLUMN_NAME_PREFIX_AUDIT + sucId, typeof(System.Double));
            // Audit column, styled with GridColumnAuditoriaStyle.
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_AUDIT + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (AUDITORÍA)";
            col.Header = suc.DescripcionAbreviada + " (AUDIT)";
            col.Visible = col.ShowInColumnChooser = RbDepositoYTransito.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            col.Style = ((Style)FindResource("GridColumnAuditoriaStyle"));
            GridData.Columns.Add(col);
            
            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Total column; its values are deposit plus transit, computed when rows are filled.
            StockData.Columns.Add(COLUMN_NAME_PREFIX_SUM + sucId, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_SUM + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (TOTAL)";
            col.Header = suc.DescripcionAbreviada + " (TOT)";
            col.Visible = col.ShowInColumnChooser = RbDepositoMasTransito.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Available column; its values are deposit minus reserved, computed when rows are
            // filled.
            StockData.Columns.Add(COLUMN_NAME_PREFIX_DIS + sucId, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_DIS + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (DISPONIBLE)";
            col.Header = suc.DescripcionAbreviada + " (DISP)";
            col.Visible = col.ShowInColumnChooser = RbDepositoYTransitoYReservado.IsSelected;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Sales column; its initial visibility follows ShowVenta.
            StockData.Columns.Add(COLUMN_NAME_PREFIX_VENTA + sucId, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = COLUMN_NAME_PREFIX_VENTA + sucId
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = suc.Nombre + " (VENTA)";
            col.Header = suc.DescripcionAbreviada + " (VTA)";
            col.Visible = col.ShowInColumnChooser = ShowVenta;
            col.MinWidth = 10;
            col.Width = 80;
            col.AllowEditing = DefaultBoolean.False;
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            #endregion Sucursal colum
        }

        /// <summary>
        /// Adds one bound price column per list and three unbound valorized columns that multiply a
        /// total by that price. All four are pinned right and share one TextEditSettings. Only the
        /// valorized columns get Sum summaries.
        /// </summary>
        private void CreateListaPrecioColumns(ListaPrecioSelectionData lista)
        {
            // The backslash makes the mask show the currency symbol literally before a number with
            // two decimals and thousands separators.
            var mask = @"\" + lista.MonedaSimbolo + " ###,###,###,##0.00";
            var textEdit = new TextEditSettings
            {
                Mask = mask,
                MaskUseAsDisplayFormat = true,
                AllowNullInput = true,
                NullValue = "",
                HorizontalContentAlignment = EditSettingsHorizontalAlignment.Right,
                MaskType = MaskType.Numeric
            };

            GridColumn col;
            #region Lista de precios

            var nombreCol = String.Format("{0}{1}", COLUMN_NAME_PREFIX_LISTA_PRECIO, lista.ID);
            // The bound price column is double; the row fillers store PrecioIVAInc or an average
            // of it here.
            StockData.Columns.Add(nombreCol, typeof(System.Double));
            col = new GridColumn()
            {
                FieldName = nombreCol
            };
            col.Name = col.FieldName;
            col.HeaderToolTip = lista.Descripcion;
            col.Header = lista.Nombre;
            col.Visible = true;
            col.Width = 50;
            col.MinWidth = 10;
            col.Fixed = FixedStyle.Right;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            col.EditSettings = textEdit;
            col.Style = GetTipoListaPrecioStyle(lista.TipoListaPrecios, false);
            GridData.Columns.Add(col);

            #endregion Lista de precios

            // Stock value in deposit for this list: TOTAL_GENERAL_STOCK times the list price, e.g.
            // 12 units at 150 give 1800.
            var nombreColVal = String.Format("{0}{1}", COLUMN_NAME_PREFIX_VALORIZADO_DEP, lista.ID);
            col = new GridColumn()
            {
                FieldName = nombreColVal
            };
            col.Name = col.FieldName;
            col.Header = Labels.ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncDepo + " " + lista.Nombre;
            col.UnboundExpression = string.Format("[TOTAL_GENERAL_STOCK] * [{0}]", nombreCol);
            col.UnboundType = UnboundColumnType.Decimal;
            col.Visible = true;
            col.Width = 50;
            col.Fixed = FixedStyle.Right;
            col.MinWidth = 10;
            col.EditSettings = textEdit;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            col.Style = GetTipoListaPrecioStyle(lista.TipoListaPrecios, true);
            GridData.Columns.Add(col);

            var tsi = GridData.TotalSummary;
            var si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Value of goods in transit: TOTAL_GENERAL_STOCK_TRANSITO times the list price, styled
            // like the other transit columns.
            nombreColVal = String.Format("{0}{1}", COLUMN_NAME_PREFIX_VALORIZADO_TRAN, lista.ID);
            col = new GridColumn()
            {
                FieldName = nombreColVal
            };
            col.Name = col.FieldName;
            col.Header = Labels.ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncTran + " " + lista.Nombre;
            col.UnboundExpression = string.Format("[TOTAL_GENERAL_STOCK_TRANSITO] * [{0}]", nombreCol);
            col.UnboundType = UnboundColumnType.Decimal;
            col.Visible = true;
            col.Width = 50;
            col.Fixed = FixedStyle.Right;
            col.MinWidth = 10;
            col.EditSettings = textEdit;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            col.Style = ((Style)FindResource("GridColumnTransitStyle"));
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);

            // Summed-stock value column, shown only while ColTotalStockSum is visible.
            nombreColVal = String.Format("{0}{1}", COLUMN_NAME_PREFIX_VALORIZADO_SUM, lista.ID);
            col = new GridColumn()
            {
                FieldName = nombreColVal
            };
            col.Name = col.FieldName;
            col.Header = Labels.ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncSum + " " + lista.Nombre;
            col.UnboundExpression = string.Format("[TOTAL_GENERAL_STOCK_SUM] * [{0}]", nombreCol);
            col.UnboundType = UnboundColumnType.Decimal;
            col.Visible = true;
            col.Width = 50;
            col.Fixed = FixedStyle.Right;
            col.MinWidth = 10;
            col.EditSettings = textEdit;
            col.AllowEditing = DefaultBoolean.False;
            col.FixedWidth = true;
            col.Style = GetTipoListaPrecioStyle(lista.TipoListaPrecios, true);
            GridData.Columns.Add(col);

            tsi = GridData.TotalSummary;
            si = new GridSummaryItem();
            si.SummaryType = SummaryItemType.Sum;
            si.ShowInColumn = col.FieldName;
            si.FieldName = col.FieldName;
            si.Tag = col.FieldName;
            tsi.Add(si);
        }

        /// <summary>
        /// Chooses the column style resource for a list type; valorized columns use the Valorizado
        /// variants. Types without a case return null, which leaves the column's default style.
        /// </summary>
        private Style GetTipoListaPrecioStyle(TipoListaPrecios tipoListaPrecios, bool esValorizado)
        {
            if (esValorizado)
            {
                switch (tipoListaPrecios)
                {
                    case TipoListaPrecios.PRECIO_PUBLICO:
                        return ((Style)FindResource("GridColumnPrecioPublicoValorizadoStyle"));
                    case TipoListaPrecios.PRECIO_MINORISTA:
                        return ((Style)FindResource("GridColumnPrecioMayoristaValorizadoStyle"));
                    case TipoListaPrecios.PRECIO_COSTO:
                        return ((Style)FindResource("GridColumnPrecioCostoValorizadoStyle"));
                }
            }
            else
            {
                switch (tipoListaPrecios)
                {
                    case TipoListaPrecios.PRECIO_PUBLICO:
                        return ((Style)FindResource("GridColumnPrecioPublicoStyle"));
                    case TipoListaPrecios.PRECIO_MINORISTA:
                        return ((Style)FindResource("GridColumnPrecioMayoristaStyle"));
                    case TipoListaPrecios.PRECIO_COSTO:
                        return ((Style)FindResource("GridColumnPrecioCostoStyle"));
                }
            }
            return null;
        }
        #endregion LoadStuff
        #endregion "Metodos"

        /// <summary>
        /// Fetches costs for every SKU id in SKUsEmpresaDatas and writes COSTO_ACTUAL on existing
        /// rows. Nothing happens when no SKU is loaded.
        /// </summary>
        private void RetrieveCostos()
        {
            if (SKUsEmpresaDatas.Any())
            {
                try
                {
                    // Grid and table loading are suspended while cells are written and resumed in
                    // finally, followed by a refresh.
                    GridData.BeginDataUpdate();
                    StockData.BeginLoadData();
                    Costos = Facade.GetCostosSKUs(SKUsEmpresaDatas.Keys, true, null);
                    foreach (var r in StockData.AsEnumerable())
                    {
                        // In product mode the row's ID is a product ID, so the product's SKUs are
                        // looked up through SKUsEmpresaDatas.
                        if (agruparPorProducto)
                        {
                            decimal costo = 0;
                            var productoID = r.Field<long>("ID_SKU_EMPRESA");
                            // The product's cost is set only when its SKUs agree to two decimals:
                            // 10.004 and 10.001 both round to 10.00, so 10.004 stays.
                            var listaSKUs = SKUsEmpresaDatas.Where(x => x.Value.IDProducto == productoID).Select(x => x.Key);
                            foreach (var skuID in listaSKUs)
                            {
                                Tuple<EntityID<SKUEmpresa>, decimal, string> costoItem;
                                if (!Costos.TryGetValue(skuID, out costoItem))
                                {
                                    // A SKU of the product without a cost blanks the cell and
                                    // stops checking the rest.
                                    r["COSTO_ACTUAL"] = DBNull.Value;
                                    break;
                                }
                                else if (costo != 0 && Math.Round(costo, 2) != Math.Round(costoItem.Item2, 2))
                                {
                                    // A cost that differs after rounding blanks the cell: 10 then
                                    // 12 give DBNull. A zero seen after a non-zero cost also
                                    // counts as different, while a zero before any non-zero cost
                                    // is passed over.
                                    r["COSTO_ACTUAL"] = DBNull.Value;
                                    break;
                                }
                                else if (costo == 0 && costoItem.Item2 != 0)
                                {
                                    // The first non-zero cost becomes the reference and is written
                                    // at once.
                                    costo = costoItem.Item2;
                                    r.SetField<decimal>("COSTO_ACTUAL", costoItem.Item2);
                                }
                            }
                        }
                        else
                        {
                            // In SKU mode a zero or missing cost leaves COSTO_ACTUAL as it was;
                            // historical rows of the same SKU get the same cost as its stock row.
                            var skusEmpresaID = r.Field<long>("ID_SKU_EMPRESA");
                            Tuple<EntityID<SKUEmpresa>, decimal, string> costoItem;
                            if (Costos.TryGetValue(skusEmpresaID, out costoItem) && costoItem.Item2 != 0)
                                r.SetField<decimal>("COSTO_ACTUAL", costoItem.Item2);
                        }

                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    StockData.EndLoadData();
                    GridData.EndDataUpdate();
                    GridData.RefreshData();
                }
            }
        }

        /// <summary>
        /// Cycles three layouts: grid only, then grid above pivot, then pivot only, then grid only
        /// again. Print and export target whichever control is the main view, and the grid-only
        /// buttons are disabled in pivot-only mode. Any other visibility combination throws.
        /// </summary>
        private void bChangeView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (GridData.Visibility == Visibility.Visible && PivotData.Visibility == Visibility.Collapsed)
            {
                PivotData.Visibility = Visibility.Visible;
                Grid.SetRow(GridData, 0); //siempre arriba
                Grid.SetRow(PivotData, 1); //siempre abajo
                Grid.SetRowSpan(GridData, 1);
                Grid.SetRowSpan(PivotData, 1);
                bPrintPreview.CommandTarget = PivotData;
                bExportExcel.CommandTarget = PivotData;
                showCategories.IsEnabled = bUnboundcCol.IsEnabled = bGroupPrd.IsEnabled = true;
            }
            else if (GridData.Visibility == Visibility.Visible && PivotData.Visibility == Visibility.Visible)
            {
                // Pivot-only: the grid is collapsed and both controls span the two rows.
                GridData.Visibility = Visibility.Collapsed;
                Grid.SetRow(GridData, 0);
                Grid.SetRow(PivotData, 0);
                Grid.SetRowSpan(GridData, 2);
                Grid.SetRowSpan(PivotData, 2);
                bPrintPreview.CommandTarget = PivotData;
                bExportExcel.CommandTarget = PivotData;
                showCategories.IsEnabled = bUnboundcCol.IsEnabled = bGroupPrd.IsEnabled = false;
            }
            else if (GridData.Visibility == Visibility.Collapsed && PivotData.Visibility == Visibility.Visible)
            {
                // Back to grid only; the pivot is collapsed and the grid spans both rows.
                GridData.Visibility = Visibility.Visible;
                PivotData.Visibility = Visibility.Collapsed;
                Grid.SetRow(GridData, 0); //siempre arriba
                Grid.SetRow(PivotData, 1); //siempre abajo
                Grid.SetRowSpan(GridData, 2);
                Grid.SetRowSpan(PivotData, 2);
                bPrintPreview.CommandTarget = GridData.View;
                bExportExcel.CommandTarget = GridData.View;
                showCategories.IsEnabled = bUnboundcCol.IsEnabled = bGroupPrd.IsEnabled = true;
            }
            else
                throw new ErrorDeProgramacionException("No debe llegar aca.");
        }

        private void RadioButtonList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Radio changes update visibility only; data loaded by the last query is not
            // refetched.
            ChangeColumnsVisibility();
        }

        private void ButtonCopyFechaStock_Click(object sender, RoutedEventArgs e)
        {
            // Copies the stock date into the end of the sales range and notifies the binding.
            FechaVentaHasta = FechaStock;
            RaisePropertyChanged(this, x => x.FechaVentaHasta);
        }

        /// <summary>
        /// Adds four ascending sorts: product code, quality, size and last sale date. They are
        /// added to GridData.SortInfo without clearing it first.
        /// </summary>
        private void SortGridData()
        {
            GridSortInfo sortInfo = new GridSortInfo("CODIGO_PROD", ListSortDirection.Ascending);
            GridData.SortInfo.Add(sortInfo);

            sortInfo = new GridSortInfo(_skuHelper.CalidadColumn.FieldName, ListSortDirection.Ascending);
            GridData.SortInfo.Add(sortInfo);

            sortInfo = new GridSortInfo(_skuHelper.TalleColumn.FieldName, ListSortDirection.Ascending);
            GridData.SortInfo.Add(sortInfo);

            sortInfo = new GridSortInfo("ULTIMA_FECHA_VENTA", ListSortDirection.Ascending);
            GridData.SortInfo.Add(sortInfo);
        }
    }
}
