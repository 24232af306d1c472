/*
 * Turns one received electronic invoice into a purchase invoice through a window. The constructor
 * runs LoadData, which fills the document type, payment and branch/POS choices, looks up the
 * supplier by the issuer's RUC and loads the invoice lines, splitting them into grid lines and
 * non-billable ones. The user maps each grid line to an internal SKU, either per row through the
 * grid editor delegates or in bulk with one chosen SKU. Each mapping change re-checks the eFactura
 * VAT rate against the mapped SKU's rate and enables processing only when all lines match.
 * Processing validates the selections, may create the supplier, copies the grid lines back into
 * EFactura, calls the facade import and closes with the new ID.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Threading.Tasks;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Entities;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Popups;

namespace MileLio.Commons.UI.eFactura
{
    public partial class eFacturaImportacion : CasoUso, INotifyPropertyChanged
    {
        #region Private Lists & Properties

        /// <summary>
        /// Backing fields for the bound lists and selections. Each public setter below raises
        /// PropertyChanged only when the reference actually changes, so assigning the same list
        /// again notifies nothing.
        /// </summary>
        private List<TipoDocumento> _tiposDocumentos;
        private TipoDocumento _selectedTipoDocumento;

        private List<TipoMedioPago> _tipoMedioPago;
        private TipoMedioPago _selectedTipoMedioPago;

        private List<TerminoPago> _terminosDePago;
        private TerminoPago _selectedTerminoDePago;

        private List<Sucursal> _sucursalesCentroCosto;

        /// <summary>
        /// Branch choices for the import. Setting SelectedSucursal to a non-null branch reloads
        /// _pOSs and clears _selectedPOS through LoadPOSs.
        /// </summary>
        private List<SucursalSelectionData> _sucursales;
        private SucursalSelectionData _selectedSucursal;

        private List<PosSelectionData> _pOSs;
        private PosSelectionData _selectedPOS;

        /// <summary>
        /// Application instance from the constructor, used for the session branch and as the owner
        /// of the selection popups.
        /// </summary>
        private IIPointApp App;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only supplies the name when this
        /// is called with no argument from inside a property.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Public Lists & Properties

        public CommonFacade Facade { get; set; }
        public WaitCursorHelper Wait { get; set; }
        public EFacturaSelectionData EFactura { get; set; }
        /// <summary>
        /// Filled once in LoadData with entry document types whose EsDevolucion and EsContado flags
        /// match the invoice; with exactly one match it is preselected.
        /// </summary>
        public List<TipoDocumento> TiposDocumentos
        {
            get => _tiposDocumentos;
            set
            {
                if (_tiposDocumentos != value)
                {
                    _tiposDocumentos = value;
                    OnPropertyChanged(nameof(TiposDocumentos));
                }
            }
        }

        public TipoDocumento SelectedTipoDocumento
        {
            get => _selectedTipoDocumento;
            set
            {
                if (_selectedTipoDocumento != value)
                {
                    _selectedTipoDocumento = value;
                    OnPropertyChanged(nameof(SelectedTipoDocumento));
                }
            }
        }

        public List<TipoMedioPago> TipoMedioPago
        {
            get => _tipoMedioPago;
            set
            {
                if (_tipoMedioPago != value)
                {
                    _tipoMedioPago = value;
                    OnPropertyChanged(nameof(TipoMedioPago));
                }
            }
        }
        public TipoMedioPago SelectedTipoMedioPago
        {
            get => _selectedTipoMedioPago;
            set
            {
                if (_selectedTipoMedioPago != value)
                {
                    _selectedTipoMedioPago = value;
                    OnPropertyChanged(nameof(SelectedTipoMedioPago));
                }
            }
        }

        public List<TerminoPago> TerminosDePago
        {
            get => _terminosDePago;
            set
            {
                if (_terminosDePago != value)
                {
                    _terminosDePago = value;
                    OnPropertyChanged(nameof(TerminosDePago));
                }
            }
        }

        public TerminoPago SelectedTerminoDePago
        {
            get => _selectedTerminoDePago;
            set
            {
                if (_selectedTerminoDePago != value)
                {
                    _selectedTerminoDePago = value;
                    OnPropertyChanged(nameof(SelectedTerminoDePago));
                }
            }
        }

        public List<Sucursal> SucursalesCentroCosto
        {
            get
            {
                return _sucursalesCentroCosto;
            }

            set
            {
                if (_sucursalesCentroCosto != value)
                {
                    _sucursalesCentroCosto = value;
                    OnPropertyChanged(nameof(SucursalesCentroCosto));
                }
            }
        }

        public List<SucursalSelectionData> Sucursales
        {
            get => _sucursales;
            set
            {
                if (_sucursales != value)
                {
                    _sucursales = value;
                    OnPropertyChanged(nameof(Sucursales));
                }
            }
        }

        /// <summary>
        /// Changing the branch reloads POSs inside the setter, which clears the POS selection and
        /// reselects only when the new branch has exactly one POS. Setting null does not reload, so
        /// the previous POS list stays in place.
        /// </summary>
        public SucursalSelectionData SelectedSucursal
        {
            get => _selectedSucursal;
            set
            {
                if (_selectedSucursal != value)
                {
                    _selectedSucursal = value;
                    OnPropertyChanged(nameof(SelectedSucursal));
                    if (_selectedSucursal != null)
                    {
                        LoadPOSs();
                    }
                }
            }
        }

        public List<PosSelectionData> POSs
        {
            get => _pOSs;
            set
            {
                if (_pOSs != value)
                {
                    _pOSs = value;
                    OnPropertyChanged(nameof(POSs));
                }
            }
        }

        public PosSelectionData SelectedPOS
        {
            get => _selectedPOS;
            set
            {
                if (_selectedPOS != value)
                {
                    _selectedPOS = value;
                    OnPropertyChanged(nameof(SelectedPOS));
                }
            }
        }

        /// <summary>
        /// Text appended to the import observations. With no non-billable lines it returns a fixed
        /// message; otherwise one line per detail as name, FETOTTpoMoneda and the unit price
        /// without VAT in N2 format, e.g. a line "Flete" priced 150 yields "Flete - " plus the
        /// currency value and 150 with two decimals in the current culture.
        /// </summary>
        public string NoFacturablesResumen
        {
            get
            {
                if (EFacturaDetallesNoFacturables == null || !EFacturaDetallesNoFacturables.Any()) return "Sin items no facturables.";
                else return string.Join(Environment.NewLine, EFacturaDetallesNoFacturables.Select(d => string.Format("{0} - {1} {2:N2}", d.DETNomItem, EFactura.FETOTTpoMoneda, d.PrecioUnitarioSinIVA)));
            }
        }

        public ProveedorSelectionData Proveedor { get; set; }
        public SKUEmpresa SelectedSKU { get; set; }

        /// <summary>
        /// Set by Procesar_Click; it stays null until an import returns an ID.
        /// </summary>
        public EntityID<FacturaCompra> ImportResult { get; private set; }
        #endregion
        /// <summary>
        /// CFE types treated as returns: debit and credit notes of each kind plus the purchase
        /// return. LoadData matches membership here against TipoDocumento.EsDevolucion.
        /// </summary>
        readonly List<CFEDataTipoCFE> CFEDevoluciones = new List<CFEDataTipoCFE>() { CFEDataTipoCFE.eTicketNotaDebito, CFEDataTipoCFE.eFacturaNotaDebito, CFEDataTipoCFE.eRemitoNotaDebito, CFEDataTipoCFE.eOrdenDeCompraNotaDebito, CFEDataTipoCFE.eTicketNotaCredito, CFEDataTipoCFE.eFacturaNotaCredito, CFEDataTipoCFE.eRemitoNotaCredito, CFEDataTipoCFE.eOrdenDeCompraNotaCredito,
                                                    CFEDataTipoCFE.eFacturaDeCompraDevolucion };
        /// <summary>
        /// The grid's ItemsSource. Mappings, cost-center splits and validations act on this
        /// collection, and ImportarEFactura copies it back into EFactura before importing.
        /// </summary>
        public ObservableCollection<EFacturaDetalleSelectionData> EFacturaDetalles { get; set; } = new ObservableCollection<EFacturaDetalleSelectionData>();
        /// <summary>
        /// Lines kept out of the grid; they are not imported as lines and appear only in
        /// NoFacturablesResumen.
        /// </summary>
        public List<EFacturaDetalleSelectionData> EFacturaDetallesNoFacturables { get; set; } = new List<EFacturaDetalleSelectionData>();
        /// <summary>
        /// InitializeComponent must run before LoadData because LoadData writes to named controls
        /// such as txtProvedor, the combos and productosGrid. DataContext is the invoice itself, so
        /// XAML bindings resolve against EFactura.
        /// </summary>
        public eFacturaImportacion(IIPointApp app, CommonFacade facade, WaitCursorHelper wait, EFacturaSelectionData eFactura) : base(app)
        {
            Facade = facade;
            Wait = wait;
            EFactura = eFactura;
            App = app;
            IsModificationControlEnabled = false;

            InitializeComponent();

            this.DataContext = EFactura;
            LoadData();
        }

        /// <summary>
        /// Builds all initial state in a fixed order: selection lists first, then branch and POS,
        /// then the supplier, and only then the lines, because the line code mapping needs
        /// Proveedor. Every list auto-selects only when it holds exactly one option.
        /// </summary>
        private void LoadData()
        {
            txtProvedor.Text = EFactura.FEEMIRznSoc;
            // The invoice counts as a return when its CFE type is in CFEDevoluciones, and as cash
            // when FEIDDocFmaPago equals 1. Both flags filter the entry document types.
            bool esDevolucion = CFEDevoluciones.Contains(EFactura.TipoCFEDescripcion);
            bool esContado = EFactura.FEIDDocFmaPago == 1;
            TiposDocumentos = Facade.GetTiposDocumento(TipoDoc.Entrada).Where(td => td.EsDevolucion == esDevolucion && td.EsContado == esContado).ToList();
            SelectedTipoDocumento = TiposDocumentos.Count() == 1 ? TiposDocumentos.FirstOrDefault() : null;
            if (esContado)
            {
                // Cash path: enabled payment methods minus EnEspecie, None and Ley, sorted by
                // name, with the payment method panel made visible.
                TipoMedioPago = Facade.GetTiposMedioPagoSucursalHabilitados(new QueryHelper()).Where(x => x.TipoMPago != TipoMPago.EnEspecie && x.TipoMPago != TipoMPago.None && x.TipoMPago != TipoMPago.Ley).OrderBy(x => x.Nombre).ToList();
                SelectedTipoMedioPago = TipoMedioPago.Count() == 1 ? TipoMedioPago.FirstOrDefault() : null;
                stackMedioPago.Visibility = Visibility.Visible;
            }
            else
            {
                // Credit path: terms whose Dato4 equals "COMPRA" case-insensitively through
                // ToUpper. If no term has that mark, every term is offered instead of an empty
                // list.
                List<TerminoPago> lTerminosPago = Facade.GetAllEmptyObject<TerminoPago>();
                if (lTerminosPago.Where(x => x.Dato4 != null && x.Dato4.ToUpper().Equals("COMPRA")).Any())
                    TerminosDePago = lTerminosPago.Where(x => x.Dato4 != null && x.Dato4.ToUpper().Equals("COMPRA")).ToList();
                else
                    TerminosDePago = lTerminosPago;
                SelectedTerminoDePago = TerminosDePago.Count() == 1 ? TerminosDePago.FirstOrDefault() : null;
                stackTerminoPago.Visibility = Visibility.Visible;
            }
            SucursalesCentroCosto = Facade.GetAllEmptyObject<Sucursal>();
            // Empty filters, so every branch the search returns is offered.
            Sucursales = Facade.SearchSucursales("", "", null, null, false, false).ToList();
            Sucursal sucursal = App.SessionManager.Sucursal;
            // The session branch is preferred. If it is not in the list, FirstOrDefault leaves
            // SelectedSucursal null and the user must choose one.
            if (sucursal != null)
            {
                SelectedSucursal = Sucursales.FirstOrDefault(s => s.ID == sucursal.ID);
            }
            else
            {
                SelectedSucursal = Sucursales.Count() == 1 ? Sucursales.FirstOrDefault() : null;
            }
            // Runs even when the setter did not reload (selection unchanged or null), so cbxPOS
            // always reflects the current branch.
            LoadPOSs();
            // The supplier is found by the issuer's RUC as a string. When nothing matches,
            // Proveedor stays null and the add-supplier button is shown.
            string ruc = EFactura.FEEMIRUCEmisor.ToString();
            Proveedor = Facade.GetProveedoresByFilters(ruc: ruc).FirstOrDefault();
            ManageProveedorRelatedComponentsBehaviour();
            LoadEFacturaDetalle();
            productosGrid.ItemsSource = EFacturaDetalles;
            // Row elements may not exist yet at this point; GridControl_Loaded repeats the call
            // once the grid is realized.
            SetCodigoMilelioText();
            // A failure while formatting the adenda falls back to showing the raw adenda text.
            try
            {
                txtObservacionesMilelio.Text = FormatAdendaString(EFactura.FEAdenda);
            }
            catch
            {
                txtObservacionesMilelio.Text = EFactura.FEAdenda;
            }

            // An empty line list keeps processing disabled, as does any line whose two VAT rates
            // differ.
            btnProcesar.IsEnabled = EFacturaDetalles.Any() && EFacturaDetalles.All(efd => efd.TasaIVAEFactura == efd.TasaIVAMilelio);
        }

        /// <summary>
        /// Converts the adenda to readable text. Example:
        /// "&lt;![CDATA[&lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;]]&gt;" is reduced to
        /// "&lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt;", parsed and sent to FormatXmlLikeText, while
        /// plain text that fails XML parsing goes to FormatHtmlLikeText. Blank input returns an
        /// empty string. Only the first CDATA section is used; the lazy match with Singleline lets
        /// it span line breaks.
        /// </summary>
        private string FormatAdendaString(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // Try to extract the CDATA section if present
            var cdataMatch = System.Text.RegularExpressions.Regex.Match(input, @"<!\[CDATA\[(.*?)\]\]>", System.Text.RegularExpressions.RegexOptions.Singleline);
            if (cdataMatch.Success)
            {
                input = cdataMatch.Groups[1].Value;
            }

            // Try to parse as XML
            try
            {
                var xml = System.Xml.Linq.XDocument.Parse(input);
                return StringUtils.FormatXmlLikeText(xml.Root, "");
            }
            catch
            {
                // Not valid XML, fallback to HTML-like text formatting
                return StringUtils.FormatHtmlLikeText(input);
            }
        }

        /// <summary>
        /// Lines with zero quantity are dropped first. With a known supplier the facade fills
        /// IDSKUEmpresa from the supplier's stored code mappings, and each mapped line then gets
        /// its full SKU. Lines whose DETIndFact equals 6 go to the non-billable list; every other
        /// line goes to the grid.
        /// </summary>
        private void LoadEFacturaDetalle()
        {
            // Get all details with non-zero quantity
            List< EFacturaDetalleSelectionData> lista = Facade.GetEFacturaDetalle(EFactura).Where(x => x.DETCantidad != 0).ToList();

            // Set default SKUs based on supplier mappings
            if (Proveedor != null && Proveedor.ID > 0)
            {
                Facade.SetCodigosMilelioMapeadosParaDetalle(lista, Proveedor.ID);

                // Get inventory filters
                List<UnidadGestion> unidadGestionDefault = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
                List<Calidad> calidadesDefault = PrincipalBase.SKUFilterCalidadesHabilitadas;

                // Load full SKU details for preconfigured items
                foreach (var item in lista)
                {
                    if (item.IDSKUEmpresa.HasValue)
                    {
                        // Loads the SKU through the same facturación lookup and default quality
                        // and management-unit filters used by manual selection, so its VAT rate
                        // compares the same way.
                        var sku = Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(item.IDSKUEmpresa.Value), null, calidadesDefault, unidadGestionDefault);
                        item.SKUEmpresaMilelio = sku;
                    }
                }
            }

            // Except leaves exactly the lines not sent to the grid, because both sets come from
            // the same list instance.
            var notHandledDetalles = lista.Where(d => d.DETIndFact != 6).ToList();
            EFacturaDetalles.AddRange(notHandledDetalles);

            //Adding items that will not be imported
            var noFacturablesDetalles = lista.Except(notHandledDetalles);
            EFacturaDetallesNoFacturables.AddRange(noFacturablesDetalles);
        }

        /// <summary>
        /// Editors exist only once the grid has realized its rows, so texts set during LoadData may
        /// not reach them; this reapplies them.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Force a re-set of display text AFTER sorting/grouping
            SetCodigoMilelioText();
        }

        /// <summary>
        /// Called after the initial lookup and after CreateProveedor. With a supplier the name box
        /// becomes read-only and gray and the add button collapses; without one, the button shows
        /// and the name can be edited before creating it.
        /// </summary>
        private void ManageProveedorRelatedComponentsBehaviour()
        {
            // Set button and field behavior based on provider existence
            btnAgregarProveedor.Visibility = Proveedor == null ? Visibility.Visible : Visibility.Collapsed;
            txtProvedor.IsReadOnly = Proveedor != null;
            txtProvedor.Foreground = Proveedor != null ? new SolidColorBrush(Colors.Gray) : new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Clears both the property and the combo before reloading, so a POS from the previous
        /// branch cannot stay selected. The combo's ItemsSource and SelectedItem are set directly
        /// in addition to the bound properties. A branch with exactly one POS selects it; with
        /// several, the user must choose.
        /// </summary>
        private void LoadPOSs()
        {
            SelectedPOS = null;
            cbxPOS.SelectedItem = null;
            cbxPOS.ItemsSource = null;
            POSs = new List<PosSelectionData>();
            if (SelectedSucursal != null)
            {
                POSs = Facade.SearchPOS(SelectedSucursal.GetSelectionEntityID()).ToList();
                cbxPOS.ItemsSource = POSs;
                if (POSs != null && POSs.Count > 0)
                {
                    if (POSs.Count == 1)
                    {
                        SelectedPOS = POSs.FirstOrDefault();
                        cbxPOS.SelectedItem = SelectedPOS;
                    }
                }
            }
        }

        #region Button Handlers

        /// <summary>
        /// Creates the supplier from the invoice issuer data and the name typed in txtProvedor.
        /// </summary>
        private void AgregarProveedor_Click(object sender, RoutedEventArgs e)
        {
            CreateProveedor();
        }
        /// <summary>
        /// The window closes only when the import returned an ID, setting CasoResult to true. A
        /// null result (VAT mismatch or an import returning nothing) keeps the window open for
        /// corrections.
        /// </summary>
        private void Procesar_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateRequiredFields())
                return;
            ImportResult = ImportarEFactura();
            if (ImportResult != null)
            {
                CasoResult = (ImportResult != null);
                Close();
            }

        }

        /// <summary>
        /// Cancelling reports CasoResult false; errors during closing go to the shared exception
        /// handler.
        /// </summary>
        private void Cancelar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CasoResult = false;
                using (WaitCursor())
                    Close();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this, null);
            }
        }
        #endregion
        #region Article Manipulation Handlers
        /// <summary>
        /// Bulk mapping assigns SelectedSKU only to lines that still have no SKU; mapped lines keep
        /// theirs. The data is set first, then the row's editor text is pushed by hand. Rows
        /// without a realized element get only the data. All lines are revalidated at the end.
        /// </summary>
        private void AsignarArticulosEnGrid_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedSKU == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Por favor, seleccione un código MileLio antes de asignar.");
                return;
            }

            var productosGridData = productosGrid.ItemsSource as ObservableCollection<EFacturaDetalleSelectionData>;
            if (productosGridData == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "No hay productos disponibles para asignar.");
                return;
            }

            foreach (var item in productosGridData)
            {
                if (item != null && item.SKUEmpresaMilelio == null)
                {
                    item.SKUEmpresaMilelio = SelectedSKU; //Setting data
                    // Manually update the related EntitySelectionEdit cell
                    int handle = productosGrid.GetRowHandleByListIndex(productosGridData.IndexOf(item));
                    var rowElement = productosGrid.View.GetRowElementByRowHandle(handle);
                    if (rowElement != null)
                    {
                        var editor = FindVisualChild<EntitySelectionEdit>(rowElement);
                        if (editor != null)
                        {
                            editor.SetInputText(SelectedSKU.CodigoInterno.CodigoBarras);
                        }
                    }
                }
            }

            productosGrid.RefreshData(); // Force refresh the grid to reflect changes
            ValidateArticulos();
        }

        /// <summary>
        /// Replaces the selected line with clones, one per split row returned by the popup. Each
        /// clone carries its own cost-center branch, quantity and unit price without VAT. Clones
        /// are appended to the end of the collection, and nothing changes when the popup is
        /// cancelled or no line is selected.
        /// </summary>
        private void DividirCentroCosto_Click(object sender, RoutedEventArgs e)
        {
            if (!(productosGrid.SelectedItem is EFacturaDetalleSelectionData item)) return;

            DividirCentroCostoPopup popup = new DividirCentroCostoPopup(App, SucursalesCentroCosto, item.DETNomItem, (int)item.DETCantidad.Value, item.PrecioUnitarioSinIVA, item.PrecioUnitarioConIVA, item.TotalLinea);
            if (popup.ShowPopup(Window.GetWindow(this)))
            {
                var splitData = popup.GetResultado();
                var detalles = productosGrid.ItemsSource as ObservableCollection<EFacturaDetalleSelectionData>;

                detalles.Remove(item);
                foreach (var splitItem in splitData)
                {
                    var newItem = item.Clone();
                    newItem.IDSucursalCentroCostos = splitItem.SucursalCostoCentro;
                    newItem.DETCantidad = splitItem.CantidadSplit;
                    newItem.DETPrecioUnitario = splitItem.NuevoImporteLineaConDescuentosSinIvaSplit;
                    detalles.Add(newItem);
                }

                productosGrid.RefreshData();

                // Delay the cell update so the grid finishes internal command processing
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetCodigoMilelioText();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        #endregion

        #region MileLio Import

        /// <summary>
        /// Returns null without importing when any line's VAT rates differ, listing at most five
        /// offending lines. A non-cash invoice without a supplier gets one created automatically;
        /// for a cash invoice the user is asked whether to save it. The current grid lines replace
        /// EFactura.EFacturaDetalles, so splits and mappings are what the facade imports. The
        /// resulting ID is also stored on EFactura.
        /// </summary>
        private EntityID<FacturaCompra> ImportarEFactura()
        {
            EntityID<FacturaCompra> result = null;
            using (Wait)
            {

                List<EFacturaDetalleSelectionData> invalidUnitaryTaxDetalles = EFacturaDetalles.Where(efd => efd.IsTasaIvaEfacturaEqualToTasaIvaMilelio == false).Take(5).ToList();
                if (invalidUnitaryTaxDetalles.Any())
                {
                    string message = "La tasa de IVA del codigo mileLio seleccionado no coincide con el IVA del articulo en eFactura:" + "\n" +
                                    string.Join("\n", invalidUnitaryTaxDetalles.Select(efd => string.Format("Articulo: {0} - Codigo mileLio: {1}", efd.DETNomItem, efd.SKUEmpresaMilelio?.CodigoInterno)));
                    MessageHandler.ShowErrorMessage(ContainerWindow, message);
                    result = null;
                    return result;
                }
                if (Proveedor == null && EFactura.FEIDDocFmaPago != 1)
                {
                    CreateProveedor();
                }

                if (Proveedor == null)
                {
                    bool shouldSave = MessageHandler.ShowConfirmationMessage(ContainerWindow, "¿Desea guardar el proveedor y recordar los mapeos de codigos realizados?", Wait, "Si", "No");
                    if (shouldSave)
                    {
                        CreateProveedor();
                    }
                }

                // Observations are the typed text followed by a fixed heading and the non-billable
                // summary, e.g. "notes", newline, "Items no Facturables:", newline, "Sin items no
                // facturables.".
                string observaciones = txtObservacionesMilelio.Text + Environment.NewLine + "Items no Facturables:" + Environment.NewLine + NoFacturablesResumen;
                string ordenDeCompra = txtOrdenDeCompraMilelio.Text;
                var importParams = new ImportEFacturaCompraMgr.ImportEFacturaParams(SelectedSucursal.GetSelectionEntityID(), SelectedPOS.GetSelectionEntityID(), Proveedor.GetSelectionEntityID(), 
                    observaciones, ordenDeCompra, SelectedTipoDocumento, SelectedTerminoDePago, SelectedTipoMedioPago);                
                // Clearing first ensures the facade sees only the lines currently in the grid, not
                // the ones originally loaded.
                EFactura.EFacturaDetalles.Clear();
                EFactura.EFacturaDetalles.AddRange(EFacturaDetalles);

                EntityID<FacturaCompra> import = Facade.ImportarEFactura(EFactura, importParams);
                EFactura.IDFacturaCompraImportada = IDsHelper.GetIDOrNull(import);
                result = import;
            }
            return result;
        }

        #endregion

        #region Logic

        /// <summary>
        /// Both Codigo and NumRegImpositivo are set to the issuer's RUC. The name comes from the
        /// text box when filled, else from FEEMIRznSoc, and a single principal fiscal address uses
        /// FEEMIDomFiscal as its street. After saving, the supplier is read back by code and tax
        /// number so Proveedor holds the stored entity with its ID. The add button is disabled
        /// before saving.
        /// </summary>
        private void CreateProveedor()
        {

            btnAgregarProveedor.IsEnabled = false;
            var newProveedor = new Proveedor
            {
                Codigo = EFactura.FEEMIRUCEmisor.ToString(),
                NumRegImpositivo = EFactura.FEEMIRUCEmisor.ToString(),
                Nombre = !String.IsNullOrWhiteSpace(txtProvedor.Text) ? txtProvedor.Text : EFactura.FEEMIRznSoc,
                DatosEmpresa = new DatosEmpresa 
                { 
                    Contacto = new DatosEmpresaContacto(),
                    Direcciones = { new DatosEmpresaDireccion
                        {
                            TipoDireccion = TipoDireccion.PrincipalFiscal,
                            Direccion = new Direccion { Calle = EFactura.FEEMIDomFiscal }
                        }
                    }
                }
            };
            Facade.SaveProveedor(newProveedor);
            Proveedor = Facade.GetProveedoresByFilters(newProveedor.Codigo, null, newProveedor.NumRegImpositivo).FirstOrDefault();
            ManageProveedorRelatedComponentsBehaviour();
        }


        #endregion

        #region Misc Methods
        /// <summary>
        /// Pushes each mapped line's barcode into its row editor, because the editor text is not
        /// refreshed from the data. Unmapped lines and rows without a realized element are skipped,
        /// and the grid is refreshed at the end.
        /// </summary>
        private void SetCodigoMilelioText()
        {
            var productosGridData = productosGrid.ItemsSource as ObservableCollection<EFacturaDetalleSelectionData>;
            if (productosGridData == null) return;
            foreach (var item in productosGridData)
            {
                if (item != null && item.SKUEmpresaMilelio != null)
                {
                    // Manually update the related EntitySelectionEdit cell
                    int handle = productosGrid.GetRowHandleByListIndex(productosGridData.IndexOf(item));
                    var rowElement = productosGrid.View.GetRowElementByRowHandle(handle);
                    if (rowElement != null)
                    {
                        var editor = FindVisualChild<EntitySelectionEdit>(rowElement);
                        if (editor != null)
                        {
                            editor.SetInputText(item.SKUEmpresaMilelio.CodigoInterno.CodigoBarras);
                        }
                    }
                }
            }
            productosGrid.RefreshData();
        }

        /// <summary>
        /// Depth-first pre-order search of the visual tree that returns the first descendant of
        /// type T, or null if there is none. The parent itself is not tested.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match) return match;
                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Revalidates every line: any line whose rates differ triggers one message listing up to
        /// five such lines, and the result sets whether processing is enabled.
        /// </summary>
        private void ValidateArticulos()
        {
            bool allTasasMatch = EFacturaDetalles.All(efd => efd.TasaIVAEFactura == efd.TasaIVAMilelio);
            if (!allTasasMatch)
            {
                List<EFacturaDetalleSelectionData> invalidUnitaryTaxDetalles = EFacturaDetalles.Where(efd => efd.IsTasaIvaEfacturaEqualToTasaIvaMilelio == false).Take(5).ToList();
                string message = "La tasa de IVA del codigo mileLio seleccionado no coincide con el IVA del articulo en eFactura:" + "\n" +
                                string.Join("\n", invalidUnitaryTaxDetalles.Select(efd => string.Format("Articulo: {0} - Codigo mileLio: {1}", efd.DETNomItem, efd.SKUEmpresaMilelio?.CodigoInterno)));
                MessageHandler.ShowErrorMessage(ContainerWindow, message);
            }
            btnProcesar.IsEnabled = allTasasMatch;
        }
        /// <summary>
        /// Shows a message only for the given line, but the process button still depends on every
        /// line, so fixing one line can leave it disabled.
        /// </summary>
        private void ValidateArticulo(EFacturaDetalleSelectionData artiuculo)
        {
            if (artiuculo.TasasAreEqual == false)
            {
                string message = "La tasa de IVA del codigo mileLio seleccionado no coincide con el IVA del articulo en eFactura:" + "\n" +
                                string.Join("\n", new string[] {
                    string.Format("Articulo: {0} - Codigo mileLio: {1}", artiuculo.DETNomItem, artiuculo.SKUEmpresaMilelio?.CodigoInterno)
                });
                MessageHandler.ShowErrorMessage(ContainerWindow, message);
            }

            btnProcesar.IsEnabled = EFacturaDetalles.All(efd =>  efd.TasaIVAEFactura == efd.TasaIVAMilelio);
        }

        /// <summary>
        /// Checks in order document type, branch, POS, then the payment method for a cash document
        /// type or the payment term otherwise, and stops at the first one missing. The cash check
        /// uses the chosen document type, which LoadData filtered to the invoice's own cash flag.
        /// </summary>
        private bool ValidateRequiredFields()
        {
            if (SelectedTipoDocumento == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar un tipo de documento.");
                return false;
            }
            else if (SelectedSucursal == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar una sucursal.");
                return false;
            }
            else if (SelectedPOS == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar un POS.");
                return false;
            }
            else if (SelectedTipoDocumento.EsContado)
            {
                if (SelectedTipoMedioPago == null)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar un medio de pago.");
                    return false;
                }
            }
            else
            {
                if (SelectedTerminoDePago == null)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, "Debe seleccionar un término de pago.");
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Selección Articulo

        /// <summary>
        /// Busca el SKU correspondiente al codigo (por CodigoBarras)
        /// Si no lo encuentra busca el producto asociado
        /// Si el codigo entregado corresponde a un producto y tiene mas de un SKU disponible despliega un popup con la lista de SKUs para seleccionar uno de ellos, por ultimo, retorna nulo
        ///     El producto seleccionado de la consulta popup se retorna
        /// Si el codigo entregado corresponde a un producto y no tiene SKUs disponibles retorna nulo
        /// Los parametros son "default", en este caso la US no posee flexibilidad en el comportamiento
        /// </summary>
        private Object SerachArticuloByCode(string code, WaitCursorHelper wait)
        {
            // Set before the lookup, because a null result is handled here by the product
            // fallback.
            ArticuloSelect.AvoidNotFoundMessage = true;
            var unidadGestionDefault = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            var calidadesDefault = PrincipalBase.SKUFilterCalidadesHabilitadas;
            // The code is first tried directly as an SKU through the facturación lookup with the
            // default filters; a match updates the header selector text.
            SelectedSKU = Facade.GetSKUEmpersaForFacturacion(null, code, calidadesDefault, unidadGestionDefault);
            if (SelectedSKU != null)
            {
                ArticuloSelect.SetInputText(SelectedSKU.CodigoInterno.CodigoBarras);
                return SelectedSKU;
            }
            else
            {
                // With no SKU match, the code is looked up as a product by internal code or GTIN;
                // with no product either, null is returned and SelectedSKU stays null.
                ProductoEmpresa newProducto = Facade.GetProductoEmpresaByCoditoInternoOrGTIN(code, true, new QueryHelper());
                if (newProducto == null)
                {
                    return null;
                }
                else
                {
                    // Shows the product's SKUs for the session branch. Cancelling returns null,
                    // and more than one selected SKU raises a programming error because a single
                    // SKU is expected.
                    SkuOfProductoSelection lSelection = new SkuOfProductoSelection(App, newProducto, AgregarProductosPorGrilla.NUNCA, App.SessionManager.Sucursal.GetEntityID(), false, true);
                    if (lSelection.ShowPopup(ContainerWindow))
                    {
                        if (lSelection.LstSelectedSKUEmpresa.Count > 1)
                            throw new Exceptions.ErrorDeProgramacionException("La funcionalidad Selección Múltiple de SKUs no debería estar habilitada en Consulta Articulo");
                        SKUEmpresaSelectionData newSKUEmpresa = lSelection.LstSelectedSKUEmpresa.First().SKU;
                        SelectedSKU = Facade.GetSKUEmpersaForFacturacion(newSKUEmpresa.GetSelectionEntityID(), codigoBarras:null, calidadesDefault, unidadGestionDefault);
                        ArticuloSelect.SetInputText(SelectedSKU.CodigoInterno.CodigoBarras);
                        return SelectedSKU;
                    }
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// Popup-based selection for the header selector; the chosen item is reloaded through the
        /// facturación lookup so SelectedSKU carries full data.
        /// </summary>
        private Object SearchArticuloClick(WaitCursorHelper wait)
        {
            SKUEmpresaSelection selectArticulo = SKUEmpresaSelection.GetSingle(App, wait);
            if (selectArticulo.ShowPopup(ContainerWindow, wait))
            {
                SelectedSKU = Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(selectArticulo.SelectedItem.ID), codigoBarras: null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas);
                return SelectedSKU;
            }
            else
                return null;
        }

        /// <summary>
        /// A value that is not an SKUEmpresa clears SelectedSKU and leaves the selector text
        /// unchanged.
        /// </summary>
        private void ArticuloChanged(object sender, EntityChangeEventArgs e)
        {
            SelectedSKU = e.NewValue as SKUEmpresa;
            if (SelectedSKU != null)
                ArticuloSelect.SetInputText(SelectedSKU.CodigoInterno.CodigoBarras);
        }
        /// <summary>
        /// Implementation of the search delegate for finding articles matching the typed text
        /// Controls how results are displayed in the dropdown list when typing
        /// </summary>
        /// <param name="searchText">Text entered by user that will be used to search</param>
        /// <returns>A task containing a list of matching products</returns>
        public async Task<Object> SearchMatchingArticulos(string searchText)
        {
            // Without a session branch the search runs with a null branch; results are capped at
            // 20.
            var idSucursal = App.SessionManager.Sucursal?.ID;
            // Call the facade method that performs the product search with quick find functionality
            return await this.Facade.QuickFindProductos(
                searchText,
                idSucursal.HasValue ? new EntityID<Sucursal>(idSucursal.Value) : null, 
                maxToGet: 20);  
        }

        /// <summary>
        /// Same resolution as the header lookup, code as SKU first and then as product with SKU
        /// choice, but the SKU is written to the grid's selected line and the grid is refreshed. An
        /// empty code returns null and leaves the line untouched. VAT checking is left to the
        /// callers.
        /// </summary>
        public Object GridSerachArticuloByCode(string code, WaitCursorHelper wait)
        {
            if (string.IsNullOrEmpty(code)) return null;
            var unidadGestionDefault = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            var calidadesDefault = PrincipalBase.SKUFilterCalidadesHabilitadas;
            SKUEmpresa SKU = Facade.GetSKUEmpersaForFacturacion(null, code, calidadesDefault, unidadGestionDefault);
            if (SKU != null)
            {
                EFacturaDetalleSelectionData item = productosGrid.SelectedItem as EFacturaDetalleSelectionData;
                item.SKUEmpresaMilelio = SKU;
                productosGrid.RefreshData();
                return SKU;
            }
            else
            {
                ProductoEmpresa newProducto = Facade.GetProductoEmpresaByCoditoInternoOrGTIN(code, true, new QueryHelper());
                if (newProducto == null)
                {
                    return null;
                }
                else
                {
                    SkuOfProductoSelection lSelection = new SkuOfProductoSelection(App, newProducto, AgregarProductosPorGrilla.NUNCA, App.SessionManager.Sucursal.GetEntityID(), false, true);
                    if (lSelection.ShowPopup(ContainerWindow))
                    {
                        if (lSelection.LstSelectedSKUEmpresa.Count > 1)
                            throw new Exceptions.ErrorDeProgramacionException("La funcionalidad Selección Múltiple de SKUs no debería estar habilitada en Consulta Articulo");
                        SKUEmpresaSelectionData newSKUEmpresa = lSelection.LstSelectedSKUEmpresa.First().SKU;
                        SKU = Facade.GetSKUEmpersaForFacturacion(newSKUEmpresa.GetSelectionEntityID(), codigoBarras: null, calidadesDefault, unidadGestionDefault);
                        EFacturaDetalleSelectionData item = productosGrid.SelectedItem as EFacturaDetalleSelectionData;
                        item.SKUEmpresaMilelio = SKU;
                        productosGrid.RefreshData();
                        return SKU;
                    }
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// Popup selection for the grid editor; the chosen SKU is reloaded with the default filters
        /// and set on the selected line, without a grid refresh.
        /// </summary>
        public Object GridSearchArticuloClick(WaitCursorHelper wait)
        {
            SKUEmpresaSelection selectArticulo = SKUEmpresaSelection.GetSingle(App, wait);
            if (selectArticulo.ShowPopup(ContainerWindow, wait))
            {
                var unidadGestionDefault = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
                var calidadesDefault = PrincipalBase.SKUFilterCalidadesHabilitadas;
                SKUEmpresa SKU = Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(selectArticulo.SelectedItem.ID), codigoBarras: null, calidadesDefault, unidadGestionDefault);
                EFacturaDetalleSelectionData item = productosGrid.SelectedItem as EFacturaDetalleSelectionData;
                item.SKUEmpresaMilelio = SKU;
                return SKU;
            }
            else
                return null;
        }

        /// <summary>
        /// A value that is not an SKUEmpresa clears the line's mapping; the line is then validated
        /// and the grid refreshed.
        /// </summary>
        private void GridArticuloChanged(object sender, EntityChangeEventArgs e)
        {

            EFacturaDetalleSelectionData item = productosGrid.SelectedItem as EFacturaDetalleSelectionData;
            item.SKUEmpresaMilelio = e.NewValue as SKUEmpresa;
            ValidateArticulo(item);
            productosGrid.RefreshData();


        }

        /// <summary>
        /// Implementation of the search delegate for finding articles matching the typed text
        /// Controls how results are displayed in the dropdown list when typing
        /// </summary>
        /// <param name="searchText">Text entered by user that will be used to search</param>
        /// <returns>A task containing a list of matching products</returns>
        public async Task<Object> GridSearchMatchingArticulos(string searchText)
        {
            // Without a session branch the search runs with a null branch.
            var idSucursal = App.SessionManager.Sucursal?.ID;
            // Call the facade method that performs the product search with quick find functionality
            return await this.Facade.QuickFindProductos(
                searchText,
                idSucursal.HasValue ? new EntityID<Sucursal>(idSucursal.Value) : null, 
                maxToGet: 20);  // Limit to 20 results for performance
        }

        /// <summary>
        /// Enter and Tab resolve the typed code for the current row. The key is marked handled only
        /// when an editor was found, so plain navigation still works on other rows.
        /// </summary>
        private void ProductosGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Handle Enter or Tab to update the edited cell manually
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                bool selectedItemUpdated = UpdateSelectedArticulo();
                if(selectedItemUpdated)
                    e.Handled = true; // Prevent grid from navigating to next cell immediately
            }
        }

        /// <summary>
        /// Reads the row editor's display text and resolves it through GridSerachArticuloByCode.
        /// When nothing is found the mapping is cleared rather than kept stale. Returns true only
        /// when the selected row has a realized editor. It uses EFacturaDetalles.IndexOf, which
        /// works because that collection is the grid's ItemsSource.
        /// </summary>
        private bool UpdateSelectedArticulo()
        {
            if (productosGrid.SelectedItem is EFacturaDetalleSelectionData item)
            {
                int handle = productosGrid.GetRowHandleByListIndex(EFacturaDetalles.IndexOf(item));
                var rowElement = productosGrid.View.GetRowElementByRowHandle(handle);
                if (rowElement != null)
                {
                    var editor = FindVisualChild<EntitySelectionEdit>(rowElement);
                    if (editor != null)
                    {
                        var foundArticulo = GridSerachArticuloByCode(editor.ButtonEdit.DisplayText, null);
                        if (foundArticulo == null)
                        {
                            item.SKUEmpresaMilelio = null;
                        }
                        ValidateArticulo(item);
                        productosGrid.RefreshData();
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Only affects rows with a selection state. Foreground and background values set by
        /// conditional formatting are darkened when they differ from the original color, so
        /// conditional colors stay visible on selected rows; other properties pass through
        /// unchanged. Handled makes the grid use this result.
        /// </summary>
        private void CustomRowAppearance(object sender, DevExpress.Xpf.Grid.CustomRowAppearanceEventArgs e)
        {
            if (e.RowSelectionState != SelectionState.None)
            {
                object conditionalValue = e.ConditionalValue;
                if (e.Property == System.Windows.Controls.TextBlock.ForegroundProperty || e.Property == System.Windows.Controls.TextBlock.BackgroundProperty)
                {
                    SolidColorBrush originalValue = e.OriginalValue as SolidColorBrush;
                    SolidColorBrush brush = e.ConditionalValue as SolidColorBrush;
                    if (brush != null && (originalValue == null || originalValue.Color != brush.Color))
                        conditionalValue = ShadeBrush(brush);
                }
                e.Result = conditionalValue;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Multiplies each channel by 0.75 and halves alpha when the grid lacks keyboard focus.
        /// Example: ARGB (255,200,100,40) becomes (255,150,75,30) with focus and (127,150,75,30)
        /// without.
        /// </summary>
        private SolidColorBrush ShadeBrush(SolidColorBrush brush)
        {
            Color brushColor = brush.Color;
            float FShadePercent = 0.25f * 3;
            byte alpha = brushColor.A;
            if (!productosGrid.IsKeyboardFocusWithin)
                alpha = (byte)(brushColor.A / 2);
            byte red = (byte)((float)brushColor.R * FShadePercent);
            byte green = (byte)((float)brushColor.G * FShadePercent);
            byte blue = (byte)((float)brushColor.B * FShadePercent);
            return new SolidColorBrush(Color.FromArgb(alpha, red, green, blue));
        }

        /// <summary>
        /// Only collapses the general data expander; nothing here expands it again.
        /// </summary>
        private void Collapse_Button_Click(object sender, RoutedEventArgs e)
        {
            expDatosGenerales.IsExpanded = false;
        }
    }
}
