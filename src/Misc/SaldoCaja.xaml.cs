/*
 * Shows how a cash register's balance moves over a date range, starting from the balance carried
 * in from before that range. The constructor loads the lookup lists, sets the filters from its
 * arguments and the session (branch, register, currency, payment type and dates), and runs the
 * search right away in WebPos or when a register is already known. BtnSearch_Click gets the
 * opening balance and the movements, adds opening and closing count rows, sorts everything by time
 * and builds ListMov with a running balance. Changing the branch reloads the register combo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.Properties;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Saldo de la caja elegida a la fecha desde
    /// </summary>
    /// <since>15/11/2020</since>
    public partial class SaldoCaja : CasoUso
    {
        #region Properties

        /// <summary>
        /// Rows bound to GrdMov. BtnSearch_Click builds a new list on each search and then raises
        /// the change.
        /// </summary>
        public List<SaldoCajaLinea> ListMov { get; set; }

        /// <summary>
        /// Medios de Pagos Lookup
        /// </summary>
        public List<TipoMedioPago> TipoMedioPagoLookup { get; set; }
        /// <summary>
        /// Monedas Lookup
        /// </summary>
        public List<Moneda> MonedaLookup { get; set; }
        /// <summary>
        /// Sucursales Lookup
        /// </summary>
        public List<Sucursal> SucursalLookup { get; set; }

        /// <summary>
        /// Fecha Desde
        /// </summary>
        public DateTime? FechaDesde { get; set; }
        /// <summary>
        /// Fecha Hasta
        /// </summary>
        public DateTime? FechaHasta { get; set; }

        /// <summary>
        /// Moneda
        /// </summary>
        public Moneda Moneda { get; set; }
        /// <summary>
        /// Medio de Pago
        /// </summary>
        public TipoMedioPago TipoMedioPago { get; set; }
        /// <summary>
        /// Sucursal
        /// </summary>
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// Caja
        /// </summary>
        public Caja Caja { get; set; }

        /// <summary>
        /// Moneda Local
        /// </summary>
        public Moneda MonedaLocal { get; set; }


        /// <summary>
        /// Elemento Border que une con el título del formulario.
        /// </summary>
        public override System.Windows.FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        protected override System.Windows.Media.Visual ModificationControlContainer { get { return null; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor con argumentos
        /// </summary>
        /// <param name="app">Interface de la aplicación</param>
        public SaldoCaja(IIPointApp app, EntityID<Moneda> moneda = null, EntityID<TipoMedioPago> medioPago = null, EntityID<Caja> caja = null, DateTime? fechaDesde = null, DateTime? fechaHasta = null)
            : base(app)
        {
            //Comboboxes
            this.TipoMedioPagoLookup = Facade.GetTiposMedioPagoSucursalHabilitados().OrderBy(x => x.Nombre).ToList();
            this.MonedaLookup = Facade.GetAllObject<Moneda>();
            // Each branch is loaded with its registers and with the register each POS accumulates
            // into. The constructor reads both to find the preselected register.
            this.SucursalLookup = Facade.GetAllEmptyObject<Sucursal>(null, true, x => x.Cajas, x => x.POSs[0].CajaAcumula);
            
            // Lookups are already loaded when this throws. Without a company there is no local
            // currency, so the screen cannot be built.
            if (App.SessionManager.Empresa == null) throw new BusinessException("No se ha implementado la búsqueda de saldo como grupo comercial", ExceptionType.Administrator);

            MonedaLocal = App.SessionManager.Empresa.Moneda;

            // By default the range is the single current day.
            FechaHasta = FechaDesde = Facade.GetFechaActual();

            // Solo la de la session.
            if (App.SessionManager.Sucursal != null) Sucursal = SucursalLookup.Where(x => x.ID == App.SessionManager.Sucursal.ID).FirstOrDefault();

            if (moneda != null) Moneda = MonedaLookup.Where(x => x.ID == moneda.ID).FirstOrDefault();

            if (medioPago != null && medioPago.ID != 0)
            {
                // A payment type that is not among the branch's enabled ones is fetched by ID and
                // added to the lookup, so the combo can still show it.
                TipoMedioPago = TipoMedioPagoLookup.Where(x => x.ID == medioPago.ID).FirstOrDefault();

                if (TipoMedioPago == null)
                {
                    TipoMedioPago = Facade.GetObjectByID<TipoMedioPago>(medioPago.ID);
                    TipoMedioPagoLookup.Add(TipoMedioPago);
                }
            }

            // A given start date also becomes the end date. A start of the 1st with no end
            // searches the 1st only; the next line widens the range only when an end date is
            // given.
            if (fechaDesde.HasValue) FechaDesde = FechaHasta = fechaDesde;
            if (fechaHasta.HasValue) FechaHasta = fechaHasta;

            // Called after the properties are set, so the bindings start with those values.
            // CmbCajas and the other named controls exist only after this call.
            InitializeComponent();

            if (caja != null)
            {
                // Cargo la caja y la sucursal.
                Caja = (from s in SucursalLookup
                        from c in s.Cajas
                        where c.IDCaja == caja.ID
                        select c).FirstOrDefault();

                if (Caja != null)
                {
                    // Single throws if no branch, or more than one, has this ID. The exception is
                    // not caught here, so it reaches whoever opened the screen.
                    Sucursal = SucursalLookup.Single(x => x.IDSucursal == Caja.IDSucursal);
                    CmbCajas.ItemsSource = Sucursal.Cajas;
                    // The register is taken again from the list just bound to CmbCajas, so the
                    // selected value is an item of that list.
                    Caja = Sucursal.Cajas.Where(x => x.IDCaja == caja.ID).First();
                    this.RaisePropertyChanged(x => x.Caja);
                    this.RaisePropertyChanged(x => x.Sucursal);
                }
            }
            else if (App.SessionManager.POSid.HasValue)
            {
                CmbCajas.ItemsSource = Sucursal.Cajas;
                // Uses the register accumulated by the session's POS. This relies on Sucursal
                // having been set from the session's branch above.
                Caja = Sucursal.POSs.Where(x => x.ID == App.SessionManager.POSid.Value).First().CajaAcumula;
                this.RaisePropertyChanged(x => x.Caja);
            }
         
            if (App.ApplicationID == ApplicationID.WebPos)
            {
                // Web, no tiene POS;
                ItemSucursal.Visibility = ItemCaja.Visibility = Visibility.Collapsed;
                // The search runs even with no register chosen, because there is no branch or
                // register to pick.
                BtnSearch_Click(null, null);
            }
            else
            {
                // Estación PoS.
                // Deshabilito sucursal si la session tiene.
                if (App.SessionManager.Sucursal != null)
                {
                    CmbCajas.ItemsSource = Sucursal.Cajas;
                    // With no register preselected, the first one in the list is selected.
                    if (Caja == null) CmbCajas.SelectedIndex = 0;
                    else CmbCajas.SelectedItem = Caja;
                    CmbSucursal.IsEnabled = false;
                }
            }

            // Runs the search at once whenever a register was resolved. In WebPos this comes after
            // the search above.
            if (Caja != null) BtnSearch_Click(null, null);

            // Hooked once the constructor has chosen the register, so that only the user's change
            // of branch reloads the registers.
            CmbSucursal.SelectedIndexChanged += CmbSucursales_SelectedIndxeChanged;
        }

        #endregion

        #region Implementación de Eventos

        /// <summary>
        /// Also called from the constructor with null arguments. Any failure is sent to
        /// ExceptionHandler rather than thrown.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursorHelper = WaitCursor())
                GridControlHelper.HandleSearch(GrdMov, waitCursorHelper, (WaitCursorHelper waitCursor) =>
                {
                    // Item1 is the opening amount and Item2 is its date. That date becomes the
                    // start of the movement query.
                    var saldoInicial = Facade.GetSaldoInicialCaja(FechaDesde, TipoMedioPago.GetEntityID(), Moneda.GetEntityID(), Caja);
                    var movs = Facade.GetMovimientosCajaByFilter(saldoInicial.Item2, DateTimeUtil.GetDateCeilingOrNull(FechaHasta), null, TipoMedioPago.GetEntityID(), Moneda.GetEntityID(), Sucursal.GetEntityID(), Caja.GetEntityID());

                    // Para que agarre cualquier movimiento ya esté dentro de la hora de un arqueo.
                    var fechaArqueo = movs.Any() ? movs[0].Fecha_Hora : saldoInicial.Item2;

                    // Synthetic opening-balance row with ID -1. It is dated at midnight of the
                    // first movement's day, so it sorts no later than that day's movements. With
                    // the later ID ordering, it also comes before movements at the same instant
                    // that have a higher ID.
                    movs.Insert(0, new VW_Movimientos_Caja
                    {
                        ID_Movimiento_Caja = -1,
                        Cotizacion = 1,
                        Descripcion = StringUtils.FormatString(Labels.SaldoCaja_SaldoAnterior, saldoInicial.Item2),
                        Fecha_Hora = new DateTime(fechaArqueo.Year, fechaArqueo.Month, fechaArqueo.Day),
                        Monto = saldoInicial.Item1
                    });

                    // Counts are searched from fechaArqueo, not from FechaDesde. This keeps them
                    // in step with the movement rows that were actually returned.
                    var arqueosApertura = Facade.GetArqueosCaja(null, Sucursal, Caja, fechaArqueo, DateTimeUtil.GetDateCeilingOrMaxDate(FechaHasta), null, TipoArqueo.Apertura, false, _QueryHelper);
                    var arqueosCierre = Facade.GetArqueosCaja(null, Sucursal, Caja, fechaArqueo, DateTimeUtil.GetDateCeilingOrMaxDate(FechaHasta), null, TipoArqueo.Cierre, false, _QueryHelper);

                    foreach (var arqueo in arqueosApertura.Concat(arqueosCierre))
                    {
                        // Count rows carry Monto 0. They only mark where an opening or closing
                        // count falls among the movements.
                        movs.Add(new VW_Movimientos_Caja
                        {
                            ID_Movimiento_Caja = -1,
                            Cotizacion = 1,
                            Descripcion = new TipoArqueoLabelConverter().Convert(arqueo.TipoArqueo, null, null, null).ToString(),
                            Fecha_Hora = arqueo.Fecha,
                            Monto = 0,
                            TipoArqueo = arqueo.TipoArqueo
                        });
                    }

                    // Sorts by time, then by ID. At equal times, rows with ID -1 (opening balance
                    // and counts) come before movements with a higher ID.
                    movs = movs.OrderBy(x => x.Fecha_Hora).ThenBy(x => x.ID_Movimiento_Caja).ToList();

                    ListMov = new List<SaldoCajaLinea>();

                    decimal saldo = 0;

                    foreach (var item in movs)
                    {
                        // Running balance in local currency. For an opening of 100 followed by +50
                        // and -30, the rows show 100, 150 and 120.
                        saldo += item.MontoConSignoMonedaLocal;

                        ListMov.Add(new SaldoCajaLinea()
                        {
                            Mov = item,
                            Saldo = saldo
                        });
                    }

                    this.RaisePropertyChanged(x => x.ListMov);
                }, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        private void CmbSucursales_SelectedIndxeChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The old register list is cleared first, so a branch set to null leaves the combo
                // empty.
                CmbCajas.ItemsSource = null;

                if (Sucursal != null)
                {
                    // Reads Sucursal as the newly chosen branch and selects its first register.
                    CmbCajas.ItemsSource = Sucursal.Cajas;
                    CmbCajas.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }

    /// <summary>
    /// One grid row: a movement (real or synthetic) and the balance after adding it.
    /// </summary>
    public class SaldoCajaLinea
    {
        public VW_Movimientos_Caja Mov { get; set; }
        public decimal Saldo { get; set; }
    }
}
