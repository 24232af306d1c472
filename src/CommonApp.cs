/*
 * CommonApp is the default IIPointApp. It holds a facade and a use-case ID, and it opens document
 * windows, edit forms and entity pickers for the rest of the UI. Most virtual members return null
 * or false, or do nothing, and only do real work once a derived application overrides them. A few
 * members build windows themselves and pass `this` as their app, so a subclass's overrides
 * (Attach, NewViewForm) are the ones those windows and helpers reach. ViewDocument, NewEditForm
 * and GetEntitySelectionWindow each turn a document kind or an entity type into a concrete window.
 * SelectEntity runs a picker to completion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.CarpetaDeImportacion;
using MileLio.Commons.UI.Clientes;
using MileLio.Commons.UI.Ediciones;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Stock;
using MileLio.Commons.Utils;
using MileLio.Common.BL;
using MileLio.Entities;

namespace MileLio.Commons.UI
{
    public class CommonApp : IIPointApp
    {
        /// <summary>
        /// Shared business-logic facade. It stays null when the app is built with only a use-case
        /// ID.
        /// </summary>
        public CommonFacade Facade { get; set; }
        /// <summary>
        /// Use-case identifier for this app. It stays null when the app is built with only a
        /// facade.
        /// </summary>
        public CasoUsoID CasoUsoID { get; set; }

        /// <summary>
        /// Chains to the two-argument constructor with a null facade.
        /// </summary>
        public CommonApp(CasoUsoID casoUsoID)
            : this(null, casoUsoID)
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor with a null use-case ID.
        /// </summary>
        public CommonApp(CommonFacade facade)
            : this(facade, null)
        {
        }

        public CommonApp(CommonFacade facade, CasoUsoID casoUsoID)
        {
            this.Facade = facade;
            this.CasoUsoID = casoUsoID;
        }


        /// <summary>
        /// No session manager in the base app. Callers get null unless a derived app supplies one.
        /// </summary>
        public virtual ISessionManager SessionManager
        {
            get { return null; }
        }


        /// <summary>
        /// Identifies this app as COMMON. Derived apps override it to report their own ID.
        /// </summary>
        public virtual ApplicationID ApplicationID
        {
            get { return ApplicationID.COMMON; }
        }

        /// <summary>
        /// The CreateNew overloads return null here. A derived app overrides them to build a new
        /// instance of its own type.
        /// </summary>
        public virtual IIPointApp CreateNew(CasoUsoID id)
        {
            return null;
        }

        public virtual IIPointApp CreateNew(CommonFacade facade)
        {
            return null;
        }

        public virtual IIPointApp CreateNew(CommonFacade facade, CasoUsoID id)
        {
            return null;
        }

        /// <summary>
        /// Reports false and shows nothing. OpenConsultaMediosPago routes through this method, so
        /// how an attached use case appears is decided entirely by an override.
        /// </summary>
        public virtual bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait)
        {
            return false;
        }

        public virtual void RefresCRMWindow(WaitCursorHelper wait) { }
        /// <summary>
        /// From here on, the document-opening members are empty or return null. A derived app fills
        /// in the ones it supports.
        /// </summary>
        public virtual RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, bool editable, WaitCursorHelper wait, bool useMainServerConnection = false)
        {
            return null;
        }

        public virtual RemitoEdit NewRemito(Window caller, long idTipoDocumento, WaitCursorHelper wait)
        {
            return null;
        }

        public virtual PedidoEdit NewPedido(Window caller, bool esOrigen, Sucursal SucursalOrigen, WaitCursorHelper wait)
        {
            return null;
        }

        public virtual void OpenPedido(Pedido pedido, Window caller, bool editable, WaitCursorHelper wait)
        {
        }

        public virtual void OpenArqueoCaja(ArqueoCaja arqueo, Window caller, bool editable, WaitCursorHelper wait)
        {
        }

        public virtual void OpenAuditoriaHold(Window caller, bool editable, WaitCursorHelper wait)
        {
        }

        public virtual void OpenConsultaFacturas(Window caller, EntityID<ArqueoCaja> entityID, WaitCursorHelper wait)
        {
        }

        public virtual void OpenConsultaFacturas(Window caller, Cliente cliente, WaitCursorHelper wait)
        {
        }

        public virtual void OpenConsultaFacturas(Window caller, EntityID<Factura> idFactura, WaitCursorHelper wait)
        {
        }

        public virtual void OpenConsultaMovimientosCaja(Window caller, EntityID<ArqueoCaja> entityID, WaitCursorHelper wait)
        {
        }
        public virtual void OpenFacturaCompra(Window caller, WaitCursorHelper wait)
        {
        }

        public virtual void LoadFacturaCompra(Window caller, WaitCursorHelper wait, FacturaCompraSelectionData factData)
        {
        }

        public virtual void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData ordenWebData)
        {
        }

        public virtual void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData ordenWebData, FacturaSelectionData facturaData)
        {
        }

        public virtual void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, FacturaSelectionData facturaData)
        {
        }

        public virtual void OpenAddProductWizard(Window caller, WaitCursorHelper wait)
        {
        }

        public virtual void LoadFacturaCompraOrdenParcial(Window caller, WaitCursorHelper wait, List<OrdenEntregaParcialSelectionData> ordenData)
        {
        }
        public virtual void OpenConfiguracionSKUEmpresa(Window caller, EntityID<ProductoEmpresa> producto, WaitCursorHelper wait)
        {
        }

        /// <summary>
        /// Builds the stock-ledger window for one SKU and deposit from fechaBase onward. It parents
        /// the popup on the application's main window, not on caller.
        /// </summary>
        public virtual void OpenMayorArticulo(Window caller, EntityID<SKUEmpresa> idSkuEmpresa, EntityID<Deposito> idDeposito, DateTime fechaBase, WaitCursorHelper wait)
        {
            MayorProducto mayorProducto = new MayorProducto(this);
            mayorProducto.SetSKUEmpresa(idSkuEmpresa, idDeposito, fechaBase);
            mayorProducto.ShowPopup(Application.Current.MainWindow, wait);
        }

        /// <summary>
        /// Builds the payment-method query for the given cash opening and hands it to Attach rather
        /// than showing it directly.
        /// </summary>
        public virtual void OpenConsultaMediosPago(Window caller, EntityID<ArqueoCaja> aperturaID, WaitCursorHelper wait)
        {
            // The query window receives `this`, so it works against this app's facade and
            // overrides.
            ConsultaMediosPago medios = new ConsultaMediosPago(this, aperturaID);
            this.Attach(medios, caller, wait);
        }

        public virtual void OpenPrestamo(System.Windows.Window caller, EntityID<Cliente> cliente, ModoPrestamo modo, WaitCursorHelper wait)
        {
        }

        public virtual void EditarReciboCompra(System.Windows.Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait)
        {
        }

        public virtual void EditarReciboVenta(Window caller, EntityID<Recibo> recibo, WaitCursorHelper wait)
        {
        }

        public virtual void PagarFactura(FacturaCompraSelectionData facturaCompraSelectioData, Window ContainerWindow)
        {
        }

        public virtual void FacturarACliente(long iDCliente, WaitCursorHelper wait)
        {
        }

        public virtual void FacturarRemito(EntityID<Remito> remito, bool dejarFacturaSuspendida, bool imprimir)
        {
        }

        public virtual void FacturarSuspendida(FacturaSelectionData factura, WaitCursorHelper wait) { }


        /// <summary>
        /// Opens a read-only view of a document given its kind and numeric ID. Each branch creates
        /// a form, loads the record, then shows it as a popup over caller.
        /// </summary>
        public void ViewDocument(Window caller, TipoDoc? tipoDoc, long idDocumento, WaitCursorHelper wait)
        {
            // A null kind is treated as an order (Orden), loaded through OrdenEdit. It returns
            // early, before the switch.
            if (tipoDoc == null)
            {
                OrdenEdit ordenEdit = new OrdenEdit(this);
                ordenEdit.Select<Orden>(idDocumento, wait);
                ordenEdit.ShowPopup(caller, wait);
                return;
            }

            // For example, tipoDoc = PEDIDO with idDocumento = 5 creates a PedidoEdit, selects
            // Pedido 5 and shows it.
            switch (tipoDoc)
            {
                case TipoDoc.FACTURA:
                    {
                        // The FACTURA, RECIBO, RECIBO_COMPRA and FACTURA_COMPRA branches take
                        // their form from NewViewForm, which returns null in this class. A derived
                        // app must override NewViewForm for these kinds.
                        var casoUso = NewViewForm<Factura>(idDocumento);
                        casoUso.ShowPopup(caller, wait);
                        break;
                    }
                case TipoDoc.REMITO:
                    {
                        // Remito edit form created with the fixed constructor arguments shown,
                        // then loaded by ID.
                        RemitoEdit remito = new RemitoEdit(this, -1, false);
                        remito.Select<Remito>(idDocumento, wait);
                        remito.ShowPopup(caller, wait);
                        break;
                    }
                case TipoDoc.PEDIDO:
                    {
                        PedidoEdit pedido = new PedidoEdit(this);
                        pedido.Select<Pedido>(idDocumento, wait);
                        pedido.ShowPopup(caller, wait);
                        break;
                    }
                case TipoDoc.RECIBO:
                    {
                        // The same Recibo view form serves both directions. It is cast to
                        // ReciboSelection and set to sales receipts here; the RECIBO_COMPRA branch
                        // sets purchase receipts instead.
                        var casoUso = NewViewForm<Recibo>(idDocumento);
                        ((casoUso as ReciboSelection)).SetTipoCompraVenta(TipoCompraVenta.RECIBOSVENTA);
                        casoUso.ShowPopup(caller, wait);
                        break;
                    }
                case TipoDoc.FACTURA_COMPRA:
                    {
                        var casoUso = NewViewForm<FacturaCompra>(idDocumento);
                        casoUso.ShowPopup(caller, wait);
                        break;
                    }
                case TipoDoc.RECIBO_COMPRA:
                    {
                        var casoUso = NewViewForm<Recibo>(idDocumento);
                        ((casoUso as ReciboSelection)).SetTipoCompraVenta(TipoCompraVenta.RECIBOSCOMPRA);
                        casoUso.ShowPopup(caller, wait);
                        break;
                    }
                default:
                    // Any other kind fails with a message naming it, e.g. "ViewDocument X".
                    throw new NotImplementedException(StringUtils.FormatString("ViewDocument {0}", tipoDoc));
            }
        }

        /// <summary>
        /// Maps an entity type to its edit form by exact type comparison, so a subtype of a listed
        /// type does not match. For example, NewEditForm&lt;Pedido&gt;() gives a PedidoEdit, and an
        /// unlisted type gives null.
        /// </summary>
        public virtual EntityEditForm NewEditForm<T>()
            where T : Commons.Interfaces.ISTEntity, new()
        {
            Type type = typeof(T);
            if (type == typeof(Pedido))
                return new PedidoEdit(this);
            if (type == typeof(Entities.ClienteFinalRetail))
                return new ClienteRetailEdit(this);
            if (type == typeof(Entities.ClienteMayorista))
                return new ClienteMayoristaEdit(this);
            if (type == typeof(Entities.CarpetaImportacion))
                return new CarpetaDeImportacionEdit(this);
            return null;
        }

        /// <summary>
        /// No view forms in the base app. ViewDocument depends on a derived app overriding this.
        /// </summary>
        public virtual CasoUso NewViewForm<T>(long id)
            where T : Commons.Interfaces.ISTEntity, new()
        {
            return null;
        }

        /// <summary>
        /// Returns the shared picker window for entity type T.
        /// SingletonEntitySelectionWindow.GetSingle is asked for one instance per entity/selection
        /// pair, with the boolean third argument fixed per type as shown.
        /// </summary>
        public virtual EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait)
           where T : Commons.Interfaces.ISTEntity, new()
        {
            // Held as the non-generic interface because each branch yields a different generic
            // window type.
            IEntitySelectionWindow window = null;
            Type type = typeof(T);

            // The chain is checked in order. ClienteFinalRetail, ClienteMayorista and Empleado
            // throw ErrorDeProgramacionException; their messages say the type cannot be cast to
            // Cliente. A type not listed leaves window null.
            if (type == typeof(Usuario))
                window = SingletonEntitySelectionWindow<Usuario, UsuarioSelection>.GetSingle(this, wait, true);
            else if (type == typeof(ListaPrecio))
                window = SingletonEntitySelectionWindow<ListaPrecio, ListaPrecioSelection>.GetSingle(this, wait, true);
            else if (type == typeof(SKUEmpresa))
                window = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(this, wait, false);
            else if (type == typeof(Sucursal))
                window = SingletonEntitySelectionWindow<Sucursal, SucursalSelection>.GetSingle(this, wait, true);
            else if (type == typeof(Remito))
                window = SingletonEntitySelectionWindow<Remito, RemitoSelection>.GetSingle(this, wait, false);
            else if (type == typeof(Pedido))
                window = SingletonEntitySelectionWindow<Pedido, PedidoSelection>.GetSingle(this, wait, false);
            else if (type == typeof(Area))
                window = SingletonEntitySelectionWindow<Area, AreaSelection>.GetSingle(this, wait, true);
            else if (type == typeof(Proveedor))
                window = SingletonEntitySelectionWindow<Proveedor, ProveedorSelection>.GetSingle(this, wait, false);
            else if (type == typeof(Cliente))
                window = SingletonEntitySelectionWindow<Cliente, ClienteSelection>.GetSingle(this, wait, false);
            else if (type == typeof(ClienteFinalRetail))
                throw new ErrorDeProgramacionException(
                    "No se puede llamar con tipo ClienteFinalRetail porque no se puede castear a Cliente");
            else if (type == typeof(ClienteMayorista))
                throw new ErrorDeProgramacionException(
                    "No se puede llamar con tipo Cliente Mayorista porque no se puede castear a Cliente");
            else if (type == typeof(Empleado))
                throw new ErrorDeProgramacionException(
                    "No se puede llamar con tipo Empleado porque no se puede castear a Cliente");
            else if (type == typeof(Temporada))
                window = SingletonEntitySelectionWindow<Temporada, TemporadaSelection>.GetSingle(this, wait, true);
            else if (type == typeof(FallaMercaderia))
                window = SingletonEntitySelectionWindow<FallaMercaderia, FallaSelection>.GetSingle(this, wait, true);
            else if (type == typeof(Orden))
                window = SingletonEntitySelectionWindow<Orden, OrdenSelection>.GetSingle(this, wait, true);

            // Casting through object lets the interface reference be converted to the generic type
            // T. A null window comes back as null, and a window of a different generic type throws
            // InvalidCastException.
            return (EntitySelectionWindow<T>)(object)window;
        }

        /// <summary>
        /// Shows the picker for T modally over owner. It returns the chosen item when ShowPopup
        /// reports true, and null when the user cancels.
        /// </summary>
        public virtual EntitySelectionData<T> SelectEntity<T>(Window owner, WaitCursorHelper wait)
            where T : Commons.Interfaces.ISTEntity, new()
        {
            // T must be one of the types GetEntitySelectionWindow maps to a window, since the
            // result is used without a null check.
            EntitySelectionWindow<T> window = this.GetEntitySelectionWindow<T>(wait);
            if (window.ShowPopup(owner, wait))
                return window.SelectedItem;
            return null;
        }

        /// <summary>
        /// Empty in the base app. A derived app overrides it to open the e-commerce invoicing
        /// dashboard for the given document type, currency and order number.
        /// </summary>
        public virtual void OpenFacturacioneCommerceDashboard(Window caller, WaitCursorHelper wait, EntityID<TipoDocumento> idtipoDoc, EntityID<Moneda> idmoneda, String ecommerceOrderNumber)
        {
        }

        /// <summary>
        /// Throws NotImplementedException in the base app. A derived app must override it before it
        /// is called.
        /// </summary>
        public virtual Factura OpenPantallaFacturacionNormal(Factura factura, WaitCursorHelper wait)
        {
            throw new NotImplementedException();
        }
    }
}
