using System.Collections.Generic;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Clientes
{
    /// <summary>
    /// The account statement of a customer (or of a supplier): the documents that add to what is
    /// owed (Debe) or pay it (Haber), oldest first, with the balance of each currency; only one
    /// currency when given.
    /// </summary>
    public partial class EstadoCuentaCliente : CasoUso
    {
        private readonly bool _existe;

        public string Nombre { get; private set; }

        public List<MovimientoCuenta> Movimientos { get; private set; }

        public EstadoCuentaCliente(IIPointApp app, EntityID<Cliente> cliente, EntityID<Moneda> moneda = null)
            : base(app)
        {
            Cliente c = Facade.GetEmptyObjectByID<Cliente>(cliente.ID, _QueryHelper);
            _existe = c != null;
            Nombre = c != null ? c.FullNombre : null;
            Movimientos = _existe ? Facade.GetEstadoCuentaCliente(cliente, moneda, _QueryHelper) : new List<MovimientoCuenta>();
            Iniciar();
        }

        public EstadoCuentaCliente(IIPointApp app, EntityID<Proveedor> proveedor, EntityID<Moneda> moneda = null)
            : base(app)
        {
            Proveedor p = Facade.GetEmptyObjectByID<Proveedor>(proveedor.ID, _QueryHelper);
            _existe = p != null;
            Nombre = p != null ? p.Nombre : null;
            Movimientos = _existe ? Facade.GetEstadoCuentaProveedor(proveedor, moneda, _QueryHelper) : new List<MovimientoCuenta>();
            Iniciar();
        }

        private void Iniciar()
        {
            IsModificationControlEnabled = false;
            Titulo = Labels.EstadoCuentaCliente_Title;
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        /// <summary>
        /// Refuses to open, with the reason, when the customer or supplier does not exist (a new
        /// one not saved yet).
        /// </summary>
        public void OnLoading(CancelLoadingEventArgs args)
        {
            if (!_existe)
            {
                args.Cancel = true;
                args.CancelMotive = Labels.EstadoCuentaCliente_SeleccionarCliente;
            }
        }
    }
}
