/*
 * Collects the data for an issued cheque (bank, currency, number, series, payee, amount and dates)
 * through bound properties and stores it with Facade.SaveChequesEmitidos. The bank and currency
 * lists and the default dates are loaded in the constructor. There are two save paths. The
 * base-class save goes through DoSave and stores the cheque without a print date. The Emitir e
 * Imprimir button stores it with FechaImpresion set, then runs report selection and printing, and
 * closes only when printing reports success. Choosing a supplier fills the payee name, and every
 * amount change refreshes the amount-in-words text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions.Validation;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Popups
{
    /// <summary>
    /// Interaction logic for AltaChequeEmitidoPopup.xaml
    /// </summary>
    public partial class AltaChequeEmitidoPopup : CasoUso
    {
        public List<Banco> Bancos { get; set; }
        public List<Moneda> Monedas { get; set; }

        public Banco Banco { get; set; }
        public Moneda Moneda { get; set; }
        public string TextoLetras { get; set; }
        public long Numero { get; set; }
        public string Serie { get; set; }
        public string PagueseA { get; set; }
        public decimal Monto { get; set; }

        public Proveedor ProveedorAPagar { get; set; }
        public DateTime? FechaPagoDiferido { get; set; }
        public DateTime FechaEmision { get; set; }


        public AltaChequeEmitidoPopup(IIPointApp app, QueryHelper qHelper = null) : base(app)
        {
            // InitWindow runs before InitializeComponent, so Bancos, Monedas and the default dates
            // already hold values when the XAML is loaded.
            InitWindow();
            InitializeComponent();
        }

        private void InitWindow()
        {

            FechaEmision = DateTime.Today;
            // Null means no deferred payment date; SaveCheque passes it through unchanged.
            FechaPagoDiferido = null;

            Bancos = Facade.GetBancos(false, _QueryHelper);
            // Currencies are sorted by Nombre for display; banks keep the order the facade
            // returns.
            Monedas = Facade.GetAllObject<Moneda>(_QueryHelper, true).OrderBy((x) => x.Nombre).ToList();

        }
        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get
            {
                return this.ContentTitle;
            }
        }
        /// <summary>
        /// Stores the cheque without a print date. Validation exceptions from SaveCheque leave this
        /// method before CasoResult is set. The window is closed here only when the save was not
        /// started by a close.
        /// </summary>
        protected override bool DoSave(bool closing,WaitCursorHelper wait)
        {


            this.SaveCheque(false);
            this.CasoResult = true;
            if (!closing)
                this.Close(wait);


            return true;
        }
        /// <summary>
        /// Returns null when the selection is cancelled; otherwise it loads the Proveedor by the
        /// selected ID.
        /// </summary>
        private object SearchProveedorClick(WaitCursorHelper wait)
        {
            EntitySelectionData<Proveedor> cli = this.SelectEntity<Proveedor>(wait);
            if (cli != null)
                return this.Facade.GetEmptyObjectByID<Proveedor>(cli.ID, _QueryHelper);
            else
                return null;
        }

        private object SearchProveedorByCode(string code,WaitCursorHelper wait)
        {
            return this.Facade.GetEmptyObjectByCode<Proveedor>(code, _QueryHelper);
        }
        /// <summary>
        /// Writes the amount in words straight into the text box. Any conversion exception shows
        /// "ERROR" instead of leaving the previous text.
        /// </summary>
        private void MontoChanged(object sender ,DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                TxtTextoLetras.Text = StringUtils.FromDecimalToText(Monto);
                this.RaisePropertyChanged("TextoLetras");
                this.RaisePropertyChanged("Monto");
            }
            catch (Exception)
            {
                TxtTextoLetras.Text = "ERROR";
            }
            
        }
        /// <summary>
        /// The cheque is saved before any report is chosen. If the report choice is cancelled, the
        /// cheque stays stored and the popup stays open with IsModified cleared. Any exception,
        /// including missing bank or currency, goes to ExceptionHandler.
        /// </summary>
        private void EmitirEImprimir_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ChequeEmitidoSelectionData chqe = SaveCheque(true);
                    IsModified = false;

                    var options = ReportHelper.selectReportPopup(Facade, this.ISessionManager, TipoReporte.ChequeEmitido, false, true, true, this);
                    if (options == null)
                        return;




                    List<EntitySelectionData> selData = new List<EntitySelectionData>() { chqe };
                    var printingStatus = new PrintingStatus(options);


                    printingStatus.SetData(selData);

                    var result = printingStatus.ShowDialog();

                    // ShowDialog returns a nullable bool; both null and false keep the popup open
                    // after the print dialog closes.
                    if (result.GetValueOrDefault())
                    {
                        this.CasoResult = true;
                        this.Close(wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }


        }

        /// <summary>
        /// Moneda is checked first, then Banco, and nothing is saved if either is missing. The
        /// returned object is the same one passed to the facade, which lets the print path hand it
        /// to the report.
        /// </summary>
        private ChequeEmitidoSelectionData SaveCheque(bool imprime)
        {
            if (Moneda == null)
                throw new InvalidPropertyValueException(new ChequeEmitido(), "Moneda");

            if (Banco == null)
                throw new InvalidPropertyValueException(new ChequeEmitido(), "Banco");


            ChequeEmitidoSelectionData chqe = new ChequeEmitidoSelectionData()
            {
                Numero = Numero,
                Serie = Serie,
                FechaPagoDiferido = FechaPagoDiferido,
                Importe = Monto,
                PagueseA = PagueseA,
                MonedaCod = Moneda.Codigo,
                FechaEmision = FechaEmision,
                IDMoneda = Moneda.ID,
                BancoNombre = Banco.Nombre,
                IDBanco = Banco.ID,
                IDProveedor = (ProveedorAPagar == null) ? (long?)null : ProveedorAPagar.ID
             
            };
            if (imprime)
            {
                // A print date is set only on the print path; DoSave passes false here.
                chqe.FechaImpresion = DateTime.Now;
            }

            Facade.SaveChequesEmitidos(new List<ChequeEmitidoSelectionData>() { chqe });
            return chqe;

        }

        /// <summary>
        /// Replaces PagueseA with the supplier's RazonSocial, discarding any typed payee. Clearing
        /// the supplier empties it.
        /// </summary>
        private void EntitySelectionEdit_EntityChanged_1(object sender, EntityChangeEventArgs e)
        {
            Proveedor p = e.NewValue as Proveedor;
            if (p == null)
                this.PagueseA = "";
            else
                this.PagueseA = p.RazonSocial;

            this.RaisePropertyChanged("PagueseA");
        }
    }




}
