/*
 * Defines the application-level contract that screens use to reach the CommonFacade and session,
 * create new IIPointApp instances and open other windows. The CreateNew overloads return a fresh
 * IIPointApp from a CasoUsoID, a CommonFacade, or both. Generic members build edit, view and
 * selection windows for any ISTEntity with a parameterless constructor, and SelectEntity hands
 * back the choice typed as EntitySelectionData<T>. Most openers take a caller or owner Window
 * together with a WaitCursorHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.UI.Util;

namespace MileLio.Commons.UI.Interfaces
{
    public interface IIPointApp
    {
        /// <summary>
        /// Settable, unlike SessionManager, so the facade can be replaced on an existing instance.
        /// </summary>
        CommonFacade Facade { get; set; }

        ISessionManager SessionManager { get; }
        ApplicationID ApplicationID { get; }
        CasoUsoID CasoUsoID { get; set; }
        IIPointApp CreateNew(CasoUsoID id);
        IIPointApp CreateNew(CommonFacade facade);
        IIPointApp CreateNew(CommonFacade facade, CasoUsoID id);

        /// <summary>
        /// The new() constraint lets implementations construct T; the result comes back as the
        /// non-generic EntityEditForm.
        /// </summary>
        EntityEditForm NewEditForm<T>() where T : ISTEntity, new();
        CasoUso NewViewForm<T>(Int64 id) where T : ISTEntity, new();

        EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait) where T : ISTEntity, new();

        /// <summary>
        /// Returns EntitySelectionData&lt;T&gt;, the typed counterpart of the untyped rows
        /// IEntitySelectionWindow works with.
        /// </summary>
        EntitySelectionData<T> SelectEntity<T>(Window owner, WaitCursorHelper wait) where T : ISTEntity, new();

        bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait);

        MileLio.Commons.UI.Stock.RemitoEdit NewRemito(Window caller, Int64 idTipoDocumentu, WaitCursorHelper wait);
        /// <summary>
        /// useMainServerConnection defaults to false; ISessionManager exposes a separate
        /// FacadeMainServerConnection alongside Facade.
        /// </summary>
        MileLio.Commons.UI.Stock.RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, Boolean editable, WaitCursorHelper wait, bool useMainServerConnection = false);
        MileLio.Commons.UI.Stock.PedidoEdit NewPedido(Window caller, bool esOrigen, Sucursal SucursalOrigen, WaitCursorHelper wait);
        void OpenPedido(Pedido pedido, Window caller, Boolean editable, WaitCursorHelper wait);
        void OpenArqueoCaja(ArqueoCaja arqueoCaja, Window caller, Boolean editable, WaitCursorHelper wait);
        void OpenAuditoriaHold(Window caller, bool tomarTarea, WaitCursorHelper wait);
        /// <summary>
        /// Uses typed EntityID&lt;SKUEmpresa&gt; and EntityID&lt;Deposito&gt; keys plus a fechaBase
        /// DateTime rather than raw long ids.
        /// </summary>
        void OpenMayorArticulo(Window caller, EntityID<SKUEmpresa> idSkuEmpresa, EntityID<Deposito> idDeposito, DateTime fechaBase, WaitCursorHelper wait);
        void OpenFacturaCompra(Window caller, WaitCursorHelper wait);
        void LoadFacturaCompra(Window caller, WaitCursorHelper wait, FacturaCompraSelectionData factData);
        void OpenFacturacioneCommerceDashboard(Window caller, WaitCursorHelper wait, EntityID<TipoDocumento> idtipoDoc, EntityID<Moneda> idmoneda, string ecommerceOrderNumber);
        /// <summary>
        /// Three overloads accept an OrdenWebSelectionData, a FacturaSelectionData, or both.
        /// </summary>
        void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData webOrderData);
        void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData webOrderData, FacturaSelectionData facturaData);
        void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, FacturaSelectionData facturaData);
        void LoadFacturaCompraOrdenParcial(Window caller, WaitCursorHelper wait, List<OrdenEntregaParcialSelectionData> ordenData);
        void OpenConfiguracionSKUEmpresa(Window caller, EntityID<ProductoEmpresa> producto, WaitCursorHelper wait);
        /// <summary>
        /// TipoDoc is nullable, so idDocumento can be passed without a document type.
        /// </summary>
        void ViewDocument(Window caller, TipoDoc? tipoDoc, long idDocumento, WaitCursorHelper wait);
        /// <summary>
        /// Two overloads: one keyed by an EntityID&lt;ArqueoCaja&gt;, the other by a Cliente
        /// entity.
        /// </summary>
        void OpenConsultaFacturas(Window caller, EntityID<ArqueoCaja> entityID, WaitCursorHelper wait);
        void OpenConsultaFacturas(Window caller, Cliente cliente, WaitCursorHelper wait);
        void OpenConsultaMovimientosCaja(Window caller, EntityID<ArqueoCaja> entityID, WaitCursorHelper wait);
        void OpenConsultaMediosPago(Window caller, EntityID<ArqueoCaja> entityID, WaitCursorHelper wait);
        /// <summary>
        /// Takes neither a WaitCursorHelper nor a caller parameter, only the container window.
        /// </summary>
        void PagarFactura(FacturaCompraSelectionData facturaCompraSelectioData, Window ContainerWindow);
        void OpenPrestamo(Window caller, EntityID<Cliente> cliente, ModoPrestamo modo, WaitCursorHelper wait);
        void EditarReciboCompra(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait);
        void EditarReciboVenta(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait);
        void RefresCRMWindow(WaitCursorHelper wait);
        void FacturarACliente(Int64 iDCliente, WaitCursorHelper wait);
        void FacturarSuspendida(FacturaSelectionData factura, WaitCursorHelper wait);        
        void OpenAddProductWizard(Window caller, WaitCursorHelper wait);
        /// <summary>
        /// Has no caller Window or WaitCursorHelper parameter; the remito is identified only by its
        /// EntityID.
        /// </summary>
        void FacturarRemito(EntityID<Remito> remito, bool dejarFacturaSuspendida, bool imprimir);

        /// <summary>
        /// The only member here that takes and returns the same entity type, a Factura.
        /// </summary>
        Factura OpenPantallaFacturacionNormal(Factura factura, WaitCursorHelper wait);
    }
}
