/*
 * Lists received cheques (FacturaMedioPago records) for selection, filtered by a date range, the
 * session's branch and cash box, a currency and an optional client. The constructor fills in the
 * branch and cash box from the session and sets the date defaults. Two factory methods create
 * windows for deposits (multiple selection) and for purchase invoices (single selection), each
 * with a preset currency. GetFilteredItems turns the current filters into entity IDs for the
 * facade query.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for ChequeRecibidoSelection.xaml
    /// </summary>
    public partial class ChequeRecibidoSelection : SingletonEntitySelectionWindow<FacturaMedioPago, ChequeRecibidoSelection>
    {
        #region Properties
        public List<Sucursal> SucursalLookup { get; set; }
        public EstadoChequeEmitido? EstadoCheque { get; set; }
        public bool EsDeposito { get; set; }
        /// <summary>
        /// Set only when the client editor fires Loaded, so the client filter is absent until then.
        /// </summary>
        private ClienteSelctionEdit ClienteSel { get; set; }
        public Moneda Moneda { get; set; }
        public Sucursal SucursalActual { get; set; }
        public Caja CajaActual { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        #endregion

        #region Constuctors

        public ChequeRecibidoSelection()
        {
        }

        protected ChequeRecibidoSelection(IIPointApp app, SelectionType mode)
            : this(app, mode, true)
        {
        }

        /// <summary>
        /// When fechaFilter is true, the window starts one month back; when false, it starts one
        /// year back. Both factory methods pass false.
        /// </summary>
        protected ChequeRecibidoSelection(IIPointApp app, SelectionType mode, bool fechaFilter = true)
            : base(app, mode)
        {
            // The path expression asks for each branch's POS cash box, which the cash-box lookup
            // below reads.
            SucursalLookup = base.Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, x => x.POSs[0].CajaAcumula);
            if (App.SessionManager.Sucursal != null) { SucursalActual = SucursalLookup.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault(); }
            // Expects the session branch to be among the loaded branches and to contain the
            // session's POS. The cash box used is that POS's CajaAcumula.
            if (App.SessionManager.POSid != null) CajaActual = SucursalActual.POSs.Where(x => x.ID == App.SessionManager.POSid.Value).First().CajaAcumula;
            InitializeComponent();
            FechaDesde = (fechaFilter)? DateTime.Today.AddMonths(-1) : DateTime.Today.AddYears(-1);
            FechaHasta = DateTime.Today;
            // The dates are set after InitializeComponent, so change notifications are raised
            // explicitly.
            RaisePropertyChanged("FechaDesde");
            RaisePropertyChanged("FechaHasta");
            EntitySelectionControl.FilterOnLoad = true;
        }

        public static ChequeRecibidoSelection GetInstanceForDepositos(IIPointApp app, Moneda moneda)
        {
            return new ChequeRecibidoSelection(app, SelectionType.Multiple, false) { Moneda = moneda };
        }

        public static ChequeRecibidoSelection GetInstanceForFacturaCompra(IIPointApp app, Moneda moneda)
        {
            return new ChequeRecibidoSelection(app, SelectionType.Single, false) { Moneda = moneda };
        }

        private void ClienteSelection_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                this.ClienteSel = sender as ClienteSelctionEdit;
                // Limits the client editor to retail, employee and wholesale clients before
                // initializing it.
                this.ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Empleado, TipoCliente.Mayorista };
                this.ClienteSel.Init(this);
                //Cuando cambian la moneda se salta el loaded, hay que refrescar el combo
                this.Opened += (a, b) => { ClienteSel.Init(this); };
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clearing collapses the range to today only and leaves the branch, cash box, currency and
        /// client unchanged.
        /// </summary>
        public override void ClearFilter()
        {
            this.FechaDesde = DateTime.Today;
            this.RaisePropertyChanged("FechaDesde");
            this.FechaHasta = DateTime.Today;
            this.RaisePropertyChanged("FechaHasta");
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // A missing branch, cash box or client gives a null ID for that filter.
            EntityID<Sucursal> sucursalId = SucursalActual != null ? SucursalActual.GetEntityID<Sucursal>() : null;
            EntityID<Caja> cajaId = CajaActual != null ? CajaActual.GetEntityID<Caja>() : null;
            EntityID<Cliente> clienteId = ClienteSel?.Cliente?.GetEntityID<Cliente>();
            var results = this.Facade.GetChequesRecibidos(FechaDesde, FechaHasta, sucursalId, cajaId, Moneda.GetEntityID<Moneda>(), clienteId);
            return results.Cast<EntitySelectionData>().ToList();
        }

        public override string MakeTitle()
        {
            return Properties.Labels.ChequeRecibidoSelection_Title;
        }
        #endregion
    }
}
