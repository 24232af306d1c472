/*
 * Lists web orders in a grid filtered by dates, state, pickup type, client name and numeric ID,
 * and lets the user open the focused order for editing or cancel it. Searching replaces the grid's
 * items source with the result of a facade query. Editing first loads the order's invoice and then
 * reruns the same search. Cancelling asks for confirmation while a wait cursor is shown.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.Interfaces;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using MileLio.Entities;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for OrdenWebSelection.xaml
    /// </summary>
    public partial class OrdenWebSelection : MileLio.Commons.UI.BaseWindows.CasoUso
    {
        public OrdenWebSelection(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            this.InitializeComponent();
        }


        private void ClickEvent(object sender, MouseButtonEventArgs e)
        {
            var order = this.gridControl.GetFocusedRow() as OrdenWebSelectionData;
            // Orders without an invoice ID cannot be edited; the BusinessException stops the
            // handler before any facade call.
            if (!order.IDFactura.HasValue)
                throw new BusinessException("No se puede editar una Orden Sin Factura (Orden Cancelada)", ExceptionType.OperationCanceledException);
            using (var wc = WaitCursor())
            {
                // The invoice is fetched and attached to the row object, so the editor receives
                // the order together with its invoice.
                var factura = Facade.GetFactura(new EntityID<Factura>(order.IDFactura.Value));
                order.Factura = factura;

                App.LoadOrderEditingOMS(ContainerWindow, wc, order, null);
            }
            // Once LoadOrderEditingOMS returns, the search runs again with the current filter
            // controls to reload the grid.
            ButtonSearchEvent(null, null);
        }

        public void ButtonSearchEvent(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var dataDesde = this.DEDateFrom.EditValue as System.Nullable<DateTime>;
                var dataHasta = this.DEDateTo.EditValue as System.Nullable<DateTime>;
                var estado = this.CMBState.SelectedIndex;
                OrdenWebEstado? ordenWebEstado = null;
                // SelectedIndex is -1 when nothing is chosen, which leaves the state filter null.
                // Otherwise the index is cast directly, so index 2 becomes the enum member whose
                // value is 2. The combo's item order must therefore match the enum's numbering.
                if (estado != -1)
                    ordenWebEstado = (OrdenWebEstado?) estado;
                var idOrdenWeb = this.TxtIDOrdenWeb.Text;
                EntityID<OrdenWeb> idOrdenWebEntityID = null;
                long idOrdenWebDecoded = 0;
                // Text that does not parse as a long, such as empty text or "abc", leaves the ID
                // filter null. Text of "123" filters by ID 123.
                if (long.TryParse(idOrdenWeb, out idOrdenWebDecoded))
                    idOrdenWebEntityID = new EntityID<OrdenWeb>(idOrdenWebDecoded);

                var type = this.OrderTypeCMB.SelectedIndex;
                OrdenWebTipoPickup? ordenWebTipoPickup = null;
                if (type != -1)
                    ordenWebTipoPickup = (OrdenWebTipoPickup?)this.OrderTypeCMB.SelectedIndex;
                var clientName = this.ClientNameTE.EditValue as string;

                // The To date is passed through GetDateCeilingOrNull before the query, while the
                // From date is passed unchanged.
                this.gridControl.ItemsSource = Facade.GetOrdenesWebByFilter(idOrdenWebEntityID, dataDesde, dataHasta.GetDateCeilingOrNull(), ordenWebEstado, ordenWebTipoPickup, clientName, null, null, null, false);
                this.gridControl.RefreshData();
            }
            catch(Exception ex)
            {
                // Any failure while building the filters or querying is handed to ExceptionHandler
                // with the container window.
                ExceptionHandler.HandleException(ex, this.ContainerWindow, null);
            }
            
        }

        private void deleteRowItem_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var order = this.gridControl.GetFocusedRow() as OrdenWebSelectionData;
           
            using (var wc = WaitCursor())
            {
                // The wait cursor is passed to the confirmation dialog. A negative answer returns
                // without calling CancelarOrdenWeb.
                var answer = MessageHandler.ShowConfirmationMessage(ContainerWindow, "Se eliminarán los remitos generados que no se hayan enviado ¿Continuar?", wc, null, null);
                if (!answer)
                    return;
                else
                    Facade.CancelarOrdenWeb(new EntityID<OrdenWeb>(order.IDOrdenWeb));
            }

        }
    } 
}
