/*
 * Provides a WPF screen that lists RMAs in a DevExpress grid, filtered by state and by a date
 * range, with a count per state on seven filter buttons. The constructor loads the RMA parameters
 * and any configured report layouts, then fills the counters and the grid. Each filter button
 * stores its state in selecteIdState, which refresh and delete reuse so they reload the same view.
 * The two print actions fetch the full RMA by id, map it to an RMATicket and preview either the
 * configured layout or a built-in report. SendMailRMA exports a ticket the same way to PDF and
 * mails it, and creating or editing RMAs is handed to popups that receive this screen.
 */
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using MileLio.Commons;
using MileLio.Commons.UI;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.RMA;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;
using MileLio.Reports.Etiquetas;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SysForms = System.Windows.Forms;
using MileLio.Common.Utils;
using MileLio.Commons.UI.BaseWindows;
using DevExpress.Xpf.Bars;
using RmaSelectionItem = MileLio.Entities.PresentationModelDefinitions.RMA.RMASelection;

namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// Lógica de interacción para RMASelection.xaml
    /// </summary>
    public partial class RMASelection : CasoUso
    {

        /// <summary>
        /// Application context passed to the base class and to every popup this screen opens.
        /// </summary>
        private IIPointApp app;
        /// <summary>
        /// Name of the highlighted filter button, written by SetButtonActiveBackground; it starts
        /// as "btnTodas" to match the highlight set in the constructor.
        /// </summary>
        private string tareasActivas = "btnTodas";

        /// <summary>
        /// State used by the last filter button and reused by refresh and delete; -1 means all
        /// states, which is the value the "all" button and LoadData pass.
        /// </summary>
        public long selecteIdState = -1;
        /// <summary>
        /// Lower bound of the date range used for both the grid query and the per-state counts;
        /// both queries skip work when either bound is null.
        /// </summary>
        public DateTime? FechaDesde { get; set; }
        /// <summary>
        /// Loaded once in the constructor; its report ids choose whether custom layouts replace the
        /// built-in reports.
        /// </summary>
        public ParametrosRMASelectionData ParametrosRMA { get; private set; }
        public DateTime? FechaHasta { get; set; }
        /// <summary>
        /// Label layout from the parameters, or null when none is configured or none is found, in
        /// which case PrintEtiquetaRMA uses RMACodBarReport.
        /// </summary>
        public DevExpress.XtraReports.UI.XtraReport ReporteEtiqueta { get; private set; }
        /// <summary>
        /// Detail layout used by PrintRMADetalle and SendMailRMA, or null, which makes both fall
        /// back to RMADetalleReport.
        /// </summary>
        public DevExpress.XtraReports.UI.XtraReport ReporteRMA { get; private set; }


        public RMASelection(IIPointApp app) : base(app)
        {
            this.app = app;
            
            // The default range covers the last 180 days up to today, e.g. today 2024-06-30 gives
            // a start of 2024-01-02.
            DateTime today = DateTime.Today;
            this.FechaHasta = today;
            this.FechaDesde = today.AddDays(-180);
            this.ParametrosRMA = Facade.GetParametrosRMA();
            // An id of zero or less means no custom layout, so the property stays null.
            if (this.ParametrosRMA.IDReporteEtiqueta > 0)
            {
                var reporteLayout = Facade.GetReporteLayoutById(this.ParametrosRMA.IDReporteEtiqueta);
                if (reporteLayout != null) this.ReporteEtiqueta = ReportHelper.GetXtraReport(reporteLayout);
            }
            if (this.ParametrosRMA.IDReporteRMA > 0)
            {
                var reporteLayout = Facade.GetReporteLayoutById(this.ParametrosRMA.IDReporteRMA);
                if (reporteLayout != null) this.ReporteRMA = ReportHelper.GetXtraReport(reporteLayout);
            }

            // Controls only exist after InitializeComponent, so the counter and grid loads,
            // theming and button highlight must come after it.
            InitializeComponent();

            // Both loads are async void and not awaited, so the constructor returns before the
            // data arrives and the controls fill in later.
            this.LoadCantidadesFromApi();
            LoadData();
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(this.RmaGridControl, "Office2019Colorful");
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(this.ListBar, "Office2019Colorful");
            // The initial highlight matches the default selecteIdState of -1, the "all" filter.
            SetButtonActiveBackground(btnTodas);
            this.IsModificationControlEnabled = false;
        }

        private void btnNuevo_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper waitCursor = this.WaitCursor())
            {
                RMACrear _rmacrear = new RMACrear(this.app, this);

                _rmacrear.ShowPopup(this.ContainerWindow, waitCursor);
            }
        }

        /// <summary>
        /// Loads every state (-1) for the current range. When the result is empty the grid keeps
        /// its previous ItemsSource rather than being cleared.
        /// </summary>
        public async void LoadData()
        {

            try
            {
                
                var response = await this.Facade.GetRmasByEstado(-1, FechaDesde, FechaHasta);
                var rmas = response.Data;
                if (rmas.Any())
                {
                    this.RmaGridControl.ItemsSource = rmas;
                    this.RmaGridControl.RefreshData();
                }
                    
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reloads the counters and then the grid for one state, or all with -1. Unlike LoadData it
        /// assigns even an empty result, so the grid is cleared when nothing matches.
        /// </summary>
        public async void LoadDataRmaSelectionByState(long estadoId)
        {
            try
            {
                this.LoadCantidadesFromApi();
                // With either date unset neither query runs, and the grid keeps its current rows.
                if (FechaDesde.HasValue && FechaHasta.HasValue)
                {
                    var response = await this.Facade.GetRmasByEstado(estadoId, FechaDesde, FechaHasta);
                    var rmas = response.Data;
                    this.RmaGridControl.ItemsSource = rmas;
                    this.RmaGridControl.RefreshData();
                  
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Fills the seven filter buttons with counts from the state summary for the current range,
        /// returning early when a date is unset.
        /// </summary>
        public async void LoadCantidadesFromApi()
        {
            if (this.FechaDesde.HasValue && this.FechaHasta.HasValue)
            {
                try
                {
                    var apiResponse = await this.Facade.RMAResumeState(this.FechaDesde, this.FechaHasta);
                    if (apiResponse != null && apiResponse.Data != null)
                    {
                        // Contador para todas las RMA
                        var Todas = 0;

                        var rmas = apiResponse.Data;
                        // Every state button is reset to "0" first, so a state missing from the
                        // response shows zero instead of a stale count.
                        btnCero.ContentStringFormat = "0";
                        btnUno.ContentStringFormat = "0";
                        btnDos.ContentStringFormat = "0";
                        btnTres.ContentStringFormat = "0";
                        btnCuatro.ContentStringFormat = "0";
                        btnCinco.ContentStringFormat = "0";

                        // EstadoMadre values 0 to 5 map to btnCero through btnCinco, and the count
                        // is written into the button's ContentStringFormat.
                        foreach (var estadoRma in apiResponse.Data)
                        {
                            if (estadoRma.EstadoMadre == 0)
                            {
                                btnCero.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }
                            if (estadoRma.EstadoMadre == 1)
                            {
                                btnUno.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }
                            if (estadoRma.EstadoMadre == 2)
                            {
                                btnDos.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }
                            if (estadoRma.EstadoMadre == 3)
                            {
                                btnTres.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }
                            if (estadoRma.EstadoMadre == 4)
                            {
                                btnCuatro.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }
                            if (estadoRma.EstadoMadre == 5)
                            {
                                btnCinco.ContentStringFormat = estadoRma.Cantidad.ToString();
                            }

                            // The "all" total adds up every entry, including any whose EstadoMadre
                            // has no button; for example counts 3, 2 and 0 give 5.
                            Todas += estadoRma.Cantidad;

                        }

                        btnTodas.ContentStringFormat = Todas.ToString();
                    }
                    else
                    {
                        // A null response or null Data shows a message box. An exception goes to
                        // ExceptionHandler instead.
                        MessageBox.Show("Error al cargar datos: " + apiResponse?.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this);
                }
            }
        }



        // Método para eliminar un RMA usando la API
        private async Task EliminarRMAAsync(long id)
        {
            await this.Facade.DeleteRMA(id);
        }

        /// <summary>
        /// Refresh reloads the counters and the grid for the filter stored in selecteIdState.
        /// </summary>
        private void btnActualizar_Click(object sender, RoutedEventArgs e)
        {
            using (this.WaitCursor())
            {
                this.LoadCantidadesFromApi();
                this.LoadDataRmaSelectionByState(selecteIdState);
            }

        }

        // Manejo del evento del botón eliminar
        private async void btnElimnar_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes the grid's ItemsSource holds RmaSelectionItem rows, which is what
            // GetRmasByEstado supplies.
            var selectedItem = (RmaSelectionItem)this.RmaGridControl.SelectedItem;

            if (selectedItem == null)
            {
                MessageBox.Show("Por favor, selecciona un ítem para eliminar.", "Advertencia", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBoxResult result = MessageBox.Show("¿Estás seguro de querer eliminar el  seleccionado?", "Confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Any answer other than Yes cancels the delete.
            if (result != MessageBoxResult.Yes) return;

            using (this.WaitCursor())
            {
                try
                {
                    await this.Facade.DeleteRMA(selectedItem.Id);

                }
                catch (Exception exception)
                {
                    ExceptionHandler.HandleException(exception, this);
                }
                finally
                {
                    // The reload runs in finally, so the grid and counters reflect the server
                    // state whether the delete worked or failed.
                    this.LoadDataRmaSelectionByState(selecteIdState);
                    this.LoadCantidadesFromApi();
                }
            }


        }

        /// <summary>
        /// A WinForms SaveFileDialog picks the target path, and the grid view is written to that
        /// .xlsx file only when the user confirms.
        /// </summary>
        private void ExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            SysForms.SaveFileDialog dialog = new SysForms.SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                Title = "Guardar como archivo Excel"
            };
            SysForms.DialogResult result = dialog.ShowDialog();

            if (result == SysForms.DialogResult.OK)
            {
                using (this.WaitCursor())
                {
                    this.RmaGridControl.View.ExportToXlsx(dialog.FileName);
                }
            }
        }
        /// <summary>
        /// Prints the detail voucher for the selected row. The row provides only the Id, so the
        /// full RmaById record is fetched before mapping.
        /// </summary>
        private async void btnImpValeRMA_Click(object sender, RoutedEventArgs e)
        {
            var selectedRMA = (RmaSelectionItem)this.RmaGridControl.SelectedItem;

            if (selectedRMA == null)
            {
                MessageBox.Show("Por favor, seleccione un RMA para imprimir el la etiqueta.");
                return;
            }


            // The button is disabled while the fetch is awaited so repeated clicks cannot start
            // overlapping prints, and finally re-enables it even after an error.
            this.bImpVale.IsEnabled = false;
            try
            {

                using (WaitCursor())
                {
                    var apiResponse = await this.Facade.GetRmasByID(selectedRMA.Id);
                    var rma = apiResponse.Data;
                    var rmaTicket = this.GenerarRMATicket(rma);
                    PrintRMADetalle(rmaTicket);
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                this.bImpVale.IsEnabled = true;
            }
        }

        /// <summary>
        /// Previews the detail report for a single ticket. The configured report instance is shared
        /// between calls, so its DataSource is replaced each time.
        /// </summary>
        public void PrintRMADetalle(RMATicket selectedRMA)
        {

            XtraReport report = this.ReporteRMA;
            if (report == null) report = new RMADetalleReport();
            // The report is bound to a one-element list because the layouts read a collection of
            // RMATicket.
            report.DataSource = new List<RMATicket>(){selectedRMA};
            report.CreateDocument();
            report.ShowPreviewDialog();
        }

        /// <summary>
        /// Same flow as PrintRMADetalle, but for the label layout, with RMACodBarReport as the
        /// fallback.
        /// </summary>
        public void PrintEtiquetaRMA(RMATicket selectedRMA)
        {

            XtraReport report = this.ReporteEtiqueta;
            if (report == null) report = new RMACodBarReport();
            report.DataSource = new List<RMATicket>() { selectedRMA };
            report.CreateDocument();
            report.ShowPreviewDialog();
        }
        // Método para resetear los colores de fondo de los botones
        private void ResetButtonBackgrounds()
        {

            btnTodas.Background = Brushes.Transparent;
            btnTodas.Foreground = Brushes.Gray;
            btnTodas.BorderBrush = Brushes.Gray;

            btnUno.Background = Brushes.Transparent;
            btnUno.Foreground = Brushes.Gray;
            btnUno.BorderBrush = Brushes.Gray;

            btnDos.Background = Brushes.Transparent;
            btnDos.Foreground = Brushes.Gray;
            btnDos.BorderBrush = Brushes.Gray;

            btnTres.Background = Brushes.Transparent;
            btnTres.Foreground = Brushes.Gray;
            btnTres.BorderBrush = Brushes.Gray;

            btnCuatro.Background = Brushes.Transparent;
            btnCuatro.Foreground = Brushes.Gray;
            btnCuatro.BorderBrush = Brushes.Gray;

            btnCinco.Background = Brushes.Transparent;
            btnCinco.Foreground = Brushes.Gray;
            btnCinco.BorderBrush = Brushes.Gray;

            btnCero.Background = Brushes.Transparent;
            btnCero.Foreground = Brushes.Gray;
            btnCero.BorderBrush = Brushes.Gray;

        }

        /// <summary>
        /// Clears every highlight, records the active button name in tareasActivas, then paints the
        /// given button dark blue with white text.
        /// </summary>
        private void SetButtonActiveBackground(Button btn)
        {
            // Resetear los fondos de todos los botones
            ResetButtonBackgrounds();

            // Establecer el nombre del botón activo
            tareasActivas = btn.Name.ToString();

            // Establecer el fondo del botón actual como el activo
            btn.Background = Brushes.DarkBlue;
            btn.Foreground = Brushes.White;
            btn.BorderBrush = Brushes.DarkBlue;
        }


        /// <summary>
        /// Opens the edit popup for the selected row and passes this screen along. It does nothing
        /// when no row is selected.
        /// </summary>
        private void btnEditar_Click(object sender, ItemClickEventArgs e)
        {
            var selectedRMA = (RmaSelectionItem)this.RmaGridControl.SelectedItem;

            if (selectedRMA == null) return;

            using (WaitCursorHelper waitCursor = this.WaitCursor())
            {
                EditarRMA _rmacrear = new EditarRMA(this.app, selectedRMA.Id, this);

                _rmacrear.ShowPopup(this.ContainerWindow, waitCursor);
            }
        }

        /// <summary>
        /// A double-click on a row does the same as the edit button.
        /// </summary>
        private void RmaGridControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectedRMA = (RmaSelectionItem)this.RmaGridControl.SelectedItem;

            if (selectedRMA != null)
            {
                using (WaitCursorHelper waitCursor = this.WaitCursor())
                {
                    EditarRMA _rmacrear = new EditarRMA(this.app, selectedRMA.Id, this);

                    _rmacrear.ShowPopup(this.ContainerWindow, waitCursor);
                }
            }
        }
        /// <summary>
        /// Every filter handler follows the same order: highlight, load the grid for the state,
        /// store it in selecteIdState for later refresh and delete, then reload the counters.
        /// LoadDataRmaSelectionByState already reloads the counters too.
        /// </summary>
        private void btnCeroApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnCero);
            this.LoadDataRmaSelectionByState(0);
            selecteIdState = 0;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Filter for state 1. It follows the same sequence as the other filter buttons.
        /// </summary>
        private void btnUnoApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnUno);
            this.LoadDataRmaSelectionByState(1);
            selecteIdState = 1;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// The "all" filter uses -1, the same value LoadData and the initial selecteIdState use.
        /// </summary>
        private void btnTodasApi(object sender, RoutedEventArgs e)
        {
            SetButtonActiveBackground(btnTodas);
            this.LoadDataRmaSelectionByState(-1);
            selecteIdState = -1;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Filter for state 4, with the same sequence as btnCeroApi.
        /// </summary>
        private void btnCuatroApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnCuatro);
            this.LoadDataRmaSelectionByState(4);
            selecteIdState = 4;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Filter for state 3, with the same sequence as btnCeroApi.
        /// </summary>
        private void btnTresApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnTres);
            this.LoadDataRmaSelectionByState(3);
            selecteIdState = 3;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Filter for state 2, with the same sequence as btnCeroApi.
        /// </summary>
        private void btnDosApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnDos);
            this.LoadDataRmaSelectionByState(2);
            selecteIdState = 2;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Filter for state 5, with the same sequence as btnCeroApi.
        /// </summary>
        private void btnCincoApi(object sender, RoutedEventArgs e)
        {

            SetButtonActiveBackground(btnCinco);
            this.LoadDataRmaSelectionByState(5);
            selecteIdState = 5;
            this.LoadCantidadesFromApi();
        }

        /// <summary>
        /// Label printing mirrors btnImpValeRMA_Click: fetch by Id, map to a ticket, preview, and
        /// keep bImpEtiqueta disabled until it finishes.
        /// </summary>
        private async void btnImpEtiquetaRMA_Click(object sender, ItemClickEventArgs e)
        {
            var selectedRMA = (RmaSelectionItem)this.RmaGridControl.SelectedItem;

            if (selectedRMA == null)
            {
                MessageBox.Show("Seleccione un RMA para imprimir la Etiqueta.");
                return;
            }

            this.bImpEtiqueta.IsEnabled = false;
            try
            {

                using (WaitCursor())
                {
                    var apiResponse = await this.Facade.GetRmasByID(selectedRMA.Id);
                    var rma = apiResponse.Data;
                    var rmaTicket = this.GenerarRMATicket(rma);
                    PrintEtiquetaRMA(rmaTicket);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            finally
            {
                this.bImpEtiqueta.IsEnabled = true;
            }
        }

        /// <summary>
        /// Opens the popup that creates an RMA from a remito, passing this screen and the wait
        /// cursor.
        /// </summary>
        private void btnNuevoByRemito_Click(object sender, ItemClickEventArgs e)
        {
            using (WaitCursorHelper waitCursor = this.WaitCursor())
            {
                CrearRmaByRemitoId _CrearRmaByRemitoId = new CrearRmaByRemitoId(this.app, this);
                _CrearRmaByRemitoId.ShowPopup(this.ContainerWindow, waitCursor);
            }
        }

        /// <summary>
        /// Adds up PrecioTotal over the spare parts. An empty list gives 0, e.g. parts of 150.50
        /// and 49.50 give 200.00.
        /// </summary>
        private decimal CalcularPresuspuesto(List<RmaSkuRepuesto> repuestos)
        {
            decimal total = new decimal();
            foreach (var repuesto in repuestos)
            {
                total += repuesto.PrecioTotal;

            }
            return total;
        }

        /// <summary>
        /// Maps the full RMA onto the flat ticket the reports print, choosing the customer fields
        /// by whether IdCliente is set.
        /// </summary>
        private RMATicket GenerarRMATicket(RmaById rma)
        {
            RMATicket data = new RMATicket();
            // Without a customer, the origin branch fills the customer slots: its code goes to
            // Cedula, its name to Cliente and its phone to Telefono.
            if (!rma.IdCliente.HasValue)
            {
                //Validacion de cliente para el caso de s.tecnico,
                //para sus clientes serán nulo.
                data.Ingreso = rma.FechaRma.ToString();
                data.Id = rma.IdRma;
                data.Cedula = rma.SucursalOrigenCodigo;
                data.Articulo = rma.ProdutoNombre;
                data.Cliente = rma.SucursalOrigen;
                data.Presentacion = rma.Presentacion;
                data.Observaciones = rma.NotaFalla;
                data.Cantidad = rma.Cantidad;
                // The amount shown is the sum of the spare parts, not rma.PresupuestoImporte,
                // which only decides whether a currency symbol is printed.
                data.PresupuestoImporte = this.CalcularPresuspuesto(rma.RmaSkuRepuesto);
                // When PresupuestoImporte is null the currency is an empty string, even if a parts
                // total was computed.
                data.PresupuestoMoneda = rma.PresupuestoImporte.HasValue ? rma.PresupuestoMonedaSimbolo.ToString() : "";
                data.Estado = rma.Estado;
                data.Codigo = rma.ProductoCodigo;
                data.Telefono = rma.SucursalTelefono;
                data.Repuestos = rma.RmaSkuRepuesto;
            }
            else
            {
                data.Ingreso = rma.FechaRma.ToString();
                data.Id = rma.IdRma;
                data.Cedula = rma.ClienteCedula;
                data.Articulo = rma.ProdutoNombre;
                data.Cliente = rma.ClienteNombre;
                data.Presentacion = rma.Presentacion;
                data.Observaciones = rma.NotaFalla;
                data.Cantidad = rma.Cantidad;
                data.PresupuestoImporte = this.CalcularPresuspuesto(rma.RmaSkuRepuesto);
                data.PresupuestoMoneda = rma.PresupuestoImporte.HasValue ? rma.PresupuestoMonedaSimbolo.ToString() : "";
                data.Estado = rma.Estado;
                data.Codigo = rma.ProductoCodigo;
                // Landline and mobile are joined with two spaces, e.g. "555-1234  099123456".
                data.Telefono = rma.ClienteTelefono+ "  " +rma.ClienteCelular;
                data.Repuestos = rma.RmaSkuRepuesto;
            }


            return data;
        }

        /// <summary>
        /// Exports the detail report for the ticket to a PDF in the outgoing-mail folder, asks for
        /// address, subject and message, then sends it with the PDF attached.
        /// </summary>
        public void SendMailRMA(RMATicket selectedRMA, string clienteMail)
        {

            XtraReport report = this.ReporteRMA;
            if (report == null) report = new RMADetalleReport();
            report.DataSource = new List<RMATicket>() { selectedRMA };
            // The name uses only the millisecond part of the current time (0–999), e.g. Id 42 at
            // .317 gives Rma_42_317.pdf.
            string tempFilePath = Path.Combine(ApplicationHelper.GetMailsToSendFolder(), string.Format("Rma_{0}_{1}.pdf", selectedRMA.Id, DateTime.Now.Millisecond));
            // The PDF is written before the popup opens, so the file exists even when the user
            // cancels.
            report.ExportToPdf(tempFilePath);

            var popup = new MessageInputPopup("Enviar Mail a Cliente");
            // The address field is required and starts with clienteMail, while subject and message
            // start empty and are also required.
            popup.AddTextField("Email", "Email", true, null,null, clienteMail);
            popup.AddTextField("Asunto", "Asunto", true);
            popup.AddDescripcionField("Mensaje", "Mensaje", true);
            if (popup.ShowWindowDialog().GetValueOrDefault())
            {
                string emails = popup.GetFieldValue("Email").ToString();
                string infoCorreo = popup.GetFieldValue("Asunto").ToString();
                string mensaje = popup.GetFieldValue("Mensaje").ToString();
                var attachments = new List<string>() { tempFilePath };
                // body is empty, so the sent text is the typed message followed by a newline.
                var body = string.Empty;
                using (new WaitCursorHelper(this))
                {
                    MailUtils.SendMailWithMultipleAttachments(PrincipalBase.MailConfiguration,
                        emails, infoCorreo, mensaje + "\n" + body, true, attachments, null, true);
                }
            }


        }
    }
}
