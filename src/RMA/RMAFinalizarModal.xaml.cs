/*
 * Lets the user finish an RMA order from a modal opened by an EditarRMA window, through one of
 * three paths: invoicing, a stock movement, or plain finalization. The constructor loads the final
 * states into a combo and picks which one of the three buttons is visible from the RMA's client,
 * warranty flag and spare parts. Every path needs a final state to be selected and ends with
 * FinalizarRma. On success, each path then refreshes the parent, closes the parent and closes this
 * modal. Observaciones are read from the same text box for both the invoice and the finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.RMA;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;
using System.Windows.Controls;

namespace MileLio.Commons.UI.RMA
{
    public partial class RMAFinalizarModal : CasoUso
    {
        private IIPointApp app;
        private long RmaId;
        /// <summary>
        /// The EditarRMA window that opened this modal; every successful path refreshes it and then
        /// closes it.
        /// </summary>
        private EditarRMA padre;

        public RmaById Rma { get; }
        public RMAFinalizarModal(IIPointApp app, RmaById rma, EditarRMA padre) : base(app)
        {
            this.app = app;
            this.Rma = rma;
            this.RmaId = rma.IdRma;
            this.padre = padre;
            InitializeComponent();
            // LoadData is async void and is not awaited, so ShowButton runs before the combo of
            // states is filled.
            LoadData(rma.IdRma);
            ShowButton();
        }

        /// <summary>
        /// Picks the visible button by testing the branches in order. Example: with a client,
        /// EsGarantia null and spare parts, the first branch fails (null == false is false), the
        /// second fails (there is a client and the flag is not true), and the third throws. Because
        /// this runs in the constructor, that BusinessException leaves the constructor and the
        /// modal is never built.
        /// </summary>
        private void ShowButton()
        {
            var idsProductos = Rma.RmaSkuRepuesto.Select(x => new EntityID<SKUEmpresa>(x.IdSkuEmpresa)).ToList();
            // True when at least one spare-part SKU counts stock. Only the stock-movement branch
            // uses it.
            bool productosContabilizanStock = Facade.GetSKUsEmpresaByIDs(idsProductos).Any(x => x.SKU.ContabilizaStock);
            // Invoicing requires a client, a warranty flag that is explicitly false, and at least
            // one spare part.
            if(Rma.IdCliente.HasValue && Rma.EsGarantia == false && idsProductos.Any())
            {
                btnFacturar.Visibility = Visibility.Visible;   // Mostrar
                btnMoverStock.Visibility = Visibility.Collapsed;  // Ocultar 
                btnFinalizarSinMovStock.Visibility = Visibility.Collapsed; // Ocultar 
            }
            else if((!Rma.IdCliente.HasValue || Rma.EsGarantia == true) && productosContabilizanStock)
            {
                btnFacturar.Visibility = Visibility.Collapsed;   // Ocultar  
                btnMoverStock.Visibility = Visibility.Visible;   // Mostrar 
                btnFinalizarSinMovStock.Visibility = Visibility.Collapsed; // Ocultar 
            }
            else if(Rma.IdCliente.HasValue && !Rma.EsGarantia.HasValue && idsProductos.Any())
            {
                throw new BusinessException("Defina previamente si está la reparación está en Garantía o no.");
            }
            else
            {
                btnFacturar.Visibility = Visibility.Collapsed;   // Ocultar 
                btnMoverStock.Visibility = Visibility.Collapsed;   // Ocultar 
                btnFinalizarSinMovStock.Visibility = Visibility.Visible; // Mostrar 
            }
        }

        private async void LoadData(long id)
        {
            txtTitulo.Text = $"Finalizacion de Orden: {id}";

            // The combo shows Nombre and uses Id as the selected value. FinalizarRma instead reads
            // IdEstado from the selected item.
            ApiResponseRMA<List<RmaEstado>> response = await app.Facade.GetEstadosRma(true);
            List<RmaEstado> estadosFinales = response.Data;
            selecEstadoFinales.ItemsSource = estadosFinales;
            selecEstadoFinales.DisplayMemberPath = "Nombre";
            selecEstadoFinales.SelectedValuePath = "Id";
        }

        private async void facturarRma(object sender, RoutedEventArgs e)
        {
            WaitCursorHelper wait = null;
            try
            {
                wait = new WaitCursorHelper(this);

                if(selecEstadoFinales.SelectedItem == null)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, "Se debe seleccionar un estado final", wait);
                    return;
                }

                try
                {
                    var idTipoDocumento = 0L;
                    // Loads the current POS together with its user document types, so that the
                    // invoice types offered can be taken from it.
                    POS posCompleto = Facade.GetObjectByID<POS>(App.SessionManager.POSid.Value, null, true, x => x.TiposDocumentoUsuarios,x => x.TiposDocumentoUsuarios[0].TipoDocumento);
                    List<TipoDocumento> tds = new List<TipoDocumento>();
                    if (posCompleto != null && posCompleto.TiposDocumentoUsuarios != null)
                    {
                        // Keeps only invoice document types that are not returns, with duplicates
                        // removed.
                        tds = posCompleto.TiposDocumentoUsuarios
                            .Where(x => x.TipoDocumento != null && x.TipoDocumento.Tipo == TipoDoc.Factura && !x.TipoDocumento.EsDevolucion)
                            .Select(x => x.TipoDocumento).Distinct().ToList();
                    }
                    var parametrosRMA = Facade.GetParametrosRMA();
                    // The RMA parameters give the default document type. If that type is among the
                    // POS invoice types it is preselected; otherwise the combo starts empty.
                    idTipoDocumento = parametrosRMA.IDTipoDocFacturacion;

                    var tdSeleccionado = tds.FirstOrDefault(td => td.ID == idTipoDocumento);

                    // El cartel va a ser único, siempre
                    MessageInputPopup pop = new MessageInputPopup("Facturar", null, true);
                    pop.AddComboField(EntitiesFields.TipoDocumento_Nombre, null, true, tds, nameof(TipoDocumento.Nombre), tdSeleccionado, false, null, null);
                    
                    // If the dialog is cancelled, the method returns with nothing created.
                    if (pop.ShowWindowDialog(wait) != true)
                    {
                        return;
                    }
                    else
                    {
                        TipoDocumento pm = ((TipoDocumento)pop.GetFieldValue(EntitiesFields.TipoDocumento_Nombre));
                        // If the user leaves the combo empty, the default id from the parameters
                        // is kept.
                        if (pm != null)
                        {
                            idTipoDocumento = pm.ID;
                        }
                        pm = null;
                    }

                    btnFacturar.IsEnabled = false;
                    string observaciones = txtObservaciones.Text;
                    var factura = await Facade.CreateFacturaRMA(RmaId, observaciones, idTipoDocumento);
                    // The invoice is created first and then opened in the invoicing screen. The
                    // RMA is only closed out if that screen returns an invoice with a nonzero ID.
                    var facturaCreada = App.OpenPantallaFacturacionNormal(factura, wait);

                    if (facturaCreada != null && facturaCreada.ID != 0)
                    {   
                        // The invoice is linked to the RMA before the RMA is moved to its final
                        // state.
                        await Facade.AsociarFacturaFinalRMA(RmaId, facturaCreada.ID);
                        await FinalizarRma();

                        padre.UpdatePadreRmaSelectionWindow();

                        padre.Close(wait);
                        this.Close(wait);
                    }
                }
                finally
                {
                    // The button is re-enabled on every exit, including a cancelled dialog or a
                    // failed call.
                    btnFacturar.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, wait);
            }
            finally
            {
                wait?.Dispose();
                wait = null;
            }
        }

        /// <summary>
        /// Sends the selected final state, the observaciones and the current local time to the
        /// facade. Every caller checks that a state is selected before calling this method.
        /// </summary>
        private async System.Threading.Tasks.Task FinalizarRma()
        {

            DateTime fechadeHoy = DateTime.Now;
            string observaciones = txtObservaciones.Text;

            RmaEstado estadoFinal = selecEstadoFinales.SelectedItem as RmaEstado;
            await app.Facade.FinalizarRma(RmaId, estadoFinal.IdEstado, observaciones, fechadeHoy);
        }

        /// <summary>
        /// Runs the stock movement first and finalizes the RMA only if the response reports
        /// success. On failure the server message is shown and the modal stays open.
        /// </summary>
        private async void moverStockRma(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper wait = new WaitCursorHelper(this))
            {
                if (selecEstadoFinales.SelectedItem == null)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, "Se debe seleccionar un estado final");
                    return;
                }

                try
                {
                    btnMoverStock.IsEnabled = false;
                    ApiResponseRMA<ResponseRMA> response = await Facade.MoverSrockRma(RmaId);
                    if (response.Success)
                    {
                        await FinalizarRma();
                        padre.UpdatePadreRmaSelectionWindow();

                        padre.Close(wait);
                        this.Close(wait);
                    }
                    else
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, "Error al generar el Remito de baja de stock. " + response.Message, wait);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this, wait);
                }
                finally
                {
                    btnMoverStock.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Finalizes without any stock movement or invoice. The button is re-enabled in the finally
        /// block, so it comes back even after the early return for a missing state.
        /// </summary>
        private async void btnFinalizarSinMovStock_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper wait = new WaitCursorHelper(this))
            {
                try
                {
                    btnFinalizarSinMovStock.IsEnabled = false;
                    if (selecEstadoFinales.SelectedItem == null)
                    {
                        MessageBox.Show("Seleccione un estado final");
                        return;
                    }

                    await FinalizarRma();
                    padre.UpdatePadreRmaSelectionWindow();

                    padre.Close(wait);
                    this.Close(wait);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this, wait);
                }
                finally
                {
                    btnFinalizarSinMovStock.IsEnabled = true;
                }
            }
        }
    }
}
