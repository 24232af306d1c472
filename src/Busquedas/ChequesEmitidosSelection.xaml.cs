/*
 * Runs a search window over issued cheques: the bound filter properties go to the facade's
 * filtered query, and each result becomes a grid row with a selection tick. Users can tick rows
 * and print the ones that have no print date yet through a chosen report. After a real print (not
 * a preview), those rows get a print date both through the facade and in the grid. Import parses
 * text or CSV files with a stored import format and saves every parsed cheque in one call.
 * Clearing a print date and deleting a cheque both need an authorization dialog first.
 * Print-related controls take their visibility from PermitirImpresion when each one raises its
 * Loaded event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Popups;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Microsoft.Win32;
using FuncionesSeguridadCodes = MileLio.Commons.Properties.FuncionesSeguridadCodes;

namespace MileLio.Commons.UI.Busquedas {
    /// <summary>
    ///     Interaction logic for ChequesEmitidosSelection.xaml
    /// </summary>
    public partial class ChequesEmitidosSelection : SingletonEntitySelectionWindow<ChequeEmitido, ChequesEmitidosSelection> {

        #region data members

        /// <summary>
        /// Captured in SelectColumn_Loaded; the column is shown only when PermitirImpresion is true
        /// at load time.
        /// </summary>
        private GridColumn selectColumn;
        private GridColumn printSelectedColumn;
        /// <summary>
        /// Captured in BtnPrint_Loaded, so changing PermitirImpresion after the button has loaded
        /// has no effect on it.
        /// </summary>
        private BarButtonItem btnImprimir;
        #endregion data members

        #region Constructors

        #region public constructors
        /// <summary>
        /// Runs none of this class's setup: the currency and bank lists stay null and
        /// PermitirImpresion stays false.
        /// </summary>
        public ChequesEmitidosSelection() {

        }
        #endregion public constructors

        #region protected Constructors

        /// <summary>
        /// Flags and lists are set before InitializeComponent. These auto-properties raise no
        /// change notification, so their values must already be in place when the XAML bindings
        /// first read them.
        /// </summary>
        protected ChequesEmitidosSelection(IIPointApp app, SelectionType mode)
            : base(app, mode) {
            PermitirImpresion = true;
            InitializeAll();
            InitializeComponent();
        }

        #endregion protected Constructors

        #endregion Constructors

        #region public Properties
        /// <summary>
        /// These filter properties only store values; code that changes them afterwards must call
        /// RaisePropertyChanged, as ClearFilter and SetEstadoCheque do.
        /// </summary>
        public Proveedor ProveedorAPagar { get; set; }
        public List<Moneda> Monedas { get; set; }
        public List<Banco> Bancos { get; set; }
        public string NroSerie { get; set; }
        public int? ChequeDesde { get; set; }
        public int? ChequeHasta { get; set; }
        public string PagueseA { get; set; }
        public int? ImporteDesde { get; set; }
        public int? ImporteHasta { get; set; }
        public EstadoChequeEmitido? EstadoCheque { get; set; }
        public bool PermitirImpresion { get; set; }

        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public Moneda Moneda { get; set; }
        public Banco Banco { get; set; }

        #endregion public Properties

        #region Public Methods
        /// <summary>
        /// The dates go back to today rather than to null, so a date range is always sent to the
        /// query. The other filters become null, and PagueseA becomes an empty string.
        /// </summary>
        public override void ClearFilter() {
            
            FechaDesde = DateTime.Today;
            RaisePropertyChanged(nameof(FechaDesde));
            FechaHasta = DateTime.Today;
            RaisePropertyChanged(nameof(FechaHasta));

            Moneda = null;
            RaisePropertyChanged(nameof(Moneda));

            ProveedorAPagar = null;
            RaisePropertyChanged(nameof(ProveedorAPagar));

            Banco = null;
            RaisePropertyChanged(nameof(Banco));

            ChequeDesde = null;
            RaisePropertyChanged(nameof(ChequeDesde));

            ChequeHasta = null;
            RaisePropertyChanged(nameof(ChequeHasta));

            ImporteDesde = null;
            RaisePropertyChanged(nameof(ImporteDesde));

            ImporteHasta = null;
            RaisePropertyChanged(nameof(ImporteHasta));

            PagueseA = "";
            RaisePropertyChanged(nameof(PagueseA));

            EstadoCheque = null;
            RaisePropertyChanged(nameof(EstadoCheque));

        }
        /// <summary>
        /// An unset entity filter becomes a null ID. Plain values such as NroSerie and the ranges
        /// are passed as they are.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait) {
            EntityID<Proveedor> proveedorID = ProveedorAPagar != null ? ProveedorAPagar.GetEntityID() : null;
            EntityID<Moneda> monedaID = Moneda != null ? Moneda.GetEntityID() : null;
            EntityID<Banco> bancoID = Banco != null ? Banco.GetEntityID() : null;

            var result = Facade.GetChequesEmitidosByFilter(
                NroSerie,
                ChequeDesde, ChequeHasta,
                monedaID,
                proveedorID,
                bancoID,
                FechaDesde, FechaHasta,
                PagueseA,
                ImporteDesde, ImporteHasta,
                EstadoCheque,
                _QueryHelper);
            // Each returned element must derive from EntitySelectionData, or the cast throws while
            // the list is built.
            return result.Cast<EntitySelectionData>().ToList();
        }

        /// <summary>
        /// Builds a fresh row from a ChequeEmitidoSelectionData, copying display fields and foreign
        /// IDs, with Selected forced to false.
        /// </summary>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity) {
            var entityData = entity as ChequeEmitidoSelectionData;

            var result = new ChequeEmitidoSelectionData {
                Selected = false,
                FechaPagoDiferido = entityData.FechaPagoDiferido,
                PagueseA = entityData.PagueseA,
                MonedaCod = entityData.MonedaCod,
                Importe = entityData.Importe,
                Numero = entityData.Numero,
                Serie = entityData.Serie,
                BancoNombre = entityData.BancoNombre,
                Estado = entityData.Estado,
                FechaEmision = entityData.FechaEmision,
                FechaImpresion = entityData.FechaImpresion,
                Proveedor = entityData.Proveedor,
                IngresoManual = entityData.IngresoManual,
                MonedaSimbolo = entityData.MonedaSimbolo,

                IDMoneda = entityData.IDMoneda,
                IDBanco = entityData.IDBanco,
                IDProveedor = entityData.IDProveedor,
            };

            return result;
        }

        public override string MakeTitle() {
            return Labels.ChequesEmitidosSelection_Title;
        }

        /// <summary>
        /// Always opens the creation popup, whatever id is given. The search reruns only when the
        /// popup reports success, while the grid is refreshed in every case.
        /// </summary>
        protected override void ShowEditForm(long? id, WaitCursorHelper wait) {
            var ventana = new AltaChequeEmitidoPopup(App.CreateNew(Facade), _QueryHelper);
            if (ventana.ShowPopup(ContainerWindow, wait)) {
                ExecuteSearch(wait, false);
            }
            EntitySelectionControl.GridData.RefreshData();
        }

        /// <summary>
        /// Returns true only after the authorization dialog passes and the facade delete completes.
        /// A refusal returns false quietly. An exception goes to the handler and also leaves the
        /// result false.
        /// </summary>
        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait) {
            bool deleted = false;

            try {
                var cheque = entity as ChequeEmitidoSelectionData;
                var chequeID = new EntityID<ChequeEmitido>(cheque.ID);
                var ventana = new AutorizacionWindow(App, ContainerWindow, typeof(ChequeEmitido), chequeID.ID, Labels.ChequesEmitidosSelection_AutorizacionReimpresion, Labels.ChequesEmitidosSelection_ReimpresionDenegada, null, null, true, FuncionesSeguridadCodes.REIMPRESION_CHEQUES);

                var result = ventana.ShowWindowDialog(wait);
                // Only an explicit false result stops here; otherwise the delete goes ahead.
                if (result == false) return false;

                Facade.DeleteChequeEmitido(chequeID);
                deleted = true;

            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }

            return deleted;
        }
        #endregion Public Methods

        #region Private methods
        /// <summary>
        /// Nothing is saved unless format selection and parsing of every chosen file succeed. A
        /// failure in any file aborts the whole import before the save call.
        /// </summary>
        private void ImportarCheques() {
            try {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = ".txt";
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = $"{Labels.ArchivosDeDatos} (*.txt,*.csv)|*.txt;*.csv";

                if (openFileDialog.ShowDialog() == true) {
                    using (var wait = WaitCursor()) {
                        var itemsToSave = new List<ChequeEmitidoSelectionData>();

                        // Parse the file
                        DataImportFormat dataImportFormat = null;
                        try {
                            var formats = Facade.GetAllDataImportFormats(DataImportType.ChequesEmitidos, _QueryHelper);
                            // With no formats, the BusinessException is rethrown below and
                            // reported by the outer handler.
                            if (!formats.Any())
                                throw new BusinessException(string.Format(Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.ChequesEmitidos),
                                    ExceptionType.Error);
                            // One format is used directly. With several, the user picks one from a
                            // combo popup, and cancelling ends the import silently.
                            if (formats.Count == 1)
                                dataImportFormat = formats.First();
                            else {
                                var fieldName = Labels.ImportData_ImportFormat_Label;
                                var popup = new MessageInputPopup(Labels.ImportData_ImportFormat_Title);
                                popup.AddComboField(fieldName, null, true, formats, null);

                                if (popup.ShowWindowDialog(wait) == true)
                                    dataImportFormat = (DataImportFormat)popup.GetFieldValue(fieldName);
                                else
                                    return;
                            }
                            if (dataImportFormat == null) return;

                            // Every chosen file is parsed with the same format, and the rows are
                            // appended into a single list.
                            foreach (var fileName in openFileDialog.FileNames)
                                itemsToSave.AddRange(Facade.ParseDataFile(fileName, dataImportFormat, false)
                                        .Cast<ChequeEmitidoSelectionData>());
                        } catch (BusinessException) {
                            throw;
                        } catch (Exception) {
                            MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_InvalidFile);
                            return;
                        }

                        // Save entities
                        Facade.SaveChequesEmitidos(itemsToSave);

                        MessageHandler.ShowInformationMessage(ContainerWindow, "Se han importado {0} cheques".FormatString(itemsToSave.Count), wait);
                    }
                }
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Turns on the New, Remove and Clear buttons and hides Edit. It loads currencies and banks
        /// sorted by Nombre and defaults the date range to today.
        /// </summary>
        private void InitializeAll() {
            ShowNewEntityControl = true;
            ShowEditEntityControl = false;
            ShowRemoveButton = true;
            ShowClearButton = true;
            Monedas = Facade.GetAllObject<Moneda>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            Bancos = Facade.GetAllObject<Banco>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
            FechaDesde = DateTime.Today;
            FechaHasta = DateTime.Today;
        }

        /// <summary>
        /// Acts only on the rows the grid currently shows. Select_All sets true and Select_None
        /// sets false. Select_Not_Printed first clears the row, then selects it only when it has no
        /// FechaImpresion. For example, a row printed yesterday ends up unselected and an unprinted
        /// row ends up selected.
        /// </summary>
        private void Select_UnSelect_GridItems(GridSelectionType selection) {
            var rows = GridControlHelper.GetVisibleRows<ChequeEmitidoSelectionData>(EntitySelectionControl.GridData);
            foreach (var row in rows) {
                row.Selected = selection == GridSelectionType.Select_All;

                if (selection == GridSelectionType.Select_Not_Printed) {
                    row.Selected = !row.FechaImpresion.HasValue;
                }
                
            }

            RefreshGridData();
        }

        /// <summary>
        /// A cheque that was never printed is refused with an error message. Otherwise, after
        /// authorization, the print date is cleared in the row and through the facade, so the
        /// cheque can be printed again.
        /// </summary>
        private void MarcarNoImpreso(ChequeEmitidoSelectionData chequeSelectioData, WaitCursorHelper wait) {
            try {
                if (chequeSelectioData.FechaImpresion == null) {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ChequesEmitidosSelection_ChequeNoImpreso, wait);
                    return;
                }
                var ventana = new AutorizacionWindow(App, ContainerWindow, typeof(ChequeEmitido), chequeSelectioData.ID, Labels.ChequesEmitidosSelection_AutorizacionReimpresion, Labels.ChequesEmitidosSelection_ReimpresionDenegada, null, null, true, FuncionesSeguridadCodes.REIMPRESION_CHEQUES);

                var result = ventana.ShowWindowDialog(wait);
                if (result == false) return;

                chequeSelectioData.FechaImpresion = null;
                // The facade takes a list of IDs, so a single cheque is wrapped in a one-item
                // list. The date passed is null.
                Facade.SetFechaImpresionCheques(new List<long> {chequeSelectioData.ID}, null);
                EntitySelectionControl.GridData.RefreshData();

            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        #endregion Private methods

        /// <summary>
        /// Lets callers preset the state filter and notify the bound controls.
        /// </summary>
        public void SetEstadoCheque(EstadoChequeEmitido estado) {
            EstadoCheque = estado;
            RaisePropertyChanged(nameof(EstadoCheque));
        }

        #region Events
        /// <summary>
        /// The same pattern appears in the next two handlers: capture the control when it loads,
        /// then apply PermitirImpresion to it.
        /// </summary>
        private void SelectColumn_Loaded(object sender, EventArgs e) {
            try {
                selectColumn = sender as GridColumn;
                selectColumn.Visible = PermitirImpresion;
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SelectPrintColumn_Loaded(object sender, EventArgs e) {
            try {
                printSelectedColumn = sender as GridColumn;
                printSelectedColumn.Visible = PermitirImpresion;
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        private void BtnPrint_Loaded(object sender, EventArgs e) {
            try {
                btnImprimir = sender as BarButtonItem;
                btnImprimir.IsVisible = PermitirImpresion;
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The search reruns even after a cancelled or failed import, because ImportarCheques
        /// handles its own exceptions.
        /// </summary>
        private void ImportarChequesFromCSV_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                ImportarCheques();

                ExecuteSearch(null);

            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// Prints from the whole ItemsSource, not only the visible rows. It takes rows that are
        /// ticked and have no print date. For example, with 5 rows and 3 ticked, one of which was
        /// already printed, 2 cheques are printed.
        /// </summary>
        private void bImprimirCheques_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    var reportData = ReportHelper.selectReportPopup(Facade, ISessionManager, TipoReporte.ChequesEmitidos, false, true, true, this);
                    // A null report choice means the user cancelled the report popup.
                    if (reportData == null) return;

                    var itemsSource = ((IEnumerable)EntitySelectionControl.ItemsSource).Cast<ChequeEmitidoSelectionData>().ToList();
                    var itemsToPrint = new List<EntitySelectionData>(itemsSource.Count);

                    foreach (var chequeInt in itemsSource) {
                        if (chequeInt.Selected)
                            if (!chequeInt.FechaImpresion.HasValue)
                                itemsToPrint.Add(chequeInt);
                    }
                    // Nothing qualifies, either because nothing is ticked or because every ticked
                    // cheque is already printed.
                    if (!itemsToPrint.Any()) {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ControlFormularios_Renumerar_NotSelected, wait);
                        return;
                    }

                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "Se van a imprimir {0} cheques, desea continuar?".FormatString(itemsToPrint.Count), wait)) {
                        return;
                    }

                    // PrintingStatus receives the selected report and the rows, and the print
                    // dates are stored only when its dialog returns true.
                    var printingDialog = new PrintingStatus(reportData, false);
                    printingDialog.SetData(itemsToPrint);

                    if (printingDialog.ShowDialog() == true) {
                        // A preview stores no print date, so those cheques stay eligible for
                        // printing.
                        if (!reportData.Preview) {
                            var ids = itemsToPrint.Select(x => x.ID).ToList();
                            Facade.SetFechaImpresionCheques(ids, DateTime.Now);
                        }

                        // Printed rows are unselected and, unless previewed, given a print date in
                        // the grid, so they are left out of the next print run.
                        foreach (ChequeEmitidoSelectionData row in itemsToPrint) {
                            row.Selected = false;
                            if (!reportData.Preview)
                                row.FechaImpresion = DateTime.Now;
                        }

                        EntitySelectionControl.GridData.RefreshData();
                    }
                }
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        
        /// <summary>
        /// Toggles the tick on the focused row. With no row focused, nothing changes.
        /// </summary>
        private void ChangeSelect_Click(object sender, RoutedEventArgs e) {
            try {
                using (new WaitCursorHelper(this)) {
                    var cheque = EntitySelectionControl.GridData.GetFocusedRow() as ChequeEmitidoSelectionData;
                    if (cheque == null) return;

                    cheque.Selected = !cheque.Selected;

                    EntitySelectionControl.GridData.RefreshData();
                }
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Works on the focused cheque only. Authorization and validation happen inside
        /// MarcarNoImpreso.
        /// </summary>
        private void MarcarNoImpreso_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                using (var wait = WaitCursor()) {
                    var cheque = GridControlHelper.GetFocusedItem<ChequeEmitidoSelectionData>(EntitySelectionControl.GridData);
                    if (cheque == null) return;

                    MarcarNoImpreso(cheque, wait);
                }
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Opens the Proveedor selection window and reloads the chosen one by ID. Returns null when
        /// the user picks nothing.
        /// </summary>
        private object SearchProveedorClick(WaitCursorHelper wait) {
            var entitySelected = this.SelectEntity<Proveedor>(wait);
            return entitySelected != null ? Facade.GetEmptyObjectByID<Proveedor>(entitySelected.ID, _QueryHelper) : null;
        }
        /// <summary>
        /// Resolves a typed supplier code straight through the facade, with no selection window.
        /// </summary>
        private object SearchProveedorByCode(string code, WaitCursorHelper wait) {
            return Facade.GetEmptyObjectByCode<Proveedor>(code, _QueryHelper);
        }
        #endregion Events

        /// <summary>
        /// Despite the "select all" name, this ticks only visible rows that have not been printed
        /// yet.
        /// </summary>
        private void SeleccionarTodo_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                Select_UnSelect_GridItems(GridSelectionType.Select_Not_Printed);
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Unticks every visible row.
        /// </summary>
        private void SeleccionarNada_ItemClick(object sender, ItemClickEventArgs e) {
            try {
                Select_UnSelect_GridItems(GridSelectionType.Select_None);
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
