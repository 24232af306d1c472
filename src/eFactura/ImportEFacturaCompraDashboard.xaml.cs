/*
 * Loads electronic invoice records for a date range from the Facade, splits them into three
 * filtered lists and shows one list at a time in a DevExpress grid. LoadData fetches the full
 * list, derives the Importadas, AImportar and Resguardos subsets from it, publishes their counts,
 * and then selects the "A IMPORTAR" view. Four filter buttons swap the grid's ItemsSource to one
 * of the lists, restyle the buttons and show the action column for the state held in EstadoActual.
 * Row actions and double-clicks work on the grid's focused row. When an import window closes with
 * a result, the subsets and counts are rebuilt from the already loaded EFacturas without querying
 * again.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WaitCursor = MileLio.Commons.Utils.WaitCursorHelper;

namespace MileLio.Commons.UI.eFactura
{
    /// <summary>
    /// Interaction logic for ImportEFacturaCompraDashboard.xaml
    /// </summary>
    public partial class ImportEFacturaCompraDashboard : CasoUso
    {
        /// <summary>
        /// Kept so that import windows can be built and imported purchase invoices can be opened
        /// through it.
        /// </summary>
        private IIPointApp app;
        /// <summary>
        /// Full result of the last query; the three lists below are filtered from it and are
        /// replaced by new list instances on every rebuild.
        /// </summary>
        public List<EFacturaSelectionData> EFacturas { get; set; } = new List<EFacturaSelectionData>();
        public List<EFacturaSelectionData> Importadas { get; set; } = new List<EFacturaSelectionData>();
        public List<EFacturaSelectionData> AImportar { get; set; } = new List<EFacturaSelectionData>();
        public List<EFacturaSelectionData> Resguardos { get; set; } = new List<EFacturaSelectionData>();
        /// <summary>
        /// Counts are strings for binding and change only in LoadCantidades, which raises the
        /// change notifications by hand; setting them anywhere else would not refresh the view.
        /// </summary>
        public string TotalEFacturas { get; set; } = "0";
        public string CantImportadas { get; set; } = "0";
        public string CantAImportar { get; set; } = "0";
        public string CantResguardos { get; set; } = "0";
        /// <summary>
        /// Both bounds default to today, so the first load done by the constructor covers a single
        /// day.
        /// </summary>
        public DateTime FechaDesde { get; set; } = DateTime.Today;
        public DateTime FechaHasta { get; set; } = DateTime.Today;
        /// <summary>
        /// Holds one of the four constants below; UpdateColumnVisibility switches on it, so any
        /// other value leaves every action column hidden.
        /// </summary>
        string EstadoActual { get; set; }
        private const string _importadas = "IMPORTADAS";
        private const string _aImportar = "A IMPORTAR";
        private const string _resguardos = "RESGUARDOS";
        private const string _todas = "TODAS";
        public ImportEFacturaCompraDashboard(IIPointApp app) : base(app)
        {
            this.app = app;
            IsModificationControlEnabled = false;
            InitializeComponent();
            // The themes can only be applied after InitializeComponent has created the grid and
            // action bar, and LoadData runs last because it needs the grid and buttons.
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(this.GridControl, "Office2019Colorful");
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(this.ActionsBarD, "Office2019Colorful");
            LoadData();
        }
        /// <summary>
        /// The order matters: the full list must be loaded before the subsets are filtered from it,
        /// and the subsets before their counts are taken.
        /// </summary>
        private void LoadData()
        {
            LoadEFacturaData();
            LoadCantidadesData();
            LoadCantidades();

            // EstadoActual is set before UpdateColumnVisibility reads it; the grid source set by
            // LoadEFacturaData() is replaced here by the AImportar list.
            EstadoActual = _aImportar;
            SetActiveButton(btnAImportar);
            LoadEFacturaData(AImportar);
            UpdateColumnVisibility();
            // Called with no argument, so the total column is shown and the retained-amount column
            // is hidden.
            ToggleColumnVisibility();
        }

        private void LoadEFacturaData()
        {
            // The list is cleared before the query, so if the query throws, EFacturas stays empty
            // and every subset and count then becomes zero.
            try
            {
                EFacturas.Clear();
                EFacturas = Facade.GetEFacturas(FechaDesde, FechaHasta);
                GridControl.ItemsSource = EFacturas;
            }
            catch (Exception ex)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, $"Error al cargar datos: {ex.Message}");
            }
        }
        private void LoadEFacturaData(List<EFacturaSelectionData> facturas)
        {
            // Swaps the grid to the given list; RefreshData makes the grid redraw its rows from
            // that source.
            GridControl.ItemsSource = facturas;
            GridControl.RefreshData();
        }

        private void LoadCantidadesData()
        {
            SetImportadas();
            SetAImportar();
            SetResguardos();
        }

        /// <summary>
        /// The subsets can overlap. For example, take 10 records where 4 are imported, one of them
        /// with FEIDDocTipoCFE 182, and 2 more with type 182 are not imported. That gives
        /// Importadas 4, AImportar 4 and Resguardos 3, so the three counts add up to 11 against a
        /// total of 10.
        /// </summary>
        private void LoadCantidades()
        {
            CantImportadas = Importadas.Count.ToString();
            CantAImportar = AImportar.Count.ToString();
            CantResguardos = Resguardos.Count.ToString();
            TotalEFacturas = EFacturas.Count.ToString();
            RaisePropertyChanged("TotalEFacturas");
            RaisePropertyChanged("CantImportadas");
            RaisePropertyChanged("CantAImportar");
            RaisePropertyChanged("CantResguardos");
        }
        private void SetImportadas()
        {
            Importadas.Clear();
            // The explicit == true and == false tests mean that, if IsImportada is nullable, a
            // null value falls into neither Importadas nor AImportar.
            Importadas = EFacturas
                        .Where(ef => ef.IsImportada == true)
                        .ToList();
            RaisePropertyChanged("Importadas");
        }

        private void SetAImportar()
        {
            AImportar.Clear();
            AImportar = EFacturas
                        .Where(ef => (ef.IsImportada == false && ef.FEIDDocTipoCFE != 182))
                        .ToList();
            RaisePropertyChanged("AImportar");
        }

        private void SetResguardos()
        {
            Resguardos.Clear();
            // Filters only on the document type, so imported records of that type are counted here
            // as well as in Importadas.
            Resguardos = EFacturas.Where(ef => ef.FEIDDocTipoCFE == 182).ToList();
            RaisePropertyChanged("Resguardos");
        }

        /// <summary>
        /// Filters the records already loaded again instead of querying the Facade, and shows
        /// AImportar while leaving EstadoActual, the button styling and the column visibility as
        /// they were.
        /// </summary>
        private void RefreshDataAfterImport()
        {
            LoadCantidadesData();
            LoadCantidades();
            LoadEFacturaData(AImportar);
        }
        /// <summary>
        /// Enter in either date editor triggers the same reload as the search button.
        /// </summary>
        private void FechaDesde_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Actualizar();
            }
        }

        private void FechaHasta_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Actualizar();
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Actualizar();
        }
        /// <summary>
        /// Each filter handler passes the list property as it is at click time, so it gets the
        /// newest instance built by the Set methods.
        /// </summary>
        private void btnTodasClick(object sender, RoutedEventArgs e)
        {
            EstadosBtnClick(sender, e, _todas, EFacturas);
            ToggleColumnVisibility();
        }
        private void btnImportadaClick(object sender, RoutedEventArgs e)
        {
            EstadosBtnClick(sender, e, _importadas, Importadas);
            ToggleColumnVisibility();
        }
        private void btnAImportarClick(object sender, RoutedEventArgs e)
        {
            EstadosBtnClick(sender, e, _aImportar, AImportar);
            ToggleColumnVisibility();
        }

        private void btnResguardosClick(object sender, RoutedEventArgs e)
        {
            EstadosBtnClick(sender, e, _resguardos, Resguardos);
            // Only the Resguardos view swaps the total column for the retained-amount column.
            ToggleColumnVisibility(isResguardosClick: true);
        }
        private void ToggleColumnVisibility(bool isResguardosClick = false)
        {
            var totColumn = this.GridControl.Columns.FirstOrDefault(c => c.FieldName == "FETOTMntTotal");
            var totRetenidoColumn = GridControl.Columns.FirstOrDefault(c => c.FieldName == "FETOTMntTotRetenido");

            // Both columns must be found; if either is missing, neither column's visibility
            // changes.
            if (totColumn != null && totRetenidoColumn != null)
            {
                totColumn.Visible = !isResguardosClick;
                totRetenidoColumn.Visible = isResguardosClick;
            }
        }
        private void Importar_Click(object sender, RoutedEventArgs e)
        {
            ImportarEFactura();
        }

        private void OpenFacturaCompraEdit_Click(object sender, RoutedEventArgs e)
        {
            OpenFacturaCompraEdit();
        }

        private void ImportarResguardo_Click(object sender, RoutedEventArgs e)
        {
            ImportarResguardo();
        }
        private void Refresh_Click(object sender, ItemClickEventArgs e)
        {
            Actualizar();
        }
        private void Action_DoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (!(sender is TableView view))
            {
                return;
            }
            if (!(view.FocusedRow is EFacturaSelectionData ef))
            {
                return;
            }
            // Dispatches on the row's action text with a case-insensitive match: "resguardo" goes
            // to ImportarResguardo, "importada" opens the linked purchase invoice, and any other
            // value starts an import.
            string eFacturaAction = ef.EFacturaAction;
            if (eFacturaAction.Equals("resguardo", StringComparison.OrdinalIgnoreCase))
            {
                ImportarResguardo();
                return;
            }
            if (eFacturaAction.Equals("importada", StringComparison.OrdinalIgnoreCase))
            {
                OpenFacturaCompraEdit();
                return;
            }
            ImportarEFactura();
        }
        private void ImportarEFactura()
        {
            try
            {
                using (WaitCursor waitCursor = WaitCursor())
                {
                    EFacturaSelectionData focusedEFactura = GridControl.GetFocusedRow() as EFacturaSelectionData;
                    if (focusedEFactura != null)
                    {
                        // The import window receives the shared Facade, the wait cursor and the
                        // focused record.
                        var newImport = new eFacturaImportacion(app, Facade, waitCursor, focusedEFactura);

                        // The handler is declared as null first so the lambda can refer to itself
                        // and unsubscribe, which makes it run at most once per window.
                        EventHandler handler = null;
                        handler = (sender, args) =>
                        {
                            // Counts and lists are rebuilt only when the window finished with an
                            // ImportResult; closing it without a result leaves the dashboard
                            // unchanged.
                            if (newImport?.ImportResult != null)
                            {
                                if (this != null && GridControl != null)
                                    RefreshDataAfterImport();
                            }
                            newImport.Closed -= handler;
                        };
                        // The handler is subscribed before App.Attach, so it is already in place
                        // whenever the window closes.
                        newImport.Closed += handler;

                        App.Attach(newImport, ContainerWindow, waitCursor);

                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, this);
            }
        }

        private void OpenFacturaCompraEdit()
        {
            try
            {
                using (WaitCursor waitCursor = WaitCursor())
                {
                    EFacturaSelectionData focusedEFactura = GridControl.GetFocusedRow() as EFacturaSelectionData;
                    // Only rows that carry the ID of an imported purchase invoice can be opened.
                    if (focusedEFactura != null && focusedEFactura.IDFacturaCompraImportada.HasValue)
                    {
                        List<FacturaCompraSelectionData> selection = Facade.GetFacturaCompra(new EntityID<FacturaCompra>(focusedEFactura.IDFacturaCompraImportada.Value));
                        // If the lookup returns no rows, First throws, and the catch below passes
                        // the exception to ExceptionHandler.
                        app.LoadFacturaCompra(ContainerWindow, waitCursor, selection.First());
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, this);
            }
        }

        private void ImportarResguardo()
        {
            try
            {
                using (WaitCursor waitCursor = WaitCursor())
                {
                    EFacturaSelectionData focusedEFactura = GridControl.GetFocusedRow() as EFacturaSelectionData;
                    if (focusedEFactura != null)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, this);
            }
        }
        private void EstadosBtnClick(object sender, RoutedEventArgs e, string estado, List<EFacturaSelectionData> facturas)
        {
            try
            {
                // Restyles the clicked button, swaps the grid source and sets the state before
                // UpdateColumnVisibility, which reads that state.
                SetActiveButton(sender as Button);
                LoadEFacturaData(facturas);
                EstadoActual = estado;
                UpdateColumnVisibility();
            }
            catch (Exception err)
            {
                ExceptionHandler.HandleException(err, ContainerWindow);
            }
        }
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fits the column widths to the data once the grid has loaded.
            this.View.BestFitColumns();
        }
        private void HideAllColumns()
        {
            ImportarColumn.Visible = false;
            VerEditarColumn.Visible = false;
            ResguardosColumn.Visible = false;
            TodasAccionColumn.Visible = false;
        }

        private void UpdateColumnVisibility()
        {
            // Everything is hidden first so that at most one action column is visible after the
            // switch.
            HideAllColumns();

            switch (EstadoActual)
            {
                case _importadas:
                    VerEditarColumn.Visible = true;
                    break;
                case _aImportar:
                    ImportarColumn.Visible = true;
                    break;
                case _resguardos:
                    ResguardosColumn.Visible = true;
                    break;
                case _todas:
                    TodasAccionColumn.Visible = true;
                    break;
            }
        }
        private void ResetButtonBackgrounds()
        {
            btnTodas.Background = System.Windows.Media.Brushes.Transparent;
            btnTodas.Foreground = System.Windows.Media.Brushes.Gray;
            btnTodas.BorderBrush = System.Windows.Media.Brushes.Gray;
            btnImportadas.Background = System.Windows.Media.Brushes.Transparent;
            btnImportadas.Foreground = System.Windows.Media.Brushes.Gray;
            btnImportadas.BorderBrush = System.Windows.Media.Brushes.Gray;
            btnAImportar.Background = System.Windows.Media.Brushes.Transparent;
            btnAImportar.Foreground = System.Windows.Media.Brushes.Gray;
            btnAImportar.BorderBrush = System.Windows.Media.Brushes.Gray;
            btnResguardos.Background = System.Windows.Media.Brushes.Transparent;
            btnResguardos.Foreground = System.Windows.Media.Brushes.Gray;
            btnResguardos.BorderBrush = System.Windows.Media.Brushes.Gray;
        }

        private void SetActiveButton(Button btn)
        {
            // Every button is reset before the clicked one is highlighted, so only one button
            // looks active.
            ResetButtonBackgrounds();
            btn.Background = System.Windows.Media.Brushes.DarkBlue;
            btn.Foreground = System.Windows.Media.Brushes.White;
            btn.BorderBrush = System.Windows.Media.Brushes.DarkBlue;
        }

        private void Actualizar()
        {
            try
            {
                using (WaitCursor())
                {
                    // Focus is moved off both date editors so that an edit still in progress in
                    // them ends before LoadData reads the dates.
                    DesdeDateEdit.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    HastaDateEdit.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    // A full reload always returns to the "A IMPORTAR" view, whatever filter was
                    // selected before.
                    LoadData();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, ContainerWindow);
            }
        }
    }
}
