/*
 * Manages the repair of one return order through asynchronous calls to the returns service. Each
 * action (state change, warranty flag, adding a spare part) awaits its service call and then
 * awaits Recargar, which reads the order again and refreshes the state list, the warranty radios
 * and the parts grid. A state change also refreshes the RMASelection list the form was opened
 * from. All handlers are async void, so each one catches its own exceptions and passes them to
 * ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Editors;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// The repair of one return order: its data, the state it is in, whether it is under
    /// warranty and the spare parts it takes; Finalizar closes it through RMAFinalizarModal.
    /// Each change is sent to the returns service at once and the order is read again.
    /// </summary>
    public partial class EditarRMA : CasoUso
    {
        /// <summary>
        /// These names label the popup fields and are also used to read them back, so each pair
        /// must stay the same.
        /// </summary>
        private const string CAMPO_CANTIDAD = "Cantidad";
        private const string CAMPO_PRECIO = "Precio unitario";

        private readonly IIPointApp app;
        private readonly long idRma;
        /// <summary>
        /// The list that opened this form; it is refreshed after changes.
        /// </summary>
        private readonly RMASelection padre;
        private RmaById _Rma;

        public EditarRMA(IIPointApp app, long idRma, RMASelection padre) : base(app)
        {
            this.app = app;
            this.idRma = idRma;
            this.padre = padre;
            DataContext = this;
            IsModificationControlEnabled = false;
            InitializeComponent();
            Titulo = "RMA " + idRma;
            // The load starts without waiting, so the form shows before the data arrives. Errors
            // are reported by LoadData.
            LoadData();
        }

        public RmaById Rma
        {
            get { return _Rma; }
            private set
            {
                _Rma = value;
                RaisePropertyChanged(nameof(Rma));
            }
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        /// <summary>Refreshes the returns list this order was opened from.</summary>
        public void UpdatePadreRmaSelectionWindow()
        {
            padre.LoadCantidadesFromApi();
            padre.LoadDataRmaSelectionByState(padre.selecteIdState);
        }

        private async void LoadData()
        {
            try
            {
                await Recargar();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private async Task Recargar()
        {
            Rma = (await Facade.GetRmasByID(idRma)).Data;
            // Only non-final states are offered. A final state is reached through Finalizar.
            var estados = (await Facade.GetEstadosRma()).Data.Where(x => !x.EsFinal).ToList();
            cmbEstados.ItemsSource = estados;
            // The current state is matched by name. If it is final or unknown, nothing is
            // selected.
            cmbEstados.SelectedItem = estados.FirstOrDefault(x => x.Nombre == Rma.Estado);
            // A null EsGarantia leaves both radios unchecked.
            rbGarantiaSi.IsChecked = Rma.EsGarantia == true;
            rbGarantiaNo.IsChecked = Rma.EsGarantia == false;

            var repuestos = Rma.RmaSkuRepuesto ?? new List<RmaSkuRepuesto>();
            // The SKUs of all parts are fetched in one batch, with duplicate ids removed. With no
            // parts, the lookup is skipped.
            var skus = repuestos.Any()
                ? Facade.GetSKUsEmpresaByIDs(repuestos.Select(x => new EntityID<SKUEmpresa>(x.IdSkuEmpresa)).Distinct().ToList()).ToDictionary(x => x.ID)
                : new Dictionary<long, SKUEmpresa>();
            RepuestosGrid.ItemsSource = repuestos.Select(x => new
            {
                Articulo = skus.TryGetValue(x.IdSkuEmpresa, out var sku) ? sku.SKU?.Nombre : x.IdSkuEmpresa.ToString(),
                x.Cantidad,
                x.PrecioTotal
            }).ToList();
        }

        private async void btnCambiarEstado_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var estado = cmbEstados.SelectedItem as RmaEstado;
                if (estado == null)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, "Seleccione el estado al que pasa el RMA");
                    return;
                }
                // The button is disabled while the change runs so a second click cannot send it
                // again. The finally block re-enables it in every outcome, including an early
                // return.
                btnCambiarEstado.IsEnabled = false;
                await Facade.CambiarEstadoRma(idRma, estado.IdEstado);
                await Recargar();
                UpdatePadreRmaSelectionWindow();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                btnCambiarEstado.IsEnabled = true;
            }
        }

        private async void rbGarantia_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag sent is whether "Yes" is checked, so a click on either radio sends the
                // new value.
                await Facade.SetGarantiaRma(idRma, rbGarantiaSi.IsChecked == true);
                await Recargar();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The part is picked in the SKU search; its units and unit price (the SKU's sale price
        /// to begin with) are asked next.
        /// </summary>
        private async void btnAgregarRepuesto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EntityID<SKUEmpresa> sku;
                double cantidad;
                decimal precio;
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // All user input happens inside the wait-cursor block, and the values are kept
                    // in locals. The service call runs after the cursor is released.
                    var seleccion = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(App, wait, false);
                    if (!seleccion.ShowPopup(ContainerWindow, wait) || seleccion.SelectedItem == null)
                        return;
                    var datos = seleccion.SelectedItem as SKUEmpresaSelectionData;
                    sku = new EntityID<SKUEmpresa>(seleccion.SelectedItem.ID);

                    var popup = new MessageInputPopup("Repuesto " + (datos?.Nombre ?? seleccion.SelectedItem.ToString()));
                    // The units start at 1 and the price starts at the SKU's tax-included price,
                    // or 0 when the selection carries no SKU data.
                    popup.AddTextField(CAMPO_CANTIDAD, null, true, MaskType.Numeric, "n2", 1);
                    popup.AddTextField(CAMPO_PRECIO, null, true, MaskType.Numeric, "n2", datos?.PrecioIVAInc ?? 0m);
                    // Cancelling either the search or the popup adds nothing.
                    if (popup.ShowWindowDialog(wait) != true)
                        return;
                    cantidad = Convert.ToDouble(popup.GetFieldValue(CAMPO_CANTIDAD));
                    precio = Convert.ToDecimal(popup.GetFieldValue(CAMPO_PRECIO));
                }
                await Facade.AgregarRepuestoRma(idRma, sku, cantidad, precio);
                await Recargar();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btnFinalizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // The modal receives the loaded order and this form.
                    var finalizar = new RMAFinalizarModal(app, Rma, this);
                    finalizar.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
