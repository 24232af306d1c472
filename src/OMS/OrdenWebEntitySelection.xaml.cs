/*
 * Lists web orders in a grid and offers row actions to edit one, cancel one or view its delivery
 * status. The protected constructor sets a 30-day start date, reads three user permissions once,
 * and hides the cancel menu entry when it is not allowed. GetFilteredItems builds the server query
 * from the filter properties and the session branch, and a search by order number or ID wipes most
 * other filters. Editing and cancelling both look up the row's invoice through the main server
 * connection before acting, and a successful cancel swaps the grid row for a freshly queried copy.
 */
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.Model;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.OMS.OMSManual;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileLio.Commons.UI.OMS
{
    public partial class OrdenWebEntitySelection : SingletonEntitySelectionWindow<OrdenWeb, OrdenWebEntitySelection>
    {
        /// <summary>
        /// Backing fields for the filter properties; GetFilteredItems reads orderNumber directly
        /// and may null both date fields.
        /// </summary>
        private OrdenWebEstado? estadoOrdenWeb;
        private DateTime? fechaDesde;
        private DateTime? fechaHasta;
        private string orderNumber;
        private OrdenWebTipoPickup? tipoEntregaOrdenWeb;

        public OrdenWebEntitySelection()
        {
            InitializeComponent();
        }

        protected OrdenWebEntitySelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // The default search window starts 30 days before now, and it is assigned before
            // InitializeComponent runs.
            FechaDesde = DateTime.Now.AddDays(-30);
            InitializeComponent();
            Titulo = "Selección de Orden Web";

            ShowEditEntityControl = true;

            // Permissions are read only here, so a change to the session's permissions after the
            // window is built is not picked up; SetMenuVisibility must run after CancelarPermitido
            // is set because it reads it.
            CancelarPermitido = IsCancelarPermitido();
            EditarPermitido = IsEditarPermitido();
            VerTodasPermitido = IsVerTodoPermitido();
            SetMenuVisibility();
        }

        /// <summary>
        /// Finds the row menu entries by their displayed text: only an entry whose content is
        /// exactly "Cancelar" is touched, and it is shown only when cancelling is allowed.
        /// </summary>
        private void SetMenuVisibility()
        {
            foreach (var item in EntitySelectionControl.RowCellMenuCustomizations)
            {
                var customBarItem = item as CustomBarItem;
                var content = customBarItem.Item.Content as string;

                if (content == "Cancelar")
                {
                    customBarItem.Item.IsVisible = this.CancelarPermitido;
                }
            }
        }

        public OrdenWebEstado? EstadoOrdenWeb
        {
            get { return estadoOrdenWeb; }
            set { estadoOrdenWeb = value; }
        }

        public ClienteSelctionEdit ClienteSel { get; private set; }

        public string Despachante { get; set; }

        public bool IncluirFinalizadas { get; set; }

        private bool EditarPermitido { get; set; }

        private bool CancelarPermitido { get; set; }

        private bool VerTodasPermitido { get; set; }

        /// <summary>
        /// Any exception from the permission lookup counts as no permission, so a failed check
        /// denies the action instead of failing the window; the two methods below work the same
        /// way.
        /// </summary>
        private bool IsCancelarPermitido()
        {
            try
            {
                return Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.OMS_CANCELAR_ORDEN_WEB, App.SessionManager.Sucursal, App.SessionManager.PermisosUsuario);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private bool IsEditarPermitido()
        {
            try
            {
                return Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.OMS_EDITAR_ORDEN_WEB, App.SessionManager.Sucursal, App.SessionManager.PermisosUsuario);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private bool IsVerTodoPermitido()
        {
            try
            {
                return Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.OMS_VER_TODAS_LAS_ORDENES, App.SessionManager.Sucursal, App.SessionManager.PermisosUsuario);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps a reference to the customer selector, since GetFilteredItems reads its chosen
        /// customer name, and limits it to retail, employee and wholesale customers.
        /// </summary>
        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ClienteSel = sender as ClienteSelctionEdit;
                ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail , TipoCliente.Empleado , TipoCliente.Mayorista };
                ClienteSel.Init(this, null, null, null, null);
                // The selector is initialised again each time the window is opened.
                this.Opened += delegate
                {
                    ClienteSel.Init(this, null, null, null, null);
                };
                ClienteSel.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Also reached through ShowEditForm with null arguments. An order with no invoice ID is
        /// treated as cancelled and cannot be edited; the invoice is fetched from the main server
        /// and attached to the row before the edit form receives it.
        /// </summary>
        private void ClickEvent(object sender, MouseButtonEventArgs e)
        {
            OrdenWebSelectionData ordenWeb = GridControlHelper.GetFocusedItem<OrdenWebSelectionData>(EntitySelectionControl.GridData);
            if (!EditarPermitido)
            {
                throw new BusinessException("Este usuario no tiene permisos para editar en OMS", ExceptionType.BusinessException);
            }
            if (!ordenWeb.IDFactura.HasValue)
                throw new BusinessException("No se puede editar una Orden Sin Factura (Orden Cancelada)", ExceptionType.OperationCanceledException);

            using (WaitCursorHelper wait = WaitCursor())
            {
                var factura = App.SessionManager.FacadeMainServerConnection.GetFactura(new EntityID<Factura>(ordenWeb.IDFactura.Value));

                ordenWeb.Factura = factura;
                OrdenWebEdit ordenWebEdit = new OrdenWebEdit(App, ordenWeb);
                ordenWebEdit.ShowForm(SelectionControl.Update, this, false, wait);
            }
        }

        /// <summary>
        /// Rebuilds one grid row by querying the facade with only the order ID set and every other
        /// filter null; anything that is not an OrdenWeb yields null.
        /// </summary>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            OrdenWeb ordenWeb = entity as OrdenWeb;
            if (ordenWeb == null) return null;
            return Facade.GetOrdenesWebByFilter(new EntityID<OrdenWeb>(ordenWeb.IDOrdenWeb), null, null, null, null, null, null, null, null, false, null).FirstOrDefault();
        }

        /// <summary>
        /// Cancelled orders are rejected. Legacy orders get a per-origin-branch view built from
        /// several facade calls, and other orders get the line-state grid window.
        /// </summary>
        private void VerEstadoOrdenWeb_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                var row = GridControlHelper.GetFocusedItem<OrdenWebSelectionData>(EntitySelectionControl.GridData);
                using (var wait = WaitCursor())
                {
                    if (row.Estado == OrdenWebEstado.Cancelada)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, "Solo se puede ver el estado de una orden en progreso", wait);
                        return;
                    }

                    if (Facade.CheckLegacyWebOrder(new EntityID<OrdenWeb>(row.IDOrdenWeb)))
                    {
                        Dictionary<long, List<OrdenWebEstadoLineasDTO>> estadoLineasPorOrdenWeb = Facade.GetOrdenWebEstados(new List<EntityID<OrdenWeb>> { new EntityID<OrdenWeb>(row.IDOrdenWeb) });
                        var estadoLineas = estadoLineasPorOrdenWeb.GetValue(row.IDOrdenWeb);
                        var estadoTodasLineasSinReservar = Facade.SucursalDestinoLineasSinReservarOrdenWeb(new List<EntityID<OrdenWeb>> { new EntityID<OrdenWeb>(row.IDOrdenWeb) })[row.IDOrdenWeb];
                        // Keys each delivery-note state and ID by origin branch; if two lines
                        // share an origin branch, ToDictionary throws and the catch below reports
                        // it. A missing line list gives an empty map.
                        var estadosRemitoPorDeposito = estadoLineas != null ? estadoLineas.ToDictionary(x => x.IDSucursalOrigen, x => new Tuple<EstadoRemito, long> (x.EstadoRemito, x.IDRemito)) : null;
                        if (estadosRemitoPorDeposito == null)
                        {
                            estadosRemitoPorDeposito = new Dictionary<long, Tuple<EstadoRemito, long>>();
                        }
                        // The flag passed is whether the order is dispatched; an order with no
                        // pickup branch is sent with branch ID zero.
                        OrdenWebEstados ordenWebEstados = new OrdenWebEstados(App, estadosRemitoPorDeposito, estadoTodasLineasSinReservar, row.Estado == OrdenWebEstado.Despachada, new EntityID<Sucursal>(row.IDSucursalRetiro.CeroIfNull()));
                        ordenWebEstados.ShowNonModalPopup(ContainerWindow, wait);
                    }
                    else
                    {
                        OrdenWebEstadoLineas ordenWebEstados = new OrdenWebEstadoLineas(App, new EntityID<OrdenWeb>(row.IDOrdenWeb));
                        ordenWebEstados.ShowNonModalPopup(ContainerWindow, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Steps run in this order: reject an already cancelled order, check permission, require an
        /// invoice, fetch it, ask for a reason, check the invoice's counter-document, confirm,
        /// cancel, delete a suspended invoice, then refresh the row.
        /// </summary>
        private void deleteRowItem_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                var ordenWeb = GridControlHelper.GetFocusedItem<OrdenWebSelectionData>(EntitySelectionControl.GridData);
                if (ordenWeb.Estado == OrdenWebEstado.Cancelada) throw new BusinessException("La orden ya está cancelada.", ExceptionType.OperationCanceledException);

                if (!CancelarPermitido)
                {
                    throw new BusinessException("Este usuario no tiene permisos para cancelar en OMS", ExceptionType.BusinessException);
                }
                if (!ordenWeb.IDFactura.HasValue) throw new ErrorDeProgramacionException($"ordenWeb.IDFactura = null");
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var factura = App.SessionManager.FacadeMainServerConnection.GetFactura(new EntityID<Factura>(ordenWeb.IDFactura.Value));
                    if (factura == null)
                    {
                        throw new ErrorDeProgramacionException("No se pudo obtener la factura para cancelar");
                    }
                    MessageInputPopup messageInputPopup = new MessageInputPopup("Motivo cancelación orden", null, true, false);
                    messageInputPopup.AddDescripcionField("Motivo cancelación:", "Indique el motivo de cancelación de la orden OMS", true);
                    messageInputPopup.Width = 450;
                    messageInputPopup.Height = 300;

                    string motivoAnulacion = null;
                    // If the reason dialog is dismissed the reason stays null and the cancellation
                    // still goes on to the confirmation step.
                    if (messageInputPopup.ShowWindowDialog(wait) == true)
                    {
                        motivoAnulacion = messageInputPopup.GetFieldValue("Motivo cancelación:") as string;
                    }

                    var message = "¿Está seguro de cancelar la orden web? \n \n Todos los remitos en estado pre-remito se eliminaran " ;
                    if (factura.Suspendida)
                    {
                        message += "\n También se eliminará la factura suspendida";
                    }
                    else
                    {
                        // A non-suspended invoice must already have its cancellation
                        // counter-document, otherwise the order cannot be cancelled.
                        var anulacion = App.SessionManager.FacadeMainServerConnection.GetFacturaAnulacion(factura.GetSelectionEntityID());
                        if (anulacion == null)
                        {
                            throw new BusinessException($"No se puede cancelar la orden web cuando la factura no tiene un contradocumento realizado \n Realizar el contradocumento de la factura Ref: {factura.ID} para cancelar", ExceptionType.InvalidInputException);
                        }
                    }

                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, message, wait))
                    {
                        return;
                    }

                    // The order is cancelled before the suspended invoice is deleted; if the
                    // cancel call throws, the invoice is left alone.
                    App.SessionManager.FacadeMainServerConnection.CancelarOrdenWeb(new EntityID<OrdenWeb>(ordenWeb.IDOrdenWeb), motivoAnulacion);

                    if (factura.Suspendida)
                    {
                        App.SessionManager.FacadeMainServerConnection.EliminarFacturaSuspendida(new EntityID<Factura>(ordenWeb.IDFactura.Value));
                    }

                    MessageHandler.ShowInformationMessage(ContainerWindow, "Se cancelo correctamente", wait);

                    // Re-queries the order by ID and swaps it into the grid so its new state shows
                    // without reloading the whole list.
                    var updatedOrdenWeb = Facade.GetOrdenesWebByFilter(ordenWeb.GetSelectionEntityID(), null, null, null, null, null, null, null, null, false, null).FirstOrDefault();
                    EntitySelectionControl.RefreshDataSourceItem(ordenWeb, updatedOrdenWeb);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The id argument is ignored; editing always works on the focused grid row.
        /// </summary>
        protected override void ShowEditForm(long? id, WaitCursorHelper wait)
        {
            ClickEvent(null, null);
        }

        /// <summary>
        /// Collects the filter properties, limits the results to the session branch unless the user
        /// may see all orders, and sends everything to the main server in one call.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            DateTime? fechaDesde = this.FechaDesde;
            DateTime? fechaHasta = this.FechaHasta;

            if (App.SessionManager.FacadeMainServerConnection == null)
            {
                throw new BusinessException("No se puede establecer una conexión con el servidor principal", ExceptionType.InvalidInputException);
            }

            OrdenWebEstado? ordenWebEstado = this.EstadoOrdenWeb;
            EntityID<OrdenWeb> ordenWebID = OrdenWebID.HasValue ? new EntityID<OrdenWeb>(OrdenWebID.Value) : null;
            OrdenWebTipoPickup? tipoPickup = this.TipoEntregaOrdenWeb; 
            string shopperFullName = ClienteSel.Cliente?.Nombre;
            EntityID<Sucursal> idSucursal = null;
            // With no session branch, or with the see-all permission, idSucursal stays null and no
            // branch filter applies.
            try
            {
                if (App.SessionManager.Sucursal != null)
                {
                    if (!VerTodasPermitido)
                    {
                        idSucursal = App.SessionManager.Sucursal.GetEntityID();
                    }
                }
            } catch (Exception ex)
            {
                idSucursal = App.SessionManager.Sucursal.GetEntityID();
            }

            // Searching by order number or ID drops the date, state, pickup and dispatcher filters
            // and includes finished orders; customer name and branch still apply. The date fields,
            // Despachante and IncluirFinalizadas are changed on the window itself, so later
            // searches keep them, while EstadoOrdenWeb and TipoEntregaOrdenWeb are only cleared
            // for this call. Example: OrderNumber set with FechaDesde 30 days back returns that
            // order whatever its date, and a later search without an order number has no start
            // date.
            if (!this.orderNumber.IsNullOrEmpty() || ordenWebID != null)
            {
                fechaDesde = null;
                fechaHasta = null;
                this.fechaDesde = null;
                this.fechaHasta = null;
                IncluirFinalizadas = true;
                Despachante = null;
                ordenWebEstado = null;
                tipoPickup = null;
            }
            // Start and end dates go through GetDateFloorOrNull and GetDateCeilingOrNull before
            // they are sent, and the result is cast to the base selection data type the grid
            // expects.
            return App.SessionManager.FacadeMainServerConnection.GetOrdenesWebByFilter(ordenWebID, fechaDesde.GetDateFloorOrNull(), fechaHasta.GetDateCeilingOrNull(), ordenWebEstado, tipoPickup, shopperFullName, orderNumber, null, idSucursal, true, Despachante, IncluirFinalizadas, true).Cast<EntitySelectionData>().ToList();
        }

        public DateTime? FechaDesde
        {
            get
            {
                return this.fechaDesde;
            }
            set
            {
                this.fechaDesde = value;
            }
        }

        public DateTime? FechaHasta
        {
            get { return this.fechaHasta; }
            set { this.fechaHasta = value; }
        }

        /// <summary>
        /// When set, GetFilteredItems searches for this single order and clears the other filters
        /// as it does for an order number.
        /// </summary>
        public int? OrdenWebID
        {
            get;
            set;
        }

        public string OrderNumber
        {
            get { return this.orderNumber; }
            set { this.orderNumber = value; }
        }

        public OrdenWebTipoPickup? TipoEntregaOrdenWeb
        {
            get
            {
                return this.tipoEntregaOrdenWeb;
            }
            set
            {
                this.tipoEntregaOrdenWeb = value;
            }
        }
    }
}
