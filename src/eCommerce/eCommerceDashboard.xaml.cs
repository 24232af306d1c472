/*
 * Shows a grid of e-commerce order log rows, filtered by a date range and an optional status (null
 * for all, or INCIDENCIA, FACTURADA, A_FACTURAR), with four counters bound to string properties.
 * The counts come from the Facade into the shared Cantidades dictionary: a 30-second dispatcher
 * timer loads them on a worker thread under CantidadesLock, and LoadCantidades then turns them
 * into strings on the UI thread. Actualizar reloads rows and counts together, reusing
 * EstadoActual, which holds the status last chosen with the filter buttons. Row actions work on
 * the focused grid row: invoicing a suspended invoice, printing or fetching shipping labels,
 * adding observations, editing tax data and reprocessing. Each action then calls RefreshObject,
 * which replaces or removes just that row instead of reloading the list.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;
using DevExpress.Xpf.Bars;
using MileLio.Reports.ListadosOperativos.Adapters;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Instrumentation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;

namespace MileLio.Commons.UI.eCommerce
{
    /// <summary>
    /// Interaction logic for eCommerceDashboard.xaml
    /// </summary>
    public partial class eCommerceDashboard : CasoUso
    {
        #region Fields
        /// <summary>
        /// Kept from the constructor, which also passes it to the base class.
        /// </summary>
        IIPointApp app;
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Lower bound of the date filter; the constructor sets it to today, and every query floors
        /// it through DateTimeUtil.GetDateFloorOrNull.
        /// </summary>
        public Nullable<DateTime> FechaDesde { get; set; }
        /// <summary>
        /// Upper bound of the date filter; the constructor leaves it null, and every query passes
        /// it through DateTimeUtil.GetDateCeilingOrNull.
        /// </summary>
        public Nullable<DateTime> FechaHasta { get; set; }
        /// <summary>
        /// Status filter last chosen with a filter button, with null meaning all states; Actualizar
        /// and ObtenerEtiquetas_ItemClick reload with it so a refresh keeps the current filter.
        /// </summary>
        private string EstadoActual { get; set; }
        /// <summary>
        /// Static, so it is shared by every open dashboard instance and their timer loads run one
        /// at a time.
        /// </summary>
        private static object CantidadesLock = new object();

        /// <summary>
        /// Maps a status key to its count; LoadCantidadesData replaces the whole dictionary instead
        /// of changing it.
        /// </summary>
        private Dictionary<string,int> Cantidades = new Dictionary<string, int>();

        /// <summary>
        /// Bound text for the counters; these auto-properties do not notify on their own, so the UI
        /// only updates when LoadCantidades raises PropertyChanged for them.
        /// </summary>
        public string TotalFacturas { get; set; } = "0";
        public string CantFacturasIncidencia { get; set; } = "0";
        public string CantFacturasFacturadas { get; set; } = "0";
        public string CantFacturasAFacturar { get; set; } = "0";
        #endregion Fields

        #region Constructors
        /// <summary>
        /// FechaDesde is set before InitializeComponent so the date is in place when the XAML
        /// elements are built. Timer_Tick(null, null) starts the first count load without waiting
        /// 30 seconds. Because it is async void, the constructor moves on to LoadData(null), which
        /// fills the grid with all states, before those counts arrive. The timer is created last.
        /// </summary>
        public eCommerceDashboard(IIPointApp app) : base(app)
        {
            this.app = app;
            IsModificationControlEnabled = false;
            this.FechaDesde = DateTime.Today;
            InitializeComponent();
            ThemeManager.SetThemeName(GridControl, "Office2019Colorful");
            ThemeManager.SetThemeName(ListBar, "Office2019Colorful");
            Timer_Tick(null, null);
            LoadData(null);
            SetActiveButton(btnTodas);
            CreateTimer();
        }

        /// <summary>
        /// The timer is held only by the lambdas below. Unloaded stops it so a dashboard that is
        /// not shown does not poll, and Loaded starts it again when the view comes back.
        /// </summary>
        private void CreateTimer()
        {
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(30);
            timer.Tick += Timer_Tick;
            timer.Start();
            Unloaded += (s, e) => timer.Stop();
            Loaded += (s, e) => timer.Start();
        }

        /// <summary>
        /// Only the dates filter the counts; every other filter is null. Timer_Tick calls it on a
        /// worker thread, and Actualizar calls it on the UI thread.
        /// </summary>
        private void LoadCantidadesData()
        {
            Cantidades = Facade.GetCantidadesLogOrdenesECommercePanelPorEstado(null, fechaDesde: DateTimeUtil.GetDateFloorOrNull(FechaDesde), fechaHasta: DateTimeUtil.GetDateCeilingOrNull(FechaHasta),estadoOms: null, logReference: null, dataAreaId: null, estado: null, integracionExterna: null);
        }

        /// <summary>
        /// The Facade query runs on the thread pool while holding CantidadesLock, and any exception
        /// is swallowed, so a failed load keeps the previous Cantidades. When this is started from
        /// the dispatcher (the timer or the constructor), the await resumes on the UI thread, where
        /// LoadCantidades can set the bound properties.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {

           await Task.Run(() => {

               lock (CantidadesLock)
               {
                   try
                   {
                       LoadCantidadesData();

                   }
                   catch
                   {
                   }
               }
           });
            // Runs even when the load above failed, so the counters are shown again from the
            // dictionary that is still in place.
            LoadCantidades();

        }

        /// <summary>
        /// A null estado loads every state; any other value loads only that state. ItemsSource is
        /// replaced with a new list. Errors are shown here and not rethrown, so callers such as the
        /// filter buttons never see them and go on with their next steps.
        /// </summary>
        private void LoadData(string estado)
        { 
            try
            {
                GridControl.ItemsSource = Facade.GetLogOrdenesECommercePanel(fechaDesde: DateTimeUtil.GetDateFloorOrNull(FechaDesde), fechaHasta: DateTimeUtil.GetDateCeilingOrNull(FechaHasta),estado:estado);
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Error al cargar datos: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds up the three known keys only; any other key in the dictionary is left out of the
        /// total. Each lookup passes 0 as the default, and a key that is missing or zero leaves its
        /// previous string as it was. Example: {INCIDENCIA:3, FACTURADA:5} gives "3", "5" and a
        /// total of "8", while CantFacturasAFacturar keeps whatever it showed before.
        /// </summary>
        private void LoadCantidades()
        {
            try
            {
                // Reads the reference once, so a timer load that swaps in a new dictionary partway
                // through cannot mix values from two dictionaries in one sum.
                var cantidades = this.Cantidades;

                var total = 0;

                var cant = cantidades.GetValue("INCIDENCIA", 0);

                if(cant != 0)
                {
                    total += cant;
                    CantFacturasIncidencia = cant.ToString();
                }



                cant = cantidades.GetValue("FACTURADA", 0);

                if (cant != 0)
                {
                    total += cant;
                    CantFacturasFacturadas = cant.ToString();
                }


                cant = cantidades.GetValue("A_FACTURAR", 0);

                if (cant != 0)
                {
                    total += cant;
                    CantFacturasAFacturar = cant.ToString();
                }

                // Only an empty dictionary resets all three counters to "0"; total is already 0 in
                // that case.
                if(cantidades.Count == 0)
                {
                    CantFacturasIncidencia = "0";
                    CantFacturasAFacturar = "0";
                    CantFacturasFacturadas = "0";
                }

                TotalFacturas = total.ToString();

                // Notifies by name, because the setters above do not raise change events.
                RaisePropertyChanged("TotalFacturas");
                RaisePropertyChanged("CantFacturasIncidencia");
                RaisePropertyChanged("CantFacturasFacturadas");
                RaisePropertyChanged("CantFacturasAFacturar");

            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }


        }

        /// <summary>
        /// The refresh button, Return in either date editor and the search button all end in
        /// Actualizar.
        /// </summary>
        private void btnActualizar_Click(object sender, ItemClickEventArgs e)
        {
            Actualizar();
        }

        private void FechaDesde_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Actualizar();
            }
        }

        private void FechaHasta_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Actualizar();
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Actualizar();
        }

        /// <summary>
        /// Moves focus out of both date editors first, so a date still being typed is committed to
        /// FechaDesde or FechaHasta before the queries read them. Counts are then loaded
        /// synchronously here, not through the timer.
        /// </summary>
        private void Actualizar()
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    DesdeDateEdit.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    HastaDateEdit.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    LoadData(EstadoActual);
                    LoadCantidadesData();
                    LoadCantidades();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }
        

        private void GridControl_RightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        /// <summary>
        /// Both checks throw BusinessException, which the calling handler reports. If
        /// orden.Interfaz contains the marker below, the label URL is printed by
        /// MercadoLibreEtiquetaHelper with a token URL and client code from the Facade, keyed by
        /// the document id as a string. Otherwise ReportHelper prints the EtiquetaEnvio.
        /// </summary>
        private void PrintEtiquetaClick(LogOrdenECommerce orden, EtiquetaEnvio etiquetaEnvio)
        {
            if (!orden.IdDocumento.HasValue)
                throw new BusinessException("La factura de la orden no fue creada");

            long idDocumento = orden.IdDocumento.Value;

            if (etiquetaEnvio.UrlEtiqueta == null) throw new BusinessException("La Etiqueta de Envío no posee URL de etiqueta");

            if (orden.Interfaz.Contains("MercadoLibreAPI")) // es intergracion API MercadoLibre 
            {
                var WSClientCode = Facade.GetWSClientCode();
                var url = Facade.GetEtiquetasMLTokenUrl();
                MercadoLibreEtiquetaHelper.PrintMLEtiquetas(etiquetaEnvio.UrlEtiqueta, idDocumento.ToString(), url, WSClientCode);
            }
            else {
                ReportHelper.PrintEtiquetaEnvio(Facade, App.SessionManager, etiquetaEnvio, this);
            }
        }

        private void PrintMLEtiquetasClick(LogOrdenECommerce orden, string urlEtiqueta)
        {
            if (!orden.IdDocumento.HasValue)
                throw new BusinessException("La factura de la orden no fue creada");

            if (urlEtiqueta.IsNullOrWhiteSpace())
                throw new BusinessException("La factura no tiene etiqueta de envio");

            var WSClientCode = Facade.GetWSClientCode();
            var url = Facade.GetEtiquetasMLTokenUrl();
            long idDocumento = orden.IdDocumento.Value;
            MercadoLibreEtiquetaHelper.PrintMLEtiquetas(urlEtiqueta, idDocumento.ToString(), url, WSClientCode);

        }

        /// <summary>
        /// Opens the invoicing window for the order, using the web document type from the Facade
        /// and the company currency ID.
        /// </summary>
        private void FacturarManualClick(LogOrdenECommerce orden)
        {
            using (var wait = WaitCursor())
            {
                var tipoDoc = Facade.GetTipoDocumentoWeb();
                App.OpenFacturacioneCommerceDashboard(ContainerWindow, wait, tipoDoc, Facade.Empresa.Moneda.GetEntityID(), orden.IdOrden);
            }
        }

        /// <summary>
        /// The new text is added after the invoice's existing observations under a "#OBS#" line.
        /// Example: existing "A" and input "B" give "A\n#OBS#\nB"; with no existing text the result
        /// is "#OBS#\nB". The document id is read before the popup opens, so a row with no invoice
        /// fails before the dialog is shown.
        /// </summary>
        private void GenerarObservaciones_Click(object sender, ItemClickEventArgs e)
        {
            try
            
            {
                LogOrdenECommerce orden = GridControl.GetFocusedRow() as LogOrdenECommerce;
                using (var wait = WaitCursor())
                {
                    var selection = new MessageInputPopup("Generar observaciones", confirmarSolo: true, mostrarBotonCancelar: true);
                    selection.AddDescripcionField(Labels.FacturaSelection_Observaciones);
                    EntityID<Factura> facturaSelectionId = new EntityID<Factura>(orden.IdDocumento.Value);

                    if (selection.ShowWindowDialog(wait) == true)
                    {
                        var observacion = (string)selection.GetFieldValue(Labels.FacturaSelection_Observaciones);
                        var factura = Facade.GetFactura(facturaSelectionId);
                        var separator = !factura.Observaciones.IsNullOrEmpty() ? "\n" : "";
                        var newObservaciones = factura.Observaciones + separator + "#OBS#"+"\n" + observacion;
                        Facade.ModificarObservacionesFactura(facturaSelectionId, newObservaciones);
                        // Reloads only this order's row so it shows the saved observations.
                        RefreshObject(orden.IdOrden);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }
        
        private void GridControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }


        #endregion Constructors

        /// <summary>
        /// LoadData reports its own errors, so EstadoActual is set here even when the load fails.
        /// The same holds for the other filter buttons below.
        /// </summary>
        private void btnIncidenciaClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SetActiveButton(btnIncidencia);
                LoadData("INCIDENCIA");
                EstadoActual = "INCIDENCIA";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        /// <summary>
        /// Unlike the other filter buttons, this one reports errors through MessageHandler instead
        /// of ExceptionHandler.
        /// </summary>
        private void btnTodasClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SetActiveButton(btnTodas);
                LoadData(null);
                EstadoActual = null;
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Error al cargar datos: " + ex.Message);
            }
        }

        private void btnFacturadaClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SetActiveButton(btnFacturada);
                LoadData("FACTURADA");
                EstadoActual = "FACTURADA";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        private void btnAFacturarClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SetActiveButton(btnAFacturar);
                LoadData("A_FACTURAR");
                EstadoActual = "A_FACTURAR";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }




        /// <summary>
        /// Puts all four filter buttons back in the inactive gray outline style.
        /// </summary>
        private void ResetButtonBackgrounds()
        {
            btnTodas.Background = Brushes.Transparent;
            btnTodas.Foreground = Brushes.Gray;
            btnTodas.BorderBrush = Brushes.Gray;

            btnIncidencia.Background = Brushes.Transparent;
            btnIncidencia.Foreground = Brushes.Gray;
            btnIncidencia.BorderBrush = Brushes.Gray;

            btnFacturada.Background = Brushes.Transparent;
            btnFacturada.Foreground = Brushes.Gray;
            btnFacturada.BorderBrush = Brushes.Gray;

            btnAFacturar.Background = Brushes.Transparent;
            btnAFacturar.Foreground = Brushes.Gray;
            btnAFacturar.BorderBrush = Brushes.Gray;
        }



        /// <summary>
        /// The DarkBlue background also works as state: RefreshObject compares btnTodas.Background
        /// with Brushes.DarkBlue to tell whether the unfiltered view is active.
        /// </summary>
        private void SetActiveButton(Button btn)
        {
            ResetButtonBackgrounds();

            // Cambia el fondo del botón clickeado a un color distinto
            btn.Background = Brushes.DarkBlue;
            btn.Foreground = Brushes.White;
            btn.BorderBrush = Brushes.DarkBlue;
        }

        /// <summary>
        /// The invoice is fetched on the thread pool so the UI stays responsive. After the await
        /// the code is back on the UI thread for FacturarSuspendida. The wait cursor lasts across
        /// the await because the using block covers it. FacturarImg_MouseLeftButtonDown calls this
        /// with null arguments, and none of them are read.
        /// </summary>
        private async void Facturar_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var wait = WaitCursor();
                using (wait)
                {
                    LogOrdenECommerce focused = GridControl.GetFocusedRow() as LogOrdenECommerce;

                    if (!focused.IdDocumento.HasValue)
                    {
                        throw new BusinessException("La orden no tiene factura asociada");
                    }

                    FacturaSelectionData factura = null;

                    await Task.Run(() =>
                    {
                        factura = Facade.GetFactura(new EntityID<Factura>(focused.IdDocumento.Value));
                    });
                    
                    App.FacturarSuspendida(factura, wait);
                    RefreshObject(focused.IdOrden);
                }
            }
            catch (Exception ex)
            {
                // Reports errors against this control, while the other handlers use
                // ContainerWindow.
                ExceptionHandler.HandleException(ex, this);
            }
        }



        /// <summary>
        /// The label URL stored on the row is used first. When it is null, the code falls back to
        /// the invoice's EnvioVenta.Etiquetas. If the invoice or its shipping data is missing, the
        /// URL stays null and PrintEtiquetaClick throws.
        /// </summary>
        private void imprimirEnvio_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var focused = GridControl.GetFocusedRow() as LogOrdenECommerce;

                    if (!focused.IdDocumento.HasValue) throw new BusinessException("La factura de la orden no fue creada");
                    var urlEtiquetas = focused.Etiqueta;

                    if(urlEtiquetas is null)
                    {
                        var factura = Facade.GetFactura(new EntityID<Factura>(focused.IdDocumento.Value));
                        urlEtiquetas = factura?.EnvioVenta?.Etiquetas;
                    }

                    var etiquetaEnvio = new EtiquetaEnvio() { UrlEtiqueta = urlEtiquetas };
                    PrintEtiquetaClick(focused, etiquetaEnvio);
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex, ContainerWindow);
            }

        }

        /// <summary>
        /// Tax data can only be changed on a suspended invoice; for a finished invoice the code
        /// only shows a message. The registry type label comes from the company's default document
        /// type.
        /// </summary>
        private void CargarRUT_ItemClick(object sender, ItemClickEventArgs e)
        {

            try
            {
                using (var wait = WaitCursor())
                {
                    var orden = GridControl.GetFocusedRow() as LogOrdenECommerce;

                    if (orden == null || !orden.IdDocumento.HasValue) throw new BusinessException("La orden no tiene una factura asociada");

                    var facturaData = Facade.GetFactura(new EntityID<Factura>(orden.IdDocumento.Value));

                    string numeroIdentificacionImpositiva = null;
                    string razonSocial = null;
                    string direccionImpositiva = null;
                    string tipoRegistro = new TipoRegistroImpositivoLabelConverter().Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();


                    if (facturaData.Suspendida)
                    {
                        // The popup fields are identified by their label strings, so the same
                        // rutLabel has to be used in AddTextField and in GetFieldValue.
                        var rutLabel = string.Format(Labels.FacturaSelection_RUTFactura, tipoRegistro);

                        var selection = new MessageInputPopup(string.Format(Labels.FacturaSelection_ModificarNumRegImpositivo, tipoRegistro), confirmarSolo: true, mostrarBotonCancelar: true);
                        selection.AddTextField(rutLabel, "", true);
                        selection.AddTextField(Labels.FacturaSelection_RazonSocial, "", true);
                        selection.AddTextField(Labels.DatosEmpresaEdit_AddDireccion, "", true);

                        if (selection.ShowWindowDialog(wait) == true)
                        {
                            numeroIdentificacionImpositiva = (string)selection.GetFieldValue(rutLabel);
                            razonSocial = (string)selection.GetFieldValue(Labels.FacturaSelection_RazonSocial);
                            direccionImpositiva = (string)selection.GetFieldValue(Labels.DatosEmpresaEdit_AddDireccion);
                        }
                        else
                        {
                            // Cancelling the popup leaves the invoice unchanged.
                            return;
                        }

                        Facade.ActualizarRUTFactura(facturaData.GetSelectionEntityID(), tipoRegistro, numeroIdentificacionImpositiva, razonSocial, direccionImpositiva);
                        MessageHandler.ShowInformationMessage(ContainerWindow, "Se agregaron los datos con éxito", wait);
                    }
                    else
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, "No se pueden realizar esta modificación a una factura finalizada", wait);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        private void FacturarManual_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                LogOrdenECommerce orden = GridControl.GetFocusedRow() as LogOrdenECommerce;

                FacturarManualClick(orden);
                // Runs as soon as FacturarManualClick returns, and refreshes the row from the
                // latest log entry at that point.
                RefreshObject(orden.IdOrden);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }
        
        private void ModificarFactura_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Makes the image click do the same as the menu item.
        /// </summary>
        private void FacturarImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Facturar_ItemClick(null,null);
        }

        private void Reintentar_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Reuses the menu handler, which does not read its event arguments.
        /// </summary>
        private void ImprimirEtiq_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            imprimirEnvio_ItemClick(sender, null);
        }

        /// <summary>
        /// The clicked row comes from the DataContext of the clicked content element
        /// (EditGridCellData.Row). Rows with no label do nothing; otherwise the label string is
        /// given to Process.Start to open it.
        /// </summary>
        private void TextColumnViewText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var orden = ((sender as FrameworkContentElement)?.DataContext as EditGridCellData)?.Row as LogOrdenECommerce;
                if (orden == null || orden.Etiqueta.IsNullOrWhiteSpace())
                    return;
                System.Diagnostics.Process.Start(orden.Etiqueta);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        /// <summary>
        /// Invoices the focused order, logs the time this took to the console, refreshes the row,
        /// and then prints its label. imprimirEnvio_ItemClick reports its own errors, so a printing
        /// failure is shown separately after invoicing has finished.
        /// </summary>
        private async void ImprimirYFacturar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var time1 = DateTime.Now;

                    LogOrdenECommerce focused = GridControl.GetFocusedRow() as LogOrdenECommerce;
                    FacturaSelectionData factura = null;

                    await Task.Run(() =>
                    {
                        factura = Facade.GetFactura(new EntityID<Factura>(focused.IdDocumento.Value));
                    });

                    App.FacturarSuspendida(factura, wait);
                    var time2 = DateTime.Now;
                    Console.WriteLine($"[ECOMMERCE PANEL] TIEMPO FINAL: {time2 - time1}");
                    RefreshObject(focused.IdOrden);
                    imprimirEnvio_ItemClick(sender, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        private async Task ImprimirEtiquetaAsync(LogOrdenECommerce focused, EtiquetaEnvio etiquetaEnvio)
        {
            using (WaitCursor())
            {
                await Task.Run(() => {
                     PrintEtiquetaClick(focused, etiquetaEnvio);
                });
            }
        }
        /// <summary>
        /// Takes the latest log entry (by LogDate) for the reference and finds the row with the
        /// same IdOrden in the current list. ItemsSource must be a List&lt;LogOrdenECommerce&gt;.
        /// If the status changed while a status filter is active, the row no longer matches that
        /// filter and is removed. Otherwise the row is replaced in place.
        /// </summary>
        public void RefreshObject(string logReference)
        {
            var nuevoItem = Facade.GetLogOrdenesECommercePanel(logReference: logReference)
                            .OrderByDescending(x => x.LogDate)
                            .FirstOrDefault();

            var viejoItem = (GridControl.ItemsSource as List<LogOrdenECommerce>).Where(x => x.IdOrden == nuevoItem.IdOrden).FirstOrDefault();

            if (nuevoItem is null || viejoItem is null) return;

            var index = (GridControl.ItemsSource as List<LogOrdenECommerce>).IndexOf(viejoItem);

            if (index < 0) return;

            // Works as a reference comparison, because SetActiveButton assigns the same shared
            // Brushes.DarkBlue instance.
            if (nuevoItem.Estado != viejoItem.Estado && btnTodas.Background != Brushes.DarkBlue)
            {
                (GridControl.ItemsSource as List<LogOrdenECommerce>).Remove(viejoItem);
            }
            else
            {
                (GridControl.ItemsSource as List<LogOrdenECommerce>)[index] = nuevoItem;
            }
            // Needed because changing the list directly does not notify the grid.
            GridControl.RefreshData();
        }

        /// <summary>
        /// Sends the order's latest log entry, not the grid row, to be reprocessed, and shows the
        /// returned status and message before refreshing the row.
        /// </summary>
        private void Reprocesar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    LogOrdenECommerce orden = GridControl.GetFocusedRow() as LogOrdenECommerce;
                    var nuevoItem = Facade.GetLogOrdenesECommercePanel(logReference: orden.IdOrden)
                            .OrderByDescending(x => x.LogDate)
                            .FirstOrDefault();
                    var response = Facade.ReprocesarLogOrdenECommerce(nuevoItem);
                    MessageHandler.ShowInformationMessage(ContainerWindow, "Orden reprocesada: " + response.status + " - " + response.mensaje, wait);

                    RefreshObject(orden.IdOrden);
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
        }

        /// <summary>
        /// The wait cursor lasts until the label has been fetched and printed, because the await is
        /// inside the using block.
        /// </summary>
        private async void ObtenerLuegoImprimirEtiqueta_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    LogOrdenECommerce focused = GridControl.GetFocusedRow() as LogOrdenECommerce;
                    await ObtenerEImprimirEtiqueta(focused);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, ContainerWindow);
            }

        }

        /// <summary>
        /// Does nothing unless the row has no label and has an invoice. The label from the
        /// collectors API is accepted only if it contains ".PDF" in any letter case. Example:
        /// "label.pdf" is printed as returned, while an empty or non-PDF value falls back to the
        /// invoice's EnvioVenta.Etiquetas. Only a label from that fallback is stored on the row.
        /// </summary>
        private async Task ObtenerEImprimirEtiqueta(LogOrdenECommerce focused)
        {
            // si no tiene etiqueta se obtiene desde la api de colectores
            if (focused.NoTieneEtiqueta && focused.IdDocumento.HasValue)
            {
                var listadoOrdenes = new List<object> { new { WebOrigen = focused.WebOrigen, Orden = focused.IdDocumento.Value } };
                var result = await ObtenerEtiquetasSinOMS(listadoOrdenes, focused.WebOrigen);

                if (!result.Success)
                {
                    throw new BusinessException(result.Message);
                }

                var etiqueta = result.Data?.ToString() ?? "";

                if (etiqueta.IsNullOrWhiteSpace() || !etiqueta.ToUpper().Contains(".PDF"))
                {//si no lo trae la api busco la etiqueta en la factura
                    var factura = Facade.GetFactura(new EntityID<Factura>(focused.IdDocumento.Value));
                    etiqueta = factura?.EnvioVenta?.Etiquetas;
                    if (!etiqueta.IsNullOrWhiteSpace()) focused.Etiqueta = etiqueta;
                }

                var etiquetaEnvio = new EtiquetaEnvio() { UrlEtiqueta = etiqueta };
                PrintEtiquetaClick(focused, etiquetaEnvio);                
                GridControl.RefreshData();
                // Raises a change for GridControl after the redraw so bindings that depend on it
                // read it again.
                RaisePropertyChanged(this, x => x.GridControl);
            }
        }

        /// <summary>
        /// Works only on the rows the grid currently shows. It sends every one that has no label,
        /// has an invoice and has no Alias in a single request. The link is disabled while the
        /// request runs and enabled again in finally, including after the early return.
        /// </summary>
        private async void ObtenerEtiquetas_ItemClick(object sender, ItemClickEventArgs e)
        {

           
            try
            {
                btnObtenerEtiquetasLink.IsEnabled = false;
                IList data = GridControl.VisibleItems;
                //se encolan los pedidos que no tienen etiqueta
                if (data != null && data.Count > 0)
                {
                    var dataAsList = new List<LogOrdenECommerce>();
                    foreach (var item in data)
                    {
                        dataAsList.Add(item as LogOrdenECommerce);
                    }

                    var listadoOrdenes = dataAsList
                        .Where(f => f.NoTieneEtiqueta && f.IdDocumento.HasValue && f.Alias.IsNullOrWhiteSpace())
                        .Select(f => new {WebOrigen = f.WebOrigen ,Orden = f.IdDocumento.Value }).ToList();

                    if (!listadoOrdenes.Any())
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow, "Todas las ordenes ya tienen etiqueta", null);
                        return;
                    }

                    // The first non-null WebOrigen is sent as the origin for the whole batch, even
                    // though each entry also carries its own WebOrigen.
                    var webOrigen = listadoOrdenes.Where(x => x.WebOrigen != null).FirstOrDefault()?.WebOrigen;

                    if (webOrigen.IsNullOrWhiteSpace()) throw new BusinessException("Las ordenes seleccionadas no tienen WebOrigen, comuniquese con Soporte para actualizar la API para definir la WebOrigen");

                    var result = await ObtenerEtiquetasSinOMS(listadoOrdenes, webOrigen);

                    if (!result.Success)
                    {
                        throw new BusinessException(result.Message);
                    }
                    // Reloads with the current filter so labels the API has stored appear in the
                    // grid.
                    LoadData(EstadoActual);
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex, ContainerWindow);
            }
            finally 
            {
                btnObtenerEtiquetasLink.IsEnabled = true;
            }
        }

        /// <summary>
        /// Both callers check Success and turn a failure into a BusinessException that carries the
        /// API's Message.
        /// </summary>
        private async Task<ApiResponseRMA<ResponseRMA>> ObtenerEtiquetasSinOMS(IEnumerable<object> listadoOrdenes, string webOrigen)
        {
             return await Facade.ObtenerEtiquetasDesdeLaApiDeColectoresAsync(listadoOrdenes, webOrigen);
        }
    }
}
