using System.Windows;
using MileLio.Common.BL;
using MileLio.Commons.UI;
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
            new CasoUsoWindow(caller, casoUso).Show();
            return true;
        }

        public override RemitoEdit OpenRemito(Remito remito, AccionRemito accion, Window caller, bool editable, WaitCursorHelper wait, bool useMainServerConnection = false)
        {
            var edit = new RemitoEdit(this, remito.TipoDocumento?.ID ?? -1, useMainServerConnection);
            edit.Select<Remito>(remito.ID, wait);
            Attach(edit, caller, wait);
            return edit;
        }

        public override RemitoEdit NewRemito(Window caller, long idTipoDocumento, WaitCursorHelper wait)
        {
            var edit = new RemitoEdit(this, idTipoDocumento);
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
            LoadOrderEditingOMS(caller, wait, facturaData ?? ordenWebData.Factura);
        }

        public override void LoadOrderEditingOMS(Window caller, WaitCursorHelper wait, FacturaSelectionData facturaData)
        {
            Attach(new OrderEditingOMS(this, facturaData), caller, wait);
        }
    }
}
