/*
 * Builds a replenishment ("pull") order proposal that moves stock from an origin branch to a
 * destination branch and deposit. The user picks the branches and a product filter, then a query
 * joins stock at the origin, stock at the destination and destination sales in a date window into
 * editable PedidoPull rows. Quantities to order are typed in the grid, copied from sales, or reset
 * to zero, and each row is validated against the origin stock. GeneratePedidos turns the rows into
 * order tuples for the facade, and Preview and Accept show the result; Accept also saves it and
 * re-runs the query. StockData and the selected Sucursal/Deposito properties are state shared by
 * all handlers, and changing the origin clears StockData.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Carousel;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Misc;
using MileLio.Server.BL.Model.ReportsDTO;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
namespace MileLio.Commons.UI.Stock
{
    public partial class PedidosPull : CasoUso
    {
        /// <summary>
        /// One grid row per SKU, comparing stock available at the origin with physical and
        /// theoretical stock at the destination and its sales in the chosen period.
        /// </summary>
        public class PedidoPull
        {
            public long IdSKUEmpresa { get; set; }
            public Int64 StockFisicoDestino { get; set; }
            public Int64 StockTeoricoDestino { get; set; }
            public Int64 StockDepOrigen { get; set; }
            public Sucursal SucursalOrigen { get; set; }
            public Sucursal SucursalDestino { get; set; }
            public Deposito DepositoDestino { get; set; }
            /// <summary>
            /// Edited in the grid and starting at 0; only rows with a value above 0 become order
            /// lines in GeneratePedidos.
            /// </summary>
            public Int64 CantPedir { get; set; }
            /// <summary>
            /// Units sold at the destination between FechaVentaDesde and FechaVentaHasta; it is 0
            /// when the sales report has no entry for the SKU.
            /// </summary>
            public Int64 Ventas { get; set; }
            public decimal IndiceRotacion
            {
                get
                {
                    // Returning 0 when either value is zero avoids a division by zero. Otherwise
                    // it is theoretical destination stock over sales, e.g. 45 / 20 = 2.25.
                    if (StockTeoricoDestino == 0 || Ventas == 0)
                        return 0;
                    return decimal.Round((decimal)StockTeoricoDestino / Ventas, 2);
                }
            }
            public DateTime? FechaInicioVenta { get; set; }
            public SKUEmpresaSelectionData  SKUEmpresa { get; internal set; }
        }

        /// <summary>
        /// The sales window defaults to the last 15 days, from midnight of today minus 15 up to the
        /// current time.
        /// </summary>
        public DateTime FechaVentaDesde { get; set; }
        public DateTime FechaVentaHasta { get; set; }
        public List<Sucursal> Sucursales { get; set; }
        public List<Sucursal> SucursalesOrigen { get; set; }
        public List<Sucursal> SucursalesDestino { get; set; }
        public List<Deposito> DepositoDestinoLookup { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        public Sucursal SucursalDestino { get; set; }
        public Deposito DepositoDestino { get; set; }
        public List<PedidoPull> StockData { get; set; }
        /// <summary>
        /// Upper limit of lines per generated order, passed to CreatePedidosFromPedidosPull; it
        /// defaults to 15.
        /// </summary>
        public int CantidadLineasPorPedido { get; set; }

        protected override System.Windows.Media.Visual ModificationControlContainer
        {
            get
            {
                return null;
            }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return null; }
        }

        #region Constructor/destructor
        /// <summary>
        /// Throws when no company is in session. The PEDIDO_REPOSICION_SUC_ORIGEN parameter is read
        /// from the session branch, or from the company when there is no branch, and is used later
        /// to preselect the origin.
        /// </summary>
        public PedidosPull(IIPointApp app)
            : base(app)
        {
            if (App.SessionManager.Empresa == null)
                throw new ErrorDeProgramacionException("No se puede entrar a Pedidos Pull si la empresa es nula.");

            ParametroInst paramSucOrigen = Facade.GetValorParametro(
                App.SessionManager.Sucursal ?? (ISTEntity)App.SessionManager.Empresa,
                ParametrosCodes.PEDIDO_REPOSICION_SUC_ORIGEN,
                true, this._QueryHelper);

            FechaVentaDesde = DateTime.Today.AddDays(-15);
            FechaVentaHasta = DateTime.Now;
            CantidadLineasPorPedido = 15;
            InitializeComponent();

            // Branches are loaded with their company and deposits, because destination deposit
            // lookups read Depositos directly from the branch objects.
            Sucursales = this.Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper, true,
                         x => x.Empresa,
                         x => x.Depositos).OrderBy(x => x.Nombre).ToList();
            // A branch user is locked to their own branch as destination. Only other branches can
            // be origins, and the destination deposit defaults to the branch's sales deposit.
            if (App.SessionManager.Sucursal != null) //Si el usuario es de sucursal, no puede cambiarse
            {
                this.CmbSucursalesDestino.IsEnabled = false;
                this.itemSucDestino.Visibility = Visibility.Collapsed;

                this.SucursalesDestino = Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).ToList();
                this.SucursalDestino = Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).ToList().FirstOrDefault();

                this.SucursalesOrigen = Sucursales.Where(x => x.ID != App.SessionManager.Sucursal.ID).ToList();

                TrackableCollection<Deposito> depositos = Sucursales.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault().Depositos;
                if (depositos != null)
                {
                    this.DepositoDestinoLookup = depositos.ToList();
                    this.DepositoDestino = depositos.Where(x => x.IDDeposito == App.SessionManager.Sucursal.IDDepositoVentas).FirstOrDefault();

                    this.CmbDepositoDestino.ItemsSource = depositos;
                    this.CmbDepositoDestino.SelectedItem = this.DepositoDestino;
                }
            }
            else
            {
                // A company-level user sees every branch as both origin and destination, and the
                // first branch is taken as the default destination.
                this.itemSucDestino.Visibility = Visibility.Visible;

                this.SucursalesOrigen = Sucursales;
                this.SucursalesDestino = Sucursales;
                this.SucursalDestino = this.SucursalesDestino.FirstOrDefault();
                DepositoDestinoLookup = this.SucursalDestino.Depositos.ToList();
            }

            // The origin is the branch whose IDSucursal matches the parameter's entity id when one
            // is set, and otherwise the first candidate. It stays null if the parameter points to
            // a branch not in SucursalesOrigen.
            this.SucursalOrigen = paramSucOrigen != null && paramSucOrigen.GetIDEntidad() != null
                                  ? this.SucursalesOrigen.Where(x => x.IDSucursal == paramSucOrigen.GetIDEntidad().Value).FirstOrDefault()
                                  : this.SucursalesOrigen.FirstOrDefault();
            this.CmbSucursalesOrigen.ItemsSource = this.SucursalesOrigen;
            this.CmbSucursalesDestino.ItemsSource = this.SucursalesDestino;

            // The origin-change handler is invoked directly, so company users get a destination
            // list that excludes the preselected origin and an empty StockData.
            this.CmbSucursales_SelectedIndexChanged(CmbSucursalesOrigen, null);
            RaisePropertyChanged(this, x => x.SucursalOrigen);
            RaisePropertyChanged(this, x => x.SucursalDestino);
            RaisePropertyChanged(this, x => x.DepositoDestino);
            RaisePropertyChanged(this, x => x.DepositoDestinoLookup);

            // The product filter control needs the facade and query helper before GetFilter can be
            // used in the query.
            this.ProdcutoFilterControl.Init(this.Facade, this._QueryHelper);
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Rows are built only after a non-empty product filter is given. SKUs come from that
        /// filter, and stock is fetched per distinct product: published origin stock and
        /// destination stock for the single destination branch. Destination sales in the date
        /// window, excluding delivery plans, are fetched as well. Destination stock and sales are
        /// keyed by SKU id so CreateStockDataRows can join them.
        /// </summary>
        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The origin stock column header shows the origin branch name so the grid
                    // shows which branch it refers to.
                    this.ColStockSucOrigen.Header = SucursalOrigen.Nombre;
                    StockData = new List<PedidoPull>();
                    List<Int64> sucursalesDestino = new List<Int64> { SucursalDestino.ID };

                    ProductoFilterParam prFilter = ProdcutoFilterControl.GetFilter();
                    if (prFilter.IsEmpty())
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, "Seleccione una unidad de gestión o ingrese una descripción de Producto a buscar", wait);
                        return;
                    }


                    var skusList = Facade.GetSKUsEmpresaByFilter(prFilter, PrincipalBase.SKUFilterCalidadesHabilitadas,
                              PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, false, null,
                              false, null, this._QueryHelper, false, includePeso: false);
                    // Stock queries take product ids, while the join is by SKU id; a product may
                    // yield several SKU entries.
                    var productoIdList = skusList.Select(x => new EntityID<Producto>(x.IDProducto)).Distinct().ToList();
                    var fotoStockOrigen = Facade.GetFotoStockOtrasSucursales(productoIdList, new List<long> { SucursalOrigen.ID }, publicados: true, disponiblesParaVenta: false, queryHelper: this._QueryHelper);
                    var stockDestino = Facade.GetConsultaStockSKUsEmpresa(productoIdList.Select(x => x.ID).ToList(), sucursalesDestino, true, this._QueryHelper).ToDictionary(x => x.IDSkuEmpresa);
                    
                    var ventas = Facade.GetVentasPorArticulo(skusList, sucursalesDestino, FechaVentaDesde, FechaVentaHasta, CommonFacade.TipoReporteVentas.TodosSinPlanDeEntrega, this._QueryHelper).ToDictionary(x => x.IDSkuEmpresa);
                    CreateStockDataRows(fotoStockOrigen, stockDestino, ventas, skusList.ToDictionary(x => x.ID));
                    this.RaisePropertyChanged(this, x => x.StockData);
                    this.searchExpander.IsExpanded = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Each origin stock entry is matched by its SKU id key against destination stock, sales
        /// and the filtered SKU data. Entries without SKU data or with origin stock of 0 or less
        /// are skipped. Missing destination or sales data becomes 0, e.g. origin 30, no destination
        /// record and 12 sold gives a row 30/0/0/12 with CantPedir 0.
        /// </summary>
        private void CreateStockDataRows(Dictionary<Int64, Common.BL.Model.StockSKUSucursales> stocksArticulosOrigen, Dictionary<Int64, ConsultaStock> stocksArticulosDestino, Dictionary<Int64, RptVentasPorArticulo> ventas, Dictionary<Int64, SKUEmpresaSelectionData> skuData)
        {
            foreach (var itemStockArtOrigen in stocksArticulosOrigen)
            {
                StockSKUSucursales stockArtOrigen = itemStockArtOrigen.Value;
                ConsultaStock stockArtDestino = null;
                RptVentasPorArticulo ventaArticulo = null;
                SKUEmpresaSelectionData skuD = null;

                stocksArticulosDestino.TryGetValue(itemStockArtOrigen.Key, out stockArtDestino);
                ventas.TryGetValue(itemStockArtOrigen.Key, out ventaArticulo);
                skuData.TryGetValue(itemStockArtOrigen.Key, out skuD);

                if (skuD == null)
                    continue; //si no tiene ese articulo, continuo con el otro

                // Convert.ToInt64 of a null nullable yields 0, so an entry with no StockTotal is
                // skipped like one with zero stock.
                if (Convert.ToInt64(stockArtOrigen?.StockTotal) <= 0)
                    continue;

                PedidoPull pedido = new PedidoPull()
                {
                    SKUEmpresa = skuD,
                    IdSKUEmpresa = stockArtOrigen.IDSkuEmpresa,
                    FechaInicioVenta = skuD.FechaInicioVenta,
                    StockDepOrigen = Convert.ToInt64(stockArtOrigen?.StockTotal),
                    StockFisicoDestino = Convert.ToInt64(stockArtDestino?.CantDeposito),
                    StockTeoricoDestino = Convert.ToInt64(stockArtDestino?.CantDisponibleTeorica),
                    Ventas = Convert.ToInt64(ventaArticulo?.Unidades),
                    SucursalDestino = this.SucursalDestino,
                    DepositoDestino = this.DepositoDestino,
                    SucursalOrigen = this.SucursalOrigen,
                    CantPedir = 0
                };
                this.StockData.Add(pedido);
            }
        }
        /// <summary>
        /// Resolves the grid row under the mouse and, when its SKU has an image id, opens the
        /// full-size image in a modal viewer.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int rHandle = this.GridData.View.GetRowHandleByMouseEventArgs(e);
            var x = this.GridData.GetRow(rHandle) as PedidoPull;

            if (x == null)
                return;
            if (x.SKUEmpresa.IDImagen == null)
                return;
            MileLio.Commons.UI.Misc.ImageViewer vw = new ImageViewer(this.Facade.GetFullSizeImage(x.SKUEmpresa.IDImagen.Value), null, null, null);
            vw.ShowDialog();
        }
        #region Contextualizacion de datos de la Vista en la grilla
        /// <summary>
        /// Pivot unbound fields carry their source grid column in Tag. The value is read from the
        /// grid cell of the same list row, so the pivot shows what the grid shows, including edited
        /// quantities.
        /// </summary>
        private void PivotData_CustomUnboundFieldData(object sender, PivotCustomFieldDataEventArgs e)
        {
            var oColumn = (e.Field.Tag as GridColumn);
            if (oColumn == null)
                return;

            int rHandle = this.GridData.GetRowHandleByListIndex(e.ListSourceRowIndex);
            e.Value = this.GridData.GetCellValue(rHandle, oColumn);
        }
        #endregion
        /// <summary>
        /// Discards the query results so the grid becomes empty.
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StockData = null;
                RaisePropertyChanged(this, x => x.StockData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Keeps only rows with CantPedir above 0 whose origin and destination differ, as tuples
        /// (SKU id, destination branch id, quantity as double, destination deposit id). The facade
        /// groups these into orders from the origin with at most CantidadLineasPorPedido lines;
        /// with no data the result is an empty list.
        /// </summary>
        private List<PedidoSelectionData> GeneratePedidos()
        {
            List<PedidoSelectionData> pedidosGenerados = new List<PedidoSelectionData>();
            if (StockData != null && StockData.Any())
            {
                List<Tuple<Int64, Int64, double, Int64>> pedidosItems = StockData.Where(l => l.CantPedir > 0 && l.SucursalOrigen.ID != l.SucursalDestino.ID)
                                                                                 .Select(l => new Tuple<Int64, Int64, double, Int64>(l.IdSKUEmpresa, l.SucursalDestino.ID, l.CantPedir, l.DepositoDestino.IDDeposito)).ToList();

                pedidosGenerados = Facade.CreatePedidosFromPedidosPull(SucursalOrigen.ID, pedidosItems, CantidadLineasPorPedido);
            }
            return pedidosGenerados;
        }

        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    var pedidosGenerados = this.GeneratePedidos();
                    // The facade result is checked for both null and empty before the read-only
                    // popup (false flag) is shown.
                    if (pedidosGenerados == null || pedidosGenerados.Count == 0)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, "No hay pedidos", wait);
                        return;
                    }

                    var vw = new PreviewPedidosPopup(App, pedidosGenerados, false);
                    vw.ShowPopup(Application.Current.MainWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds the orders and shows them in a confirming popup. Only when the popup returns true
        /// is each order stamped with the currently selected destination deposit, tagged as
        /// replenishment and set to Observado before saving. The query is then re-run so the grid
        /// reflects the new stock.
        /// </summary>
        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    var pedidosGenerados = this.GeneratePedidos();
                    var vw = new PreviewPedidosPopup(App, pedidosGenerados, true);
                    vw.ConfirmPedidos = true;
                    if (vw.ShowPopup(Application.Current.MainWindow, wait))
                    {
                        if (pedidosGenerados == null)
                        {
                            MessageHandler.ShowErrorMessage(this.ContainerWindow, "Sin pedidos", wait);
                            return;
                        }

                        pedidosGenerados.ForEach(ped =>
                        {
                            ped.IDDepositoDestino = DepositoDestino.IDDeposito;
                            // The text is appended to any existing description with no separator.
                            ped.Descripcion += "REPOSICIÓN";
                            ped.EstadoPedido = MileLio.Commons.Utils.EstadoPedido.Observado;
                        });

                        Facade.SavePedidos(pedidosGenerados);

                        MessageHandler.ShowInformationMessage(this.ContainerWindow,
                                                                   $"Se generaron {pedidosGenerados.Count} pedido/s", wait);
                        IsModified = false;
                        // Passing null arguments is enough because the query handler reads only
                        // the screen's properties and controls.
                        BtnConsultar_Click(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The modified flag is cleared before closing, so Close is not reached while the screen is
        /// still marked as modified.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    this.IsModified = false;
                    this.Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Any origin change drops the current results. For company users, the destination list
        /// becomes every branch except the origin, the default destination is the first of those,
        /// and the deposit combo follows that branch. For branch users, the property is replaced
        /// with an empty list without touching the combo or raising a change.
        /// </summary>
        private void CmbSucursales_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                this.StockData = null;
                RaisePropertyChanged(this, x => x.StockData);
                if (this.SucursalOrigen != null && App.SessionManager.Sucursal == null)
                {
                    this.SucursalesDestino = this.Sucursales.Where(x => x.ID != this.SucursalOrigen.ID).ToList();
                    this.SucursalDestino = this.Sucursales.Where(x => x.ID != this.SucursalOrigen.ID).ToList().FirstOrDefault();
                    this.CmbSucursalesDestino.ItemsSource = this.SucursalesDestino;
                    this.CmbDepositoDestino.ItemsSource = this.SucursalDestino.Depositos;
                    RaisePropertyChanged(this, x => x.SucursalDestino);
                    RaisePropertyChanged(this, x => x.SucursalesDestino);
                    RaisePropertyChanged(this, x => x.DepositoDestino);
                    RaisePropertyChanged(this, x => x.DepositoDestinoLookup);

                }
                else this.SucursalesDestino = new List<Sucursal>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// The deposit combo is refilled from the new destination branch, preferring its sales
        /// deposit and falling back to its first deposit, or null when it has none.
        /// </summary>
        private void CmbSucursalesDestino_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            this.CmbDepositoDestino.ItemsSource = this.SucursalDestino.Depositos;

            var deposito = this.SucursalDestino.Depositos.Where(x => x.IDDeposito == this.SucursalDestino.IDDepositoVentas).SingleOrDefault();
            if (deposito != null)
            {
                this.CmbDepositoDestino.SelectedItem = deposito;
            }
            else
            {
                this.CmbDepositoDestino.SelectedItem = this.SucursalDestino.Depositos.FirstOrDefault();
            }
        }

        /// <summary>
        /// Proposes ordering exactly what sold in the window, e.g. 12 units sold sets CantPedir to
        /// 12. The grid is refreshed because the rows raise no change notifications of their own.
        /// </summary>
        private void BtnRepornerAuto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (PedidoPull pedidoPull in StockData)
                {
                    pedidoPull.CantPedir = pedidoPull.Ventas;
                }
                RaisePropertyChanged(this, x => x.StockData);
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }



        private void ProdcutoFilterControl_ClearFilterClick(object sender, RoutedEventArgs e)
        {

        }

        private void ProdcutoFilterControl_DelegatedSearch(object sender, SKUSearchDelegatedEventArgs e)
        {

        }


        #endregion

        /// <summary>
        /// After confirmation, every row's quantity goes back to 0; when there are no results
        /// nothing is changed.
        /// </summary>
        private void BtnReestableces_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageHandler.ShowConfirmationMessage(this.ContainerWindow, "Se reiniciará el Pedido cambiando todas las cantaidades a 0. ¿Desea continuar?"))
                return;
            this.StockData?.ForEach(x => x.CantPedir = 0);
            this.GridData.RefreshData();
        }

        /// <summary>
        /// Reads the focused row and marks it invalid when the quantity exceeds origin stock. Equal
        /// is allowed, e.g. stock 30 accepts 30 and rejects 31.
        /// </summary>
        private void TableView_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            PedidoPull currPed = this.GridData.GetFocusedRow() as PedidoPull;

            if (currPed == null)
                return;

            if (currPed.CantPedir > currPed.StockDepOrigen)
            {
                e.IsValid = false;
                e.SetError("La cantidad a pedir debe ser inferior a la cantidad en Depósito");
            }
        }
    }
}
