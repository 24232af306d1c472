/*
 * Builds a list of SKUs with a label count for each, prices them and prints barcode labels for
 * them. Rows enter from the constructor's dictionary, the product and SKU search popups, a typed
 * barcode, or imported text/CSV files. Most add paths first look up an existing row by SKU ID and
 * either add to its count or skip it, and otherwise price the new row through GetPreciosSku and
 * LoadPrecioData. Pricing reads two shared fields: in branch mode (GetPreciosSucursal) prices come
 * from the session's branch, and otherwise from the single list in SelectedListaPrecioID. The
 * price combo is captured only when its Loaded event runs. Printing takes the rows with a positive
 * count, asks for a report and opens a PrintingStatus dialog.
 */
using DevExpress.Xpf.Core;
using MileLio.Entities;

using MileLio.Common.BL;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.Util;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Commons.Exceptions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using EntitiesFields = MileLio.Commons.Properties.EntitiesFields;
using RemitoLineaSelectionData = MileLio.Entities.RemitoSelectionData.RemitoLineaSelectionData;
using MileLio.Commons.UI.BaseWindows;

using MileLio.Commons.UI.Controls;
using DevExpress.Xpf.Editors;
using MileLio.Commons.UI.Busquedas;
using DevExpress.Xpf.Editors.Settings;
using System.Collections.ObjectModel;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Lógica de interacción para ImpresionEtiquetas.xaml
    /// </summary>
    public partial class ImpresionEtiquetas : CasoUso
    {
        /// <summary>
        /// Rows bound to the grid. Add paths search it by SKU ID before adding a row, and printing
        /// and the price refresh read it in full.
        /// </summary>
        public ObservableCollection<ArticuloCantidad> ListArticulos { get; set; }
        /// <summary>
        /// Filled once, during construction, by CargarListaPrecios. It becomes the combo's items
        /// source when the combo loads.
        /// </summary>
        public List<ListaPrecio> ListaPrecios { get; set; }

        /// <summary>
        /// List used for prices when GetPreciosSucursal is false. If it is null outside branch
        /// mode, GetPreciosSku returns null and new rows stay unpriced. It is set by the combo's
        /// Loaded and selection handlers and by the list prompts, and cleared when the branch
        /// toggle is switched on.
        /// </summary>
        EntityID<ListaPrecio> SelectedListaPrecioID;
        /// <summary>
        /// Captured in cmbListaPrecios_Loaded because the combo sits in a template. It stays null
        /// until then, which is why the refresh and the toggle handlers test it.
        /// </summary>
        ComboBoxEdit cmbListaPrecios;
        /// <summary>
        /// SKU entry editor, captured in BtnEditAddSKU_Loaded. SearchArticuloByCode sets its
        /// AvoidNotFoundMessage and calls its Clean.
        /// </summary>
        EntitySelectionEdit _artSelection;
        /// <summary>
        /// True means prices are read by the session's branch and not by a list. It starts true
        /// only for SIGES and afterwards follows the toggle switch.
        /// </summary>
        public bool GetPreciosSucursal { get; set; }
        
        #region .ctor

		/// <summary>
		/// Starts with an empty list of rows. Prices are applied later, by the combo's Loaded
		/// handler.
		/// </summary>
		public ImpresionEtiquetas(IIPointApp app)
			: base(app)
		{
            this.IsModificationControlEnabled = false;
            this.GetPreciosSucursal = App.ApplicationID == ApplicationID.SIGES;

            this.ListArticulos = new ObservableCollection<ArticuloCantidad> ();
            // Price lists are loaded before InitializeComponent, so ListaPrecios is already filled
            // when the template combo is created and its Loaded handler reads it.
            this.ListaPrecios = CargarListaPrecios();

            InitializeComponent();
        }
        /// <summary>
        /// Each dictionary entry becomes one row: the key is the SKU and the value is the label
        /// count. For example, {A: 3, B: 1} gives two rows with counts 3 and 1.
        /// </summary>
        public ImpresionEtiquetas(IIPointApp app, Dictionary<SKUEmpresaSelectionData, short> listaArtículos)
            : base(app)
        {
            this.IsModificationControlEnabled = false;
            this.GetPreciosSucursal = App.ApplicationID == ApplicationID.SIGES;
            
            this.ListArticulos = new ObservableCollection<ArticuloCantidad>();
            foreach (var item in listaArtículos)
            {
                ArticuloCantidad articuloCantidad = new ArticuloCantidad()
                {
                    SKUEmpresaSelectionDataObj = item.Key,
                    Cantidad = item.Value
                };
                this.ListArticulos.Add(articuloCantidad);
            }
            this.ListaPrecios = CargarListaPrecios();

            InitializeComponent();

            if (listaArtículos != null && listaArtículos.Any () && App.ApplicationID != default(ApplicationID))
            {
                // The combo has not loaded yet, so this refresh prices by branch in SIGES; elsewhere
                // the combo's Loaded prices the rows from its first list.
                bActualizarPrecios_ItemClick(null, null);
            }

        }
        #endregion

        /// <summary>
        /// Hands the XAML element named ContentTitle to the base screen as its title element.
        /// </summary>
        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        #region Barra de comandos
        /// <summary>
        /// Tomar los artículos seleccionados por grilla y eliminarlos
        /// </summary>
        private void bRemoveArticulo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {              
                RemoveFromGrid<ArticuloCantidad>(this.GrdArticulos, this.ListArticulos, false);

            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Crear un documento de impresion de codigo de barra por articlo seleccionado
        /// </summary>
        private void bImpEtiquetas_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor is disposed on every exit from this block, early returns
                // included.
                using (var wait = new WaitCursorHelper(this))
                {
                    if (this.ListArticulos == null || this.ListArticulos.Count == 0) return;

                    // Commits a grid cell that is still being edited, so a count the user just
                    // typed is in Cantidad before the rows are read.
                    this.GrdArticulos.View.CloseEditor();

                    // Rows with a count of zero or less are left out. Counts 3, 0 and 2 give two
                    // entries. If every count is zero, the error message below is shown instead.
                    Dictionary<SKUEmpresaSelectionData, short> skusToPrint = new Dictionary<SKUEmpresaSelectionData, short>();
                    foreach (ArticuloCantidad item in ListArticulos)
                        if(item.Cantidad > 0)
                            skusToPrint.Add(item.SKUEmpresaSelectionDataObj, item.Cantidad);
                    if (skusToPrint.Count > 0)
                    {
                        // The report is chosen in a popup. A null result means the choice was
                        // cancelled, and nothing is printed.
                        ReportHelper.SelectReportSelectionData reporteInfo = ReportHelper.selectReportPopup(Facade, ISessionManager, TipoReporte.EtiquetaDeCodigoDeBarras, false, skusToPrint.Count == 1, true, this, null, false, null);

                        if (reporteInfo == null) return;

                        // Available sizes and variants are loaded onto the same SKU objects that
                        // key skusToPrint, before that dictionary goes to the print dialog.
                        Facade.LoadTallesDisponiblesToSKUs(skusToPrint.Keys.ToList());
                        Facade.LoadVariantesDisponiblesToSKUs(skusToPrint.Keys.ToList());

                        // The print status dialog receives the report choice and the SKU-to-count
                        // dictionary, and it is shown modally.
                        PrintingStatus reportStatus = new PrintingStatus(reporteInfo, false);
                        reportStatus.SetData(skusToPrint);

                        reportStatus.ShowDialog();

                    }
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ImpresionEtiquetas_ErrorCantidad, wait);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Buscar un articulo y agregar a la lista para imprimir etiquetas de codigo de barras
        /// </summary>
        private void bAddArticuloGrillaBtn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Flow: make sure a price list is chosen, pick one product, pick some of its SKUs,
                // then merge the SKUs into the rows. Cancelling the product or SKU popup leaves
                // the rows unchanged.
                using (var wait = this.WaitCursor())
                {
                    // Unlike the import path, this prompt does not test GetPreciosSucursal, so it
                    // also appears in branch mode whenever no list ID is held.
                    if (SelectedListaPrecioID == null)
                    {
                        MessageInputPopup mInputPopup = new MessageInputPopup(MileLio.Commons.UI.Properties.Labels.ImpresionEtiquetas_SeleccionarListaPrecios, null, true, true);

                        List<ListaPrecio> listaPrecios;
                        // SIGES offers the branch's current lists in search order. Other
                        // applications get every list, newest first, with no filter on Activa,
                        // unlike CargarListaPrecios.
                        if (App.ApplicationID == ApplicationID.SIGES)
                            listaPrecios = this.Facade.GetAllEmptyObject<ListaPrecioSucursal>(this._QueryHelper, true, x => x.ListaPrecio.Moneda)
                                .Where(x => x.IDSucursal == this.App.SessionManager.Sucursal.ID && x.Vigente)
                                .OrderBy(x => x.Ordenbusqueda).Select(x => x.ListaPrecio).ToList();
                        else
                            listaPrecios = this.Facade.GetAllEmptyObject<ListaPrecio>(this._QueryHelper, true, x => x.Moneda).OrderByDescending(x => x.FechaCreacion).ToList();

                        mInputPopup.AddComboField(EntitiesFields.Entity_ListaPrecio, null, false, listaPrecios, "Nombre", null, false, null, null);
                        // If the prompt is cancelled, the list ID stays null and the search still
                        // goes on. New rows then get no prices unless branch mode is on.
                        if (mInputPopup.ShowWindowDialog(wait) == true)
                        {
                            ListaPrecio lPrecio = mInputPopup.GetFieldValue(EntitiesFields.Entity_ListaPrecio) as ListaPrecio;
                            SelectedListaPrecioID = lPrecio.GetEntityID();
                        }
                    }
                    // A shared single-selection product window. The chosen product is then
                    // reloaded by ID to get the full entity.
                    ProductoEmpresaSelection searchWindow = SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>.GetSingle(this.App, wait, false);
                    if (searchWindow.ShowPopup(this.ContainerWindow, wait))
                    {
                        ProductoEmpresa producto = Facade.GetObjectByID<ProductoEmpresa>(searchWindow.SelectedItem.ID, _QueryHelper);
                      
                        // Shows only active SKUs of the chosen product and lets the user pick
                        // several, each with a quantity.
                        var searchWindowSku = new SkuOfProductoSelection(this.App, producto, AgregarProductosPorGrilla.POR_DEFECTO, showInactivos: false);
                        if (searchWindowSku.ShowPopup(this.ContainerWindow, wait))
                        {
                            List<SKUPrecioEdit> preciosData = null;
                            List<SKUEmpresaSelectionData> skusIDs = searchWindowSku.LstSelectedSKUEmpresa.Select(x => x.SKU).ToList();
                            // Prices for every picked SKU come from one query and are matched to
                            // each SKU below.
                            preciosData = GetPreciosSku(skusIDs);

                            List<UnidadGestion> allAvailablesUGs = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
                            List<Calidad> allAvailablesCalidades = PrincipalBase.SKUFilterCalidadesHabilitadas;
                            ListaPrecio selectedLP = this.cmbListaPrecios.SelectedItem as ListaPrecio;
                            foreach (var itemSKUClicked in searchWindowSku.LstSelectedSKUEmpresa)
                            {
                                // If a row already holds this SKU, the picked quantity is added to
                                // its count. A count of 2 plus 3 picked gives 5. The cast to short
                                // drops any fraction.
                                if (this.ListArticulos.Any(x => itemSKUClicked.SKU.ID == x.SKUEmpresaSelectionDataObj.ID))
                                {
                                    this.ListArticulos.Where(x => x.SKUEmpresaSelectionDataObj.ID == itemSKUClicked.SKU.ID).FirstOrDefault().Cantidad += (short)itemSKUClicked.CantidadSeleccionada;
                                    this.GrdArticulos.RefreshData();
                                }
                                else
                                {
                                    ArticuloCantidad item = new ArticuloCantidad();
                                    item.SKUEmpresaSelectionDataObj = itemSKUClicked.SKU;
                                    item.Cantidad = (short)itemSKUClicked.CantidadSeleccionada;

                                    if (preciosData != null && preciosData.Count > 0)
                                    {
                                        // Takes the first price for this IDSKU that is not zero.
                                        // If none matches, LoadPrecioData gets null and resets the
                                        // row to price 0.
                                        SKUPrecioEdit precioData = preciosData.Where(x => x.SKU.IDSKU == itemSKUClicked.SKU.IDSKU && x.Precio != 0).FirstOrDefault();
                                        LoadPrecioData(precioData, ref item);
                                    }

                                    ListArticulos.Add(item);
                                }
                            }
                        }
                        return;
                    }
                    else return;
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void bImportData_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {

                // Lets the user pick several .txt or .csv files. All of them are parsed with a
                // single import format.
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                ofd.DefaultExt = ".txt";
                ofd.Multiselect = true;
                ofd.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                if (ofd.ShowDialog() == true)
                {
                    using (var wait = this.WaitCursor())
                    {
                        List<RemitoLineaSelectionData> remitoLineas = new List<RemitoLineaSelectionData>();

                        DataImportFormat format = null;
                        try
                        {
                            // Picks the import format. With none defined a BusinessException is
                            // raised, and the inner catch rethrows it to the outer handler. One
                            // format is used as is. With several, the user chooses, and cancelling
                            // ends the import.
                            List<DataImportFormat> formatsDelSistema = Facade.GetAllDataImportFormats(DataImportType.SKUEmpresaTransitoria, this._QueryHelper);

                            if (!formatsDelSistema.Any())
                            {
                                throw new BusinessException(
                                    string.Format(Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.SKUEmpresaTransitoria),
                                    Commons.Exceptions.ExceptionType.BusinessRule
                                    );
                            }

                            else if (formatsDelSistema.Count == 1)
                                format = formatsDelSistema.First();
                            else
                            {
                                var inputPopup = new MessageInputPopup(Labels.ImportData_ImportFormat_Title, null, true, true);
                                string comboLabel = Labels.ImportData_ImportFormat_Label;

                                inputPopup.AddComboField(comboLabel, null, true, formatsDelSistema, null, null, false, null, null);

                                if (inputPopup.ShowWindowDialog(wait) == true)
                                {
                                    format = (DataImportFormat)inputPopup.GetFieldValue(comboLabel);
                                }
                                else return;
                            }
                            if (format == null) return;
                            // Lines from every file go into one list, so the same code in two
                            // files has its quantities summed further down.
                            foreach (var file in ofd.FileNames)
                                remitoLineas.AddRange(Facade.ParseDataFile(file, format, false).Cast<RemitoLineaSelectionData>());
                        }
                        catch (BusinessException) { throw; }
                        catch (Exception)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_InvalidFile);
                            return;
                        }

                        // Each distinct code is looked up once, in a single filtered query.
                        List<string> codigosSKU = remitoLineas.Select(x => x.CodigoSKU).Distinct().ToList();

                        List<UnidadGestion> allAvailablesUGs = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
                        List<Calidad> allAvailablesCalidades = PrincipalBase.SKUFilterCalidadesHabilitadas;
                        ListaPrecio selectedLP = this.cmbListaPrecios.SelectedItem as ListaPrecio;
                        List<SKUEmpresaSelectionData> skusEmpresa = Facade.GetSKUsEmpresaByFilter(
                            new ProductoFilterParam(codigosSKU),
                            CalidadesFilter: allAvailablesCalidades,
                            AllAvailablesEstructuras: allAvailablesUGs,
                            GetPrecioWorkInProgress: true,
                            QHelper: this._QueryHelper, withStockDisponible: false, showActivos: false);

                        List<string> skuCodigoToRemove = new List<string>();

                        foreach (var item in remitoLineas)
                        {
                            // Matches the line's code against each SKU's barcodes, trimmed and
                            // ignoring case. SingleOrDefault throws if two SKUs carry the same
                            // code, and the outer handler reports it.
                            var sku = skusEmpresa.SingleOrDefault(x => x.CodigosBarra.Any(y => y.Item1.EqualsIgnoreCaseTrimmed(item.CodigoSKU)));
                            if (sku == null)
                                skuCodigoToRemove.Add(item.CodigoSKU); //El codigo del SKU no existe.
                            else
                                item.IDSKUEmpresa = sku.ID; //El codigo del SKU existe, le cargamos el id
                        }

                        // One unknown code cancels the whole import. The distinct missing codes
                        // are shown one per line, and no row is added or changed.
                        if (skuCodigoToRemove.Any())
                        {
                            skuCodigoToRemove = skuCodigoToRemove.Distinct().ToList();
                            string body = string.Format(Labels.DataImport_CodigosNotFound_Cancel, skuCodigoToRemove.Count);
                            string codigosNoEncontrados = "";
                            skuCodigoToRemove.ToList().ForEach(x => codigosNoEncontrados += x + Environment.NewLine);
                            TextViewer textViewer = new TextViewer(body, codigosNoEncontrados);
                            textViewer.ShowWindowDialog(wait);
                        }
                        else //Busco los skusEmpresa que forman parte de lo importado.
                        {
                            // Only reached when every code matched. Full SKU entities are loaded
                            // for the matched IDs.
                            List<SKUEmpresa> skus = Facade.GetSKUsEmpresaByIDs(skusEmpresa.Select(x => x.GetSelectionEntityID()).ToList(), true, this._QueryHelper);
                            List<SKUPrecioEdit> preciosData = null;

                            // Prompts for a list only outside branch mode. If the prompt is
                            // cancelled, the rows are added without prices.
                            if (SelectedListaPrecioID == null && !GetPreciosSucursal)
                            {
                                MessageInputPopup mInputPopup = new MessageInputPopup(MileLio.Commons.UI.Properties.Labels.ImpresionEtiquetas_SeleccionarListaPrecios, null, true, true);
                                List<ListaPrecio> listaPrecios;
                                if (App.ApplicationID == ApplicationID.SIGES)
                                    listaPrecios = this.Facade.GetAllEmptyObject<ListaPrecioSucursal>(this._QueryHelper, true, x => x.ListaPrecio.Moneda).Where(x => x.IDSucursal == this.App.SessionManager.Sucursal.ID && x.Vigente).OrderBy(x => x.Ordenbusqueda).Select(x => x.ListaPrecio).ToList();
                                else
                                    listaPrecios = this.Facade.GetAllEmptyObject<ListaPrecio>(this._QueryHelper, true, x => x.Moneda).OrderByDescending(x => x.FechaCreacion).ToList();
                                mInputPopup.AddComboField(EntitiesFields.Entity_ListaPrecio, null, false, listaPrecios, "Nombre", null, false, null, null);
                                if (mInputPopup.ShowWindowDialog(wait) == true)
                                {
                                    ListaPrecio lPrecio = mInputPopup.GetFieldValue(EntitiesFields.Entity_ListaPrecio) as ListaPrecio;
                                    SelectedListaPrecioID = lPrecio.GetEntityID();
                                }
                            }

                            List<SKUEmpresaSelectionData> skuList = new List<SKUEmpresaSelectionData>();
                            // Selection data is rebuilt from the entities so that prices for all
                            // imported SKUs come from one call.
                            foreach (SKUEmpresa item in skus)
                                skuList.Add((SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(item));
                            preciosData = GetPreciosSku(skuList);

                            foreach (SKUEmpresa sku in skus)
                            {
                                if (this.ListArticulos.Any(x => sku.ID == x.SKUEmpresaSelectionDataObj.ID))
                                {
                                    // An existing row gains the sum of all imported quantities for
                                    // its SKU. Lines with 2 and 3 added to a count of 1 give 6.
                                    // Convert.ToInt16 rounds and throws past 32767.
                                    this.ListArticulos.Where(x => x.SKUEmpresaSelectionDataObj.ID == sku.ID).FirstOrDefault().Cantidad += Convert.ToInt16(remitoLineas.Where(x => x.IDSKUEmpresa == sku.ID).SumIfAny(x => x.Cantidad));
                                    this.GrdArticulos.RefreshData();
                                }
                                else
                                {
                                    ArticuloCantidad item = new ArticuloCantidad();
                                    // A new row's count is the same sum, but the cast to short
                                    // truncates it, so 2.7 becomes 2.
                                    double cantidad = remitoLineas.Where(x => x.IDSKUEmpresa == sku.ID).SumIfAny(x => x.Cantidad);
                                    SKUEmpresaSelectionData art = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(sku);
                                    item.SKUEmpresaSelectionDataObj = art;
                                    item.Cantidad = (short)cantidad;

                                    if (preciosData != null && preciosData.Count > 0)
                                    {
                                        // Here the price is matched by CodigoInterno compared as
                                        // text, skipping zero prices.
                                        SKUPrecioEdit precioData = preciosData.Where(x => x.SKU.CodigoInterno == sku.CodigoInterno.ToString() && x.Precio != 0).FirstOrDefault();
                                        LoadPrecioData(precioData, ref item);
                                    }

                                    ListArticulos.Add(item);
                                }

                            }
                        }

                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>
        /// Limpiar la lista de articulos para imprimir
        /// </summary>
        private void bLimpiar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Only the rows are cleared. The selected price list and the branch toggle stay as
                // they were.
                this.ListArticulos.Clear();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        #endregion
        
        #region Articulos
        /// <summary>
        /// Buscar un articulo empresa por codigo de barra y agregar a la lista
        /// </summary>
        private object SearchArticuloByCode(string code, WaitCursorHelper wait)
        {
            // Tries the code as a barcode first. On a hit, the SKU's row gains one label or a new
            // priced row with count 1 is added. On a miss, the code is tried as a product's
            // internal code or GTIN, and that product's SKUs are added unpriced.
            List<UnidadGestion> allAvailablesUGs = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            List<Calidad> allAvailablesCalidades = PrincipalBase.SKUFilterCalidadesHabilitadas;
            ListaPrecio selectedLP = this.cmbListaPrecios.SelectedItem as ListaPrecio;
            // Reset on each search so that a silence set by an earlier product match does not hide
            // this search's not-found message.
            _artSelection.AvoidNotFoundMessage = false;
            SKUEmpresa sku = Facade.GetSKUEmpresaByCodigoBarras(code, allAvailablesCalidades, allAvailablesUGs, true, this._QueryHelper, false);
            if (sku != null)
            {
                if (this.ListArticulos.Any(x => sku.ID == x.SKUEmpresaSelectionDataObj.ID))
                {
                    // Each scan of a listed barcode adds one label, so 4 becomes 5. RefreshData is
                    // needed because ArticuloCantidad raises no change notifications.
                    this.ListArticulos.Where(x => x.SKUEmpresaSelectionDataObj.ID == sku.ID).FirstOrDefault().Cantidad++;
                    this.GrdArticulos.RefreshData();
                    return sku;
                }
                ArticuloCantidad item = new ArticuloCantidad();

                SKUEmpresaSelectionData skuEmpresa = new SKUEmpresaSelectionData();
                skuEmpresa = skuEmpresa.CreateSelectionDataFromEntity(sku) as SKUEmpresaSelectionData;

                List<SKUEmpresaSelectionData> skusIDs = new List<SKUEmpresaSelectionData>();
                skusIDs.Add(skuEmpresa);
                // A single-SKU price query. Its result is matched by IDSKUEmpresa with a non-zero
                // price.
                List<SKUPrecioEdit> preciosData = GetPreciosSku(skusIDs);

                item.SKUEmpresaSelectionDataObj = skuEmpresa;
                item.Cantidad = 1;

                if (preciosData != null && preciosData.Count > 0)
                {
                    SKUPrecioEdit precioData = preciosData.Where(x => x.IDSKUEmpresa == sku.IDSKUEmpresa && x.Precio != 0).FirstOrDefault();
                    LoadPrecioData(precioData, ref item);
                }

                this.ListArticulos.Add(item);
            }
            else
            {
                List<SKUEmpresaSelectionData> choosen = new List<SKUEmpresaSelectionData>();
                // Barcode lookup failed. If no product has this code either, the result is null
                // and the editor shows its not-found message.
                ProductoEmpresa producto = Facade.GetProductoEmpresaByCoditoInternoOrGTIN(code, true, _QueryHelper);
                if (producto is null)
                    return null;
                if (producto != null)
                {
                    choosen = Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam() { IDProducto = producto.IDProducto }, null, PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias, true, false, QHelper: _QueryHelper);
                }
                short cantidadEtiquetasPorDefecto = 1;
                // When the product has SKUs, the editor text is cleared and the not-found message
                // is turned off, since the rows below stand in for a direct match.
                if (choosen.Count > 0)this._artSelection.Clean();
                if (choosen.Count > 0) _artSelection.AvoidNotFoundMessage = true;
                // SKUs already listed are skipped and keep their counts. For a product with SKUs
                // A, B and C where A is already listed, only B and C are added, each with count 1
                // and no price until a refresh.
                List<long> idsExitentes = ListArticulos.Select(y => y.SKUEmpresaSelectionDataObj.ID).ToList();
                choosen = choosen.Where(x => !idsExitentes.Contains(x.ID)).ToList();

                choosen.ForEach(skuEmpresa => ListArticulos.Add(new ArticuloCantidad() { SKUEmpresaSelectionDataObj = skuEmpresa, Cantidad = cantidadEtiquetasPorDefecto }));
            }
            // Null here can still mean the product path found its variants; the not-found
            // message is then silenced.
            return sku;
        }

        /// <summary>
        /// Buscar un articulo empresa click en (...) y agregar a la lista
        /// </summary>
        private object SearchArticuloClick(WaitCursorHelper wait)
        {
            // Multi-select SKU window. Each selected SKU that is not yet listed is added with one
            // label and priced through its own query. Unlike the other paths, SKUs already listed
            // are left unchanged, not incremented. The method always returns null.
            SKUEmpresaSelection searchWindow = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetMulti(this.App, wait, false);
            searchWindow.ForceIncludeCategorias = true;
            if (searchWindow.ShowPopup(this.ContainerWindow, wait))
            {
                short cantidadEtiquetasPorDefecto = 1;
                foreach (var item in searchWindow.SelectedItemsList)
                {
                    SKUEmpresaSelectionData sku = (SKUEmpresaSelectionData)item;

                    if (this.ListArticulos.Any(x => sku.ID == x.SKUEmpresaSelectionDataObj.ID))
                    {
                    }
                    else
                    {
                        ArticuloCantidad itemArticulo = new ArticuloCantidad();

                        itemArticulo.SKUEmpresaSelectionDataObj = sku;
                        itemArticulo.Cantidad = cantidadEtiquetasPorDefecto;

                        List<SKUEmpresaSelectionData> skusIDs = new List<SKUEmpresaSelectionData>();
                        skusIDs.Add(sku);
                        List<SKUPrecioEdit> preciosData = GetPreciosSku(skusIDs);

                        if (preciosData != null && preciosData.Count > 0)
                        {
                            SKUPrecioEdit precioData = preciosData.Where(x => x.IDSKUEmpresa == sku.ID && x.Precio != 0).FirstOrDefault();
                            LoadPrecioData(precioData, ref itemArticulo);
                        }

                        this.ListArticulos.Add(itemArticulo);
                    }
                }
                // The window is shared through the singleton helper, so its filtered items are
                // cleared after each use.
                searchWindow.ClearFilteredItems();
            }
            return null;
        }
        #endregion
        
        #region Busqueda Articulos

        private void BtnEditAddSKU_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The editor is known only from its Loaded event. The cast gives null if the
                // sender is of another type.
                _artSelection = sender as EntitySelectionEdit;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }


        #endregion

        #region Precios
        /// <summary>
        /// The combo lives in a DataTemplate, so it is captured here rather than by name.
        /// ListaPrecios may be empty, and then no list is selected. In branch mode the first
        /// list is still selected and then cleared, and the combo is locked.
        /// </summary>
        void cmbListaPrecios_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmbListaPrecios = sender as ComboBoxEdit;
            this.cmbListaPrecios.ItemsSource = ListaPrecios;
            cmbListaPrecios.SelectedItem = this.ListaPrecios.FirstOrDefault();
            SelectedListaPrecioID = this.ListaPrecios.Any() ? this.ListaPrecios.First().GetEntityID() : null;
            if (this.GetPreciosSucursal)
            {
                this.cmbListaPrecios.IsEnabled = false;
                this.cmbListaPrecios.SelectedItem = null;
            }
            // Prices any rows already present, such as those from the dictionary constructor, with
            // the state just set.
            bActualizarPrecios_ItemClick(null, null);
        }

        /// <summary>
        /// A los articulos cargados en la grilla buscar los precios
        /// </summary>
        private void bActualizarPrecios_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Flow: query prices for every row in one call. If nothing comes back, the method
                // returns and leaves existing prices untouched. Otherwise each row is matched by
                // CodigoInterno with a non-zero price, or reset to 0.
                var lista = this.cmbListaPrecios != null ? this.cmbListaPrecios.SelectedItem : null;

                List<SKUEmpresaSelectionData> skusEmpresa = new List<SKUEmpresaSelectionData>();
                skusEmpresa.AddRange(this.ListArticulos.ToList().Select(x => x.SKUEmpresaSelectionDataObj));
                List<SKUPrecioEdit> preciosData = GetPreciosSku(skusEmpresa);

                // A null result, such as no list outside branch mode, keeps the prices the rows
                // already show.
                if (preciosData == null || !preciosData.Any()) return;

                foreach (var articuloCantidad in this.ListArticulos)
                {
                    SKUPrecioEdit item = preciosData.Where(x => x.SKU.CodigoInterno == articuloCantidad.SKUEmpresaSelectionDataObj.CodigoInterno && x.Precio != 0).FirstOrDefault();

                    if (item != null)
                    {
                        articuloCantidad.SKUEmpresaSelectionDataObj.Precio = item.Precio;
                        articuloCantidad.SKUEmpresaSelectionDataObj.MonedaSimbolo = item.SimboloMoneda;
                        articuloCantidad.ListaPrecioNombre = item.ListaPrecio;
                    }
                    else
                    {
                        articuloCantidad.SKUEmpresaSelectionDataObj.Precio = 0;
                        articuloCantidad.SKUEmpresaSelectionDataObj.MonedaSimbolo = "";
                        // On a miss, a row outside branch mode still shows the combo's list name,
                        // so it is clear which list had no price. In branch mode the name is left
                        // empty.
                        articuloCantidad.ListaPrecioNombre = GetPreciosSucursal ? "" : (this.cmbListaPrecios.SelectedItem != null) ? (this.cmbListaPrecios.SelectedItem as ListaPrecio).Nombre : "";

                    }
                }

                // Rows are plain objects with no change notification, so the grid is refreshed to
                // show the new prices.
                this.GrdArticulos.RefreshData();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only stores the new list's ID. Rows already in the grid are repriced only when the
            // refresh command runs.
            ListaPrecio selectedItem = cmbListaPrecios.SelectedItem as ListaPrecio;
            SelectedListaPrecioID = selectedItem.GetEntityID();
        }

        private void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Same step as the handler above: store the selected list's ID without repricing.
            ListaPrecio selectedItem = cmbListaPrecios.SelectedItem as ListaPrecio;
            SelectedListaPrecioID = selectedItem.GetEntityID();
        }

        private void TglSwPrecioAuto_Checked(object sender, RoutedEventArgs e)
        {
            // Switches to branch prices. The combo is locked and cleared, and the list ID is
            // dropped, so GetPreciosSku no longer uses a list.
            if (this.cmbListaPrecios != null)
            {
                this.cmbListaPrecios.IsEnabled = false;
                this.cmbListaPrecios.SelectedItem = null;
            }
            SelectedListaPrecioID = null;
            GetPreciosSucursal = true;
        }
        private void TglSwPrecioAuto_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The combo is unlocked, but no list is restored. Until one is picked,
                // GetPreciosSku returns null and new rows get no prices.
                GetPreciosSucursal = false;
                if (this.cmbListaPrecios != null)
                    this.cmbListaPrecios.IsEnabled = true;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
        private void TglSwPrecioAuto_Loaded(object sender, RoutedEventArgs e)
        {
            // SIGES starts with branch prices on. Other applications have the switch off and
            // disabled, so they always price by list.
            if (App.ApplicationID == ApplicationID.SIGES)
                (sender as ToggleSwitch).IsChecked = true;
            else
            {
                (sender as ToggleSwitch).IsChecked = false;
                (sender as ToggleSwitch).IsEnabled = false;
            }
        }
        #endregion

        #region Utilidades

        private List<ListaPrecio> CargarListaPrecios()
        {
            // SIGES: the session branch's current lists in search order, projected to their price
            // lists. Otherwise: active lists only, newest first. The first entry becomes the
            // combo's default.
            if (App.ApplicationID == ApplicationID.SIGES)
                return this.Facade.GetAllEmptyObject<ListaPrecioSucursal>(this._QueryHelper, true, x => x.ListaPrecio.Moneda)
                    .Where(x => x.IDSucursal == this.App.SessionManager.Sucursal.ID && x.Vigente).OrderBy(x => x.Ordenbusqueda).Select(x => x.ListaPrecio).ToList();
            else
                return this.Facade.GetAllEmptyObject<ListaPrecio>(this._QueryHelper, true, x => x.Moneda)
                    .Where(x => x.Activa).OrderByDescending(x => x.FechaCreacion).ToList();
        }

        /// <summary>
        /// Three outcomes. In branch mode the query runs by session branch and any list ID is
        /// ignored. Otherwise, with a list, it runs with a one-element list of IDs. With neither,
        /// it returns null. Callers treat null and an empty result the same way.
        /// </summary>
        private List<SKUPrecioEdit> GetPreciosSku(List<SKUEmpresaSelectionData> skuEmpresaselectionData)
        {
            //Quiero todo les precios pero no tengo una lista de precio para filtrar. No puedo piedir precios.
            if(this.SelectedListaPrecioID ==null && !this.GetPreciosSucursal)
                return null;

            List<SKUPrecioEdit> preciosData = null;

            if (GetPreciosSucursal)
            {
                preciosData = this.Facade.GetPreciosSKU(skuEmpresaselectionData, this.App.SessionManager.Sucursal.ID, QHelper: this._QueryHelper);
            }
            else
            {
                List<EntityID<ListaPrecio>> listEntityID = new List<EntityID<ListaPrecio>>();
                listEntityID.Add(this.SelectedListaPrecioID);
                preciosData = this.Facade.GetPreciosSKU(skuEmpresaselectionData, listEntityID, this._QueryHelper);
            }

            return preciosData;
        }

        private void LoadPrecioData(SKUPrecioEdit precioData, ref ArticuloCantidad articuloCantidad)
        {
            // Writes the price and currency symbol onto the SKU selection object itself, and the
            // list name onto the row.
            if (precioData != null)
            {
                articuloCantidad.SKUEmpresaSelectionDataObj.Precio = precioData.Precio;
                articuloCantidad.SKUEmpresaSelectionDataObj.MonedaSimbolo = precioData.SimboloMoneda;
                articuloCantidad.ListaPrecioNombre = precioData.ListaPrecio;
            }
            else
            {
                // Without a match, the row is reset the same way as a miss in
                // bActualizarPrecios_ItemClick: price 0, empty symbol, and the combo's list name
                // unless branch mode is on.
                articuloCantidad.SKUEmpresaSelectionDataObj.Precio = 0;
                articuloCantidad.SKUEmpresaSelectionDataObj.MonedaSimbolo = "";
                articuloCantidad.ListaPrecioNombre = GetPreciosSucursal ? "" : (this.cmbListaPrecios.SelectedItem != null) ? (this.cmbListaPrecios.SelectedItem as ListaPrecio).Nombre : "";
            }
        }
        #endregion

        #region EditSku
        private async Task<object> SearchMatchingArticulos(string searchText)
        {
            // Returns the facade's product quick-find result for the typed text, as an object.
            return await Facade.QuickFindProductos(searchText, null, 20);
        }
        #endregion

        /// <summary>
        /// One grid row: a SKU, its label count and the name of the list its price came from. The
        /// price itself is stored on the SKU object. Its properties raise no change events, so code
        /// that edits rows calls GrdArticulos.RefreshData afterwards.
        /// </summary>
        public class ArticuloCantidad 
        {
            public SKUEmpresaSelectionData SKUEmpresaSelectionDataObj { get; set; }
            public string ListaPrecioNombre { get; set; }
            public short Cantidad { get; set; }
        }
    }
}
