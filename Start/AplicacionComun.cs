/*
 * Runs the library's screens outside the main program: each screen passed to Attach gets its own
 * CasoUsoWindow, and the process shuts down once none of its windows is visible. Every CreateNew
 * passes the same SesionUsuario on, so screens opened from other screens share one login. The Open
 * and New methods build an edit form, load a stored or blank record into it and then attach it;
 * the three OMS overloads reduce their arguments to one FacturaSelectionData before opening.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MileLio.Common.BL;
using MileLio.Commons.UI;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.OMS;
using MileLio.Commons.UI.Stock;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Start
{
    /// <summary>
    /// The host's part of CommonApp: the session, the windows and the screens of this library.
    /// </summary>
    public class AplicacionComun : CommonApp
    {
        /// <summary>
        /// The login session, passed unchanged to every instance that CreateNew returns.
        /// </summary>
        private readonly SesionUsuario _Sesion;

        public AplicacionComun(SesionUsuario sesion, CommonFacade facade, CasoUsoID casoUsoID)
            : base(facade, casoUsoID)
        {
            _Sesion = sesion;
        }

        public override ISessionManager SessionManager
        {
            get { return _Sesion; }
        }

        public override ApplicationID ApplicationID
        {
            get { return ApplicationHelper.CurrentApplication; }
        }

        /// <summary>
        /// Each CreateNew keeps the session and replaces only the facade, the use-case id, or both.
        /// </summary>
        public override IIPointApp CreateNew(CasoUsoID id)
        {
            return new AplicacionComun(_Sesion, Facade, id);
        }

        public override IIPointApp CreateNew(CommonFacade facade)
        {
            return new AplicacionComun(_Sesion, facade, CasoUsoID);
        }

        public override IIPointApp CreateNew(CommonFacade facade, CasoUsoID id)
        {
            return new AplicacionComun(_Sesion, facade, id);
        }

        public override bool Attach(CasoUso casoUso, Window caller, WaitCursorHelper wait)
        {
            // Same order as CasoUso.ShowPopup: the window wraps the screen before the title event
            // is raised; caller may be null, as Abrir passes it.
            var window = new CasoUsoWindow(caller, casoUso);
            casoUso.OnTituloChanged(casoUso, EventArgs.Empty);
            // Any visibility change, a hide as well as a close, reruns the check that ends the
            // program; Attach always reports success.
            window.IsVisibleChanged += (s, e) => TerminarSinPantallas();
            window.Show();
            return true;
        }

        /// <summary>
        /// Ends the program once no screen is visible (a selection window hides instead of closing),
        /// after the current work: a screen that closes itself may be opening the next one.
        /// </summary>
        public static void TerminarSinPantallas()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Hidden windows stay in Windows but are not visible; Shutdown must be called here
                // because Main sets ShutdownMode to OnExplicitShutdown.
                if (!Application.Current.Windows.Cast<Window>().Any(w => w.IsVisible))
                    Application.Current.Shutdown();
            }), DispatcherPriority.ApplicationIdle);
        }

        public override RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, bool editable, WaitCursorHelper wait, bool useMainServerConnection = false)
        {
            // A note without TipoDocumento passes -1 as the type id; IsReadOnly is the inverse of
            // editable.
            var edit = new RemitoEdit(this, remito.TipoDocumento?.ID ?? -1, useMainServerConnection) { Accion = accion, IsReadOnly = !editable };
            edit.Select<Remito>(remito.ID, wait);
            Attach(edit, caller, wait);
            return edit;
        }

        public override RemitoEdit NewRemito(Window caller, long idTipoDocumento, WaitCursorHelper wait)
        {
            var edit = new RemitoEdit(this, idTipoDocumento);
            // A null ID, as Abrir also uses, loads a new record instead of a stored one.
            edit.Select<Remito>(null, wait);
            Attach(edit, caller, wait);
            return edit;
        }

        public override PedidoEdit NewPedido(Window caller, bool esOrigen, Sucursal SucursalOrigen, WaitCursorHelper wait)
        {
            var edit = new PedidoEdit(this);
            edit.Nuevo(esOrigen, SucursalOrigen, wait);
            Attach(edit, caller, wait);
            return edit;
        }

        public override void OpenPedido(Pedido pedido, Window caller, bool editable, WaitCursorHelper wait)
        {
            var edit = new PedidoEdit(this) { IsReadOnly = !editable };
            edit.Select<Pedido>(pedido.ID, wait);
            Attach(edit, caller, wait);
        }

        public override void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData ordenWebData)
        {
            LoadOrderEditingOMS(caller, wait, ordenWebData.Factura);
        }

        public override void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, OrdenWebSelectionData ordenWebData, FacturaSelectionData facturaData)
        {
            // facturaData is used when given; otherwise the order's own Factura is opened.
            LoadOrderEditingOMS(caller, wait, facturaData ?? ordenWebData.Factura);
        }

        public override void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, FacturaSelectionData facturaData)
        {
            // Selection data that already carries its Lineas is used as is; otherwise the full
            // Factura is fetched by ID first.
            Attach(new OrderEditingOMS(this, facturaData.Lineas != null ? facturaData : Facade.GetFactura(new EntityID<Factura>(facturaData.ID))), caller, wait);
        }

        public override EntitySelectionWindow<T> GetEntitySelectionWindow<T>(WaitCursorHelper wait)
        {
            // Only ProductoEmpresa goes to SingletonEntitySelectionWindow.GetSingle. The cast
            // through object is needed because C# cannot convert that closed generic type to
            // EntitySelectionWindow<T> directly.
            if (typeof(T) == typeof(ProductoEmpresa))
                return (EntitySelectionWindow<T>)(object)SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetSingle(this, wait, false);
            return base.GetEntitySelectionWindow<T>(wait);
        }
    }
}
