/*
 * Lists cash counts (ArqueoCaja) filtered by branch, register, date range, user and type, and runs
 * actions on the selected row: reports and reprints, linked invoices, movements, payment methods
 * and receipts, accounting entry export, audit state changes and edits of detail values. Static
 * factories build the window in three ways: a cached multi-select instance for register delivery,
 * a new single-select instance per call, or an instance preloaded from one entity that focuses
 * that row after searching. The base window calls GetFilteredItems, which reads the filter
 * properties, and CreateDataFromEntity turns each entity into an ArqueoCajaSelectionData with
 * nested value rows. Most row actions resolve the opening record first, using IDAperturaCaja for
 * any row that is not an Apertura.
 */
#region Usings

using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

#endregion

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Lógica de interacción para ArqueoSelection.xaml
    /// </summary>
    public partial class ArqueoSelection : SingletonEntitySelectionWindow<ArqueoCaja, ArqueoSelection>
    {
        #region Instance Constructor

        /// <summary>
        /// Chains to the full constructor with isForEntrega false and no explicit filters, so the
        /// date range defaults to the last seven days and the session branch is preselected when
        /// there is one.
        /// </summary>
        protected ArqueoSelection(IIPointApp app, SelectionType mode) : this(app, mode, null, false, null, null, null, null, null) { }

        /// <summary>
        /// Set only by SetFilter and read by SelectionControl_SearchExecutedOnFiltered to find the
        /// row to focus. It does not narrow the query; ArqueoID does that.
        /// </summary>
        private EntityID<ArqueoCaja> ArqueoToFilter { get; set; }

        /// <summary>
        /// Delivery mode flag. It is passed to every Facade.GetArqueosCaja call here, forces Tipo
        /// to Cierre in Grid_Loaded, clears results on each activation and removes date validation
        /// in Controls_Loaded.
        /// </summary>
        public bool IsForEntregaCaja { get; private set; }

        protected ArqueoSelection(IIPointApp app, SelectionType mode, string titulo, bool isForEntrega,
                                  DateTime? pFechaDesde = null,
                                  DateTime? pFechaHasta = null,
                                  long? pIDSucursal = null,
                                  long? pIDCaja = null,
                                  long? ArqueoID = null
        )
            : base(app, mode)
        {
            // Narrowed to int because ArqueoID is an int?. Once set, GetFilteredItems restricts
            // the query to this record and its paired opening or closing.
            if (ArqueoID.HasValue)
                this.ArqueoID = (int)ArqueoID.Value;

            // Only the normal mode gets a default window. For example, opening it at 10:00 on the
            // 15th gives FechaDesde 10:00 on the 8th and FechaHasta 10:00 on the 15th. In delivery
            // mode both dates stay null unless the parameters below set them.
            if (!isForEntrega)
            {
                FechaDesde = DateTime.Now.AddDays(-7);
                FechaHasta = DateTime.Now;
            }
            // Branches are loaded once with their Cajas included, so Sucursal.Cajas can be read
            // here, in ComboBoxEdit_SelectedIndexChanged and in BtnAuditar_ItemClick without
            // another query.
            Sucursales = Facade.GetAllObject<Sucursal>(base._QueryHelper, true, x => x.Cajas);

            // The session branch is matched by ID against the loaded list, so the selected value
            // is one of the Sucursales instances rather than the session object.
            if (app.SessionManager.Sucursal != null)
                Sucursal = Sucursales.FirstOrDefault(x => x.IDSucursal == app.SessionManager.Sucursal.ID);


            // Explicit parameters are applied after the defaults, so they override the seven-day
            // window and the session branch.
            if (pFechaDesde.HasValue)
                FechaDesde = pFechaDesde;

            if (pFechaHasta.HasValue)
                FechaHasta = pFechaHasta;

            // pIDCaja is only honoured together with pIDSucursal, because the register is looked
            // up in that branch's Cajas list.
            if (pIDSucursal.HasValue)
            {
                Sucursal = Sucursales.FirstOrDefault(x => x.IDSucursal == pIDSucursal.Value);
                Cajas = Sucursal.Cajas.ToList();

                if (pIDCaja.HasValue)
                    Caja = Cajas.FirstOrDefault(x => x.IDCaja == pIDCaja.Value);
            }

            if (!titulo.IsNullOrWhiteSpace())
                Titulo = titulo;


            // Assigned before InitializeComponent, so the value is already in place when the XAML
            // tree is built and its Loaded handlers run.
            IsForEntregaCaja = isForEntrega;

            InitializeComponent();

            AllowEdit = false;

        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Lazily created cache for the delivery window, kept apart from the base class singleton.
        /// After the first call the app argument is ignored and the same window, with whatever
        /// filters it last had, is returned.
        /// </summary>
        private static ArqueoSelection InstanceForEntrega;

        /// <summary>
        /// Returns a multi-select window in delivery mode with the delivery title.
        /// OnSelectionActivated clears its previous results each time it is shown again.
        /// </summary>
        public static ArqueoSelection GetSingleForEntrega(IIPointApp app)
        {
            if (InstanceForEntrega == null)
                InstanceForEntrega = new ArqueoSelection(app, SelectionType.Multiple, Labels.ArqueoSelection_EntregaCajaTitulo, true);
            return InstanceForEntrega;
        }

        /// <summary>
        /// Unlike GetSingleForEntrega, this builds a new single-select window on every call, with
        /// all filter parameters passed straight to the constructor.
        /// </summary>
        public static ArqueoSelection GetInstance(IIPointApp app, DateTime? pFechaDesde = null,
                                                  DateTime? pFechaHasta = null,
                                                  long? pIDSucursal = null,
                                                  long? pIDCaja = null,
                                                  long? pIDArqueoCaja = null)
        {
            var result = new ArqueoSelection(app, SelectionType.Single, Labels.ArqueoSelection_Tittle, false, pFechaDesde, pFechaHasta, pIDSucursal, pIDCaja, pIDArqueoCaja);

            // When a record ID is given, the search runs at once, so the window opens already
            // showing that record and its paired opening or closing.
            if (pIDArqueoCaja.HasValue)
                result.ExecuteSearch(null);

            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Filter values bound from the view. They are plain auto-properties, so any code that
        /// changes them must call RaisePropertyChanged, as SetFilter and Grid_Loaded do, or the
        /// controls will not update.
        /// </summary>
        public Sucursal Sucursal { get; set; }
        public Caja Caja { get; set; }
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public Usuario Usuario { get; set; }
        public TipoArqueo? Tipo { get; set; }

        /// <summary>
        /// Filled once in the constructor. SetSucursalFiler and BtnAuditar_ItemClick look branches
        /// up in this list by ID.
        /// </summary>
        public List<Sucursal> Sucursales { get; set; }
        /// <summary>
        /// Registers offered for the selected branch. ComboBoxEdit_SelectedIndexChanged rebuilds
        /// it, and the constructor fills it when pIDSucursal is given.
        /// </summary>
        public List<Caja> Cajas { get; set; }


        /// <summary>
        /// When set, GetFilteredItems queries this single record and then adds its counterpart.
        /// </summary>
        public int? ArqueoID { get; set; }

        /// <summary>
        /// Edit buffer for the audit comment popup. BtnAuditar_ItemClick loads it from the selected
        /// row, and AuditarArqueo sends it to the server and copies it back into the row.
        /// </summary>
        public string ComentariosAuditoria { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the result list from the filter properties and, when a single record is
        /// requested, adds its paired opening or closing so both rows appear together.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            Sucursal sucursal = this.Sucursal;
            // In the iPOS application the session branch always replaces the branch chosen in the
            // filter.
            if (this.App.ApplicationID == ApplicationID.iPOS)
                sucursal = App.SessionManager.Sucursal;

            // A null ID makes the query return every record that matches the other filters.
            EntityID<ArqueoCaja> idArqueoToFilter = ArqueoID.HasValue ? new EntityID<ArqueoCaja>(ArqueoID.Value) : null;

            var items = Facade.GetArqueosCaja(idArqueoToFilter,
                                                sucursal,
                                                Caja,
                                                FechaDesde.GetDateFloorOrMinDate(),
                                                FechaHasta.GetDateCeilingOrMaxDate(),
                                                Usuario, Tipo, IsForEntregaCaja);

            // Example: filtering on a closing whose IDAperturaCaja is 40 runs a second query for
            // record 40 and appends it; filtering on an opening appends its closing when one
            // exists. The second query reuses the same branch, register, date, user and type
            // filters. Only the first returned item is checked.
            if (idArqueoToFilter != null
                && items.Any())
            {
                var firstItemToFilter = items.First();
                if (firstItemToFilter.TipoArqueo == TipoArqueo.Cierre)
                {
                    items.AddRange(Facade.GetArqueosCaja(
                            new EntityID<ArqueoCaja>(firstItemToFilter.IDAperturaCaja.Value),
                            sucursal,
                            Caja,
                            FechaDesde.GetDateFloorOrMinDate(),
                            FechaHasta.GetDateCeilingOrMaxDate(),
                            Usuario, Tipo, IsForEntregaCaja));

                }
                else if (firstItemToFilter.TipoArqueo == TipoArqueo.Apertura)
                {
                    var respectiveItem = Facade.GetArqueoCierreOfApertura(new EntityID<ArqueoCaja>(firstItemToFilter.ID));
                    if (respectiveItem != null)
                    {
                        items.Add(respectiveItem);
                    }
                }

            }
            // GetArqueosCaja returns ArqueoCajaSelectionData rows, so this cast only changes the
            // element type the base class sees.
            return items.Cast<EntitySelectionData>().ToList();
        }




        /// <summary>
        /// Maps one entity into a grid row. It reads Caja, Caja.Sucursal, Usuario and each value's
        /// Moneda and TipoMedioPago, so those navigation properties must be reachable on the entity
        /// passed in. The enum columns come from casting the stored numeric fields tTipoArqueo and
        /// tEstadoAuditoria.
        /// </summary>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            var arqueo = entity as ArqueoCaja;
            var result = new ArqueoCajaSelectionData
            {
                ID = arqueo.ID,
                IDAperturaCaja = arqueo.IDAperturaCaja,

                Fecha = arqueo.Fecha,

                MontoDiferencia = arqueo.MontoDiferencia,

                NombreCaja = arqueo.Caja.NombreCaja,
                IDCaja = arqueo.IDCaja,
                IDSucursal = arqueo.Caja.IDSucursal,
                NombreSucursal = arqueo.Caja.Sucursal.Nombre,
                NombreUsuario = arqueo.Usuario.NombreUsuario,

                TipoArqueo = (TipoArqueo)arqueo.tTipoArqueo,
                EstadoAuditoria = (EstadoAuditoria)arqueo.tEstadoAuditoria,

                FechaEntrega = arqueo.FechaEntrega,
                ComentariosEntrega = arqueo.ComentariosEntrega,

                Comentarios = arqueo.Comentarios,
                ComentariosAuditoria = arqueo.ComentariosAuditoría,

                TotalVentasML = arqueo.TotalVentasML,
                FechaPasajeContabilidad = arqueo.FechaPasajeContabilidad,
                SerieInterna = arqueo.SerieInterna,
                NumeroInterno = arqueo.NumeroInterno,

                Valores = arqueo.Valores.Select(x => new ArqueoCajaValorSelectionData
                                                      {
                                                          ID = x.IDValorCaja,
                                                          TipoValorArqueo = (TipoValorArqueo)x.tTipoValorArqueo,
                                                          Moneda = x.Moneda.Nombre,
                                                          TipoMedioPago = x.TipoMedioPago.Nombre,
                                                          TipoMedioPagoTipo = x.TipoMedioPago.TipoMPago,
                                                          Nombre = x.Nombre,
                                                          MontoTeorico = x.MontoTeorico,
                                                          MontoReal = x.MontoReal
                                                      })
            };
            // Valores holds a LINQ Select projection, not a list, so the value rows are built each
            // time Valores is enumerated and read arqueo.Valores at that moment.
            return result;
        }

        /// <summary>
        /// Delegates to the validation service over the whole selection control, so errors on any
        /// bound filter editor count.
        /// </summary>
        public override bool GetHasValidationErrors()
        {
            return ValidationService.GetHasValidationError(this.EntitySelectionControl);
        }
        #endregion
        #region Overriden Methods
        /// <summary>
        /// The delivery window is cached, so on each activation old results are cleared and
        /// ExpandExpander(true) is called, which starts every use from an empty result list.
        /// </summary>
        protected override void OnSelectionActivated()
        {
            if (this.IsForEntregaCaja)
            {
                ClearFilteredItems();
                this.EntitySelectionControl.ExpandExpander(true);
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Sets up view state that depends on the running application and session. The branch
        /// filter is visible only in IPCONTABLE and editable only when the session has no branch.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SucursalVisibility = App.ApplicationID == ApplicationID.IPCONTABLE
                                     ? Visibility.Visible
                                     : Visibility.Collapsed;

                SucursalEnabled = App.SessionManager.Sucursal == null;

                // The two properties are plain auto-properties, so the change has to be raised by
                // hand for the bindings to pick up the new values.
                RaisePropertyChanged(x => x.SucursalVisibility);
                RaisePropertyChanged(x => x.SucursalEnabled);

                // Reuses the combo handler to fill Cajas from the branch preselected in the
                // constructor, because setting Sucursal in code does not fire that handler.
                ComboBoxEdit_SelectedIndexChanged(sender, e);

                // Delivery mode restricts the type filter to closings and restores the delivery
                // title.
                if (this.IsForEntregaCaja)
                {
                    Tipo = TipoArqueo.Cierre;
                    RaisePropertyChanged(x => x.Tipo);
                    this.Titulo = Labels.ArqueoSelection_EntregaCajaTitulo;
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }
        /// <summary>
        /// Dispatches on each control's Tag. Only the two date editors are handled, and only in
        /// delivery mode; any other tag is ignored.
        /// </summary>
        private void Controls_Loaded(object sender, EventArgs e)
        {
            try
            {
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "DtFechaDesde":
                        // In delivery mode the constructor can leave the dates null. Clearing the
                        // EditValue binding's validation rules and forcing validation again
                        // removes any error those rules would show on an empty editor. The
                        // property is raised before and after so the editor refreshes both its
                        // value and its error state.
                        if (this.IsForEntregaCaja)
                        {
                            var dt = sender as DevExpress.Xpf.Editors.DateEdit;
                            dt.GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty).ParentBinding.ValidationRules.Clear();
                            RaisePropertyChanged(x => x.FechaDesde);
                            UIHelper.ForceValidation(dt);
                            RaisePropertyChanged(x => x.FechaDesde);
                        }
                        break;
                    case "DtFechaHasta":
                        if (this.IsForEntregaCaja)
                        {
                            var dt = sender as DevExpress.Xpf.Editors.DateEdit;
                            dt.GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty).ParentBinding.ValidationRules.Clear();
                            RaisePropertyChanged(x => x.FechaHasta);
                            UIHelper.ForceValidation(dt);
                            RaisePropertyChanged(x => x.FechaHasta);
                        }
                        break;
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Grid layout depends on the application. In iPOS the branch column is hidden and grouping
        /// is removed, because the query is always limited to the session branch. Elsewhere rows
        /// are grouped by branch, and AutoExpandAllGroups keeps every group expanded so rows show
        /// without manual expanding.
        /// </summary>
        private void GridControl_Loaded(object sender, EventArgs e)
        {
            try
            {
                var grid = sender as GridControl;
                grid.AutoExpandAllGroups = true;

                if (App.ApplicationID == ApplicationID.iPOS)
                {
                    grid.Columns["NombreSucursal"].Visible = false;
                    grid.ClearGrouping();
                }
                else
                {
                    grid.Columns["NombreSucursal"].Visible = true;
                    grid.GroupBy("NombreSucursal");
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        private GridControl GridArqueoSelectionDetail;
        /// <summary>
        /// A detail grid is created per expanded master row. Each Loaded or focus of a detail grid
        /// overwrites this field, so it refers to the detail grid last used, which
        /// bModificarValores_Click reads.
        /// </summary>
        private void GridArqueoSelectionDetail_Loaded(object sender, EventArgs e)
        {
            GridArqueoSelectionDetail = sender as GridControl;
            // Removing before adding keeps exactly one GotFocus handler on a detail grid whose
            // Loaded event fires more than once.
            GridArqueoSelectionDetail.GotFocus -= GridArqueoSelectionDetail_GotFocus;
            GridArqueoSelectionDetail.GotFocus += GridArqueoSelectionDetail_GotFocus;
        }

        /// <summary>
        /// Focusing another expanded detail grid moves the field to that grid, so the edit action
        /// works on the grid the user last clicked.
        /// </summary>
        private void GridArqueoSelectionDetail_GotFocus(object sender, RoutedEventArgs e)
        {
            GridArqueoSelectionDetail = sender as GridControl;
        }

        /// <summary>
        /// Rebuilds the register list from the current branch. A null branch gives an empty list
        /// rather than null, so the bound register control always has a source.
        /// </summary>
        private void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Sucursal == null)
                    Cajas = new List<Caja>();
                else
                    Cajas = Sucursal.Cajas.ToList();

                RaisePropertyChanged(x => x.Cajas);
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }


        /// <summary>
        /// Puts AperturaCaja value rows ahead of every other value row. Example: comparing an
        /// AperturaCaja row with an Efectivo row gives -1, and the reverse order gives 1. When both
        /// rows or neither row is AperturaCaja, Handled stays false and the grid's normal
        /// comparison applies.
        /// </summary>
        private void GrdData_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            try
            {
                var grid = (DataControlBase.GetActiveView(e.Column) as DevExpress.Xpf.Grid.TableView).Grid;
                var row1 = grid.GetRowByListIndex(e.ListSourceRowIndex1) as ArqueoCajaValorSelectionData;
                var row2 = grid.GetRowByListIndex(e.ListSourceRowIndex2) as ArqueoCajaValorSelectionData;
                if (row1.TipoValorArqueo == TipoValorArqueo.AperturaCaja
                    && row2.TipoValorArqueo != TipoValorArqueo.AperturaCaja)
                {
                    e.Result = -1;
                    e.Handled = true;
                }
                else if (row2.TipoValorArqueo == TipoValorArqueo.AperturaCaja
                        && row1.TipoValorArqueo != TipoValorArqueo.AperturaCaja)
                {
                    e.Result = 1;
                    e.Handled = true;
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Builds the closing report for the selected record while the wait cursor shows. The
        /// preview opens after the using block, so the cursor is released before the modal dialog.
        /// A null report ends the action quietly.
        /// </summary>
        private void BtnPrintReport_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                var selected = SelectedItem as ArqueoCajaSelectionData;
                if (selected == null)
                    return;

                var report = default(DevExpress.XtraReports.UI.XtraReport);
                using (WaitCursor())
                {
                    report = Facade.CreateCierreCajaReport(SelectedItem.GetSelectionEntityID<ArqueoCaja>());
                }
                if (report == null)
                    return;

                report.ShowPreviewDialog();

            }

            catch (Exception exception)
            {
                exception.HandleException(this);
            }
        }

        /// <summary>
        /// Reprints the ticket through the POS printer mapping. Only the iPOS application can do
        /// this; any other application raises NotImplementedException, which HandleException
        /// reports.
        /// </summary>
        private void BtnPrintTicket_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                var selected = SelectedItem as ArqueoCajaSelectionData;
                if (selected == null)
                    return;

                using (WaitCursor())
                {
                    if (App.ApplicationID == ApplicationID.iPOS)
                    {
                        // When the branch parameter is on and a CierreZ mapping exists for this
                        // POS, reprinting is refused. With the parameter off or absent, a missing
                        // CierreZ mapping falls back to a second lookup with a fixed document ID
                        // for the same POS, and if that also fails an error is raised.
                        var param = Facade.GetValorParametro(App.SessionManager.Sucursal, Commons.Properties.ParametrosCodes.CIERRE_CAJA_IMP_CIERRE_Z_ROLLO);
                        bool isRolloCierreZ = param != null && param.GetBoolean();

                        var mapeo = Facade.FindMapeoImpresora(Facade.GetTipoDocumentoInterno(Commons.Properties.Enums.TipoDocumento_CierreZ_Code).ID, App.SessionManager.POSid.Value);
                        if (isRolloCierreZ && mapeo != null)
                        {
                            throw new BusinessException("!!No es posible reimprimir un arqueo cuando la impresora está configurada para imprimir cierres Z");
                        }

                        if (mapeo == null)
                            mapeo = Facade.FindMapeoImpresora(-1000L, App.SessionManager.POSid.Value);

                        if (mapeo == null)
                            throw new BusinessException("No se encontró el mapeo de impresora para imprimir el Cierre Z");


                        Facade.PrintCierreZEPL(SelectedItem.GetSelectionEntityID<ArqueoCaja>(),
                                                    mapeo.NombreImpresoraSistema);
                    }
                    else
                    {
                        throw new NotImplementedException("Impresión de cambio de cajero no implementada desde el Manager");
                    }

                }
            }
            catch (Exception exception)
            {
                exception.HandleException(this);
            }
        }


        /// <summary>
        /// Opens the invoice query for the opening of the selected session. Example: selecting a
        /// closing whose IDAperturaCaja is 40 opens invoices for record 40. An opening row passes
        /// its own ID. Any other row must carry IDAperturaCaja.
        /// </summary>
        private void btnViewFacturas_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    EntityID<ArqueoCaja> idArqueo = SelectedItem.GetSelectionEntityID<ArqueoCaja>();
                    if (selected.TipoArqueo != TipoArqueo.Apertura)
                        idArqueo = new EntityID<ArqueoCaja>(selected.IDAperturaCaja.Value);

                    App.OpenConsultaFacturas(ContainerWindow, idArqueo, wait);
                }
            }
            catch (Exception exception)
            {
                exception.HandleException(this);
            }
        }

        /// <summary>
        /// Shows purchase invoices for the same opening ID that btnViewFacturas resolves, in a new
        /// popup with no selection mode.
        /// </summary>
        private void btnViewFacturasCompras_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    EntityID<ArqueoCaja> idArqueo = SelectedItem.GetSelectionEntityID<ArqueoCaja>();
                    if (selected.TipoArqueo != TipoArqueo.Apertura)
                        idArqueo = new EntityID<ArqueoCaja>(selected.IDAperturaCaja.Value);


                    new Commons.UI.Compras.FacturaCompraSelection(App, SelectionType.None, idArqueo)
                        .ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Opens the register balance for the period from the opening to the closing of the
        /// selected session.
        /// </summary>
        private void btnViewSaldo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var arqueo = SelectedItem as ArqueoCajaSelectionData;
                    if (arqueo == null)
                        return;

                    ArqueoCajaSelectionData aper = null;
                    // The opening is fetched with no branch or register filter and a range from
                    // DateTime.MinValue to a year ahead, so the window's own filters cannot hide
                    // it.
                    if (arqueo.IDAperturaCaja.HasValue)
                        aper = Facade.GetArqueosCaja(new EntityID<ArqueoCaja>(arqueo.IDAperturaCaja.Value), null, null, DateTime.MinValue, DateTime.Now.AddYears(1), null)
                                   .FirstOrDefault();

                    // For an opening row, cierre is the closing of that opening. It is null while
                    // the register is still open, and the balance range is then open-ended.
                    var apertura = arqueo.TipoArqueo == TipoArqueo.Apertura ? arqueo : aper;
                    var cierre = arqueo.TipoArqueo == TipoArqueo.Apertura ? Facade.GetArqueoCierreOfApertura(new EntityID<ArqueoCaja>(arqueo.ID)) : arqueo;


                    // The closing date is passed through the null-conditional operator, so a
                    // session that is still open passes null as the end of the range.
                    var formAuxArqueo = new SaldoCaja(App, null, null, new EntityID<Caja>(apertura.IDCaja), apertura.Fecha, cierre?.Fecha);
                    formAuxArqueo.ShowPopup(ContainerWindow, wait);

                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }

        }

        /// <summary>
        /// Exports the accounting entry for one closing to files. Any other row type only shows a
        /// message.
        /// </summary>
        private void BtnGenerarAsiento_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var arqueo = SelectedItem as ArqueoCajaSelectionData;
                    if (arqueo == null)
                        return;

                    if (arqueo.TipoArqueo != TipoArqueo.Cierre)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Commons.Properties.Messages.Arqueo_GenerarAsientoSoloCierres, wait);
                        return;
                    }

                    string FIELD_DIRECTORY = Labels.ArqueoSelection_GenAsientos_DirectorioSalida;
                    string FIELD_LOG = Labels.ArqueoSelection_GenAsientos_ArchivoLog;
                    string FIELD_FIELD_SEPARATOR = Labels.ArqueoSelection_GenAsientos_FieldSeparator;
                    string FIELD_COMPLETE_MAXIMO_IMPORTE = Labels.ArqueoSelection_GenAsiento_ImporteMaximo;

                    // Defaults for the dialog: semicolon separator and a maximum amount digit of
                    // 5. The masks allow one separator character and a single digit from 1 to 9.
                    var defaultSeparador = ";";
                    int? defaultImporteMaximo = 5;
                    var inputDlg = new Controls.MessageInputPopup(Labels.ArqueoSelection_GenAsientos_PopupFields_Title);

                    inputDlg.AddTextField(FIELD_DIRECTORY, Labels.ArqueoSelection_GenAsientos_DirectorioSalida_Tip, true, MaskType.RegEx, ".:\\\\.*", "C:\\Asientos");
                    inputDlg.AddTextField(FIELD_LOG, Labels.ArqueoSelection_GenAsientos_ArchivoLog_Tip, true, MaskType.RegEx, ".*\\.txt", "log.txt");
                    inputDlg.AddTextField(FIELD_FIELD_SEPARATOR, Labels.ArqueoSelection_GenAsientos_FieldSeparator, true, MaskType.RegEx, ".{1}", defaultSeparador);
                    inputDlg.AddTextField(FIELD_COMPLETE_MAXIMO_IMPORTE, Labels.ArqueoSelection_GenAsiento_ImporteMaximo, true, MaskType.RegEx, "[1-9]{1}", defaultImporteMaximo);
                    // Both flags of the "pass to accounting" checkbox come from whether the
                    // closing already has a FechaPasajeContabilidad.
                    inputDlg.AddBoolField(Labels.ArqueoSelection_GenAsientos_PasarAContabilidad, Labels.ArqueoSelection_GenAsientos_PasarAContabilidad_Tip, arqueo.FechaPasajeContabilidad.HasValue, arqueo.FechaPasajeContabilidad.HasValue);
                    inputDlg.AddBoolField(Labels.ArqueoSelection_GenAsientos_IncluirFilaRotulos, Labels.ArqueoSelection_GenAsientos_IncluirFilaRotulos, true, false);

                    // GetValueOrDefault treats a closed dialog without a result the same as
                    // Cancel.
                    if (inputDlg.ShowWindowDialog(wait).GetValueOrDefault())
                    {
                        var directorio = (inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsientos_DirectorioSalida) as string).TrimOrEmpty();
                        var archivoLog = (inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsientos_ArchivoLog) as string).TrimOrEmpty();
                        // Only the first character of the trimmed separator is used, which matches
                        // the one-character mask.
                        char separador = (inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsientos_FieldSeparator) as string).TrimOrEmpty().ToCharArray()[0];
                        defaultImporteMaximo = int.Parse(inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsiento_ImporteMaximo).ToString());

                        // Normalises paths. A trailing backslash is added to the directory. A log
                        // name whose characters 1 and 2 are not ":\" counts as relative and is
                        // combined with the directory: "log.txt" gives "og" and becomes
                        // "C:\Asientos\log.txt", while "D:\x.txt" is kept as is. A missing .txt
                        // extension, checked in any case, is appended.
                        if (!directorio.EndsWith("\\")) directorio = directorio + "\\";
                        var form = archivoLog.Substring(1, 2);
                        if (form != ":\\") archivoLog = System.IO.Path.Combine(directorio, archivoLog);
                        if (!archivoLog.ToUpper().EndsWith(".TXT")) archivoLog = archivoLog + ".txt";

                        // The directory is checked before calling the facade, so a missing folder
                        // stops the export with a BusinessException and nothing is written.
                        var dirExiste = System.IO.Directory.Exists(directorio);
                        if (!dirExiste) throw new BusinessException("No se encontró el directorio: " + directorio);

                        var pasarPasarAContabilidad = (bool)inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsientos_PasarAContabilidad);
                        var incluirFilaRotulos = (bool)inputDlg.GetFieldValue(Labels.ArqueoSelection_GenAsientos_IncluirFilaRotulos);
                        // A closing already marked PasadoContabilidad always sends false for the
                        // pass flag, whatever the checkbox says. On success the user may open the
                        // output folder; on failure, the log file.
                        var isOk = Facade.GenerarAsiento(this.SelectedItem.GetSelectionEntityID<ArqueoCaja>(), directorio, archivoLog, arqueo.PasadoContabilidad ? false : pasarPasarAContabilidad, separador, incluirFilaRotulos, defaultImporteMaximo.Value);

                        if (isOk)
                        {
                            if (MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Commons.Properties.Messages.ArqueoSelection_GenAsiento_OK, directorio), wait, "Abrir...", "Cerrar"))
                                System.Diagnostics.Process.Start(directorio);
                        }
                        else
                        {
                            if (MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Commons.Properties.Messages.ArqueoSelection_GenAsiento_Error, archivoLog), wait, "Abrir...", "Cerrar"))
                                System.Diagnostics.Process.Start(archivoLog);
                        }
                    }
                }

            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Opens the register movements query for the opening ID resolved the same way as the
        /// invoice action.
        /// </summary>
        private void btnMovimientosCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    EntityID<ArqueoCaja> idArqueo = SelectedItem.GetSelectionEntityID<ArqueoCaja>();
                    if (selected.TipoArqueo != TipoArqueo.Apertura)
                        idArqueo = new EntityID<ArqueoCaja>(selected.IDAperturaCaja.Value);

                    App.OpenConsultaMovimientosCaja(ContainerWindow, idArqueo, wait);
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Opens the payment-method query for the opening ID resolved the same way as the invoice
        /// action.
        /// </summary>
        private void btnMediosPago_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    EntityID<ArqueoCaja> idArqueo = SelectedItem.GetSelectionEntityID<ArqueoCaja>();
                    if (selected.TipoArqueo != TipoArqueo.Apertura)
                        idArqueo = new EntityID<ArqueoCaja>(selected.IDAperturaCaja.Value);

                    App.OpenConsultaMediosPago(ContainerWindow, idArqueo, wait);
                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Reuses the shared receipt selection window, sets its session filter to the resolved
        /// opening ID and shows it as a popup.
        /// </summary>
        private void btnViewRecibos_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    EntityID<ArqueoCaja> idArqueo = SelectedItem.GetSelectionEntityID<ArqueoCaja>();
                    if (selected.TipoArqueo != TipoArqueo.Apertura)
                        idArqueo = new EntityID<ArqueoCaja>(selected.IDAperturaCaja.Value);

                    var reciboSelectionWindow = ReciboSelection.GetSingle(App, wait);
                    reciboSelectionWindow.SetArqueo(idArqueo);
                    reciboSelectionWindow.ShowPopup(ContainerWindow, wait);

                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }



        /// <summary>
        /// Marks the accounting entry as pending again. Rows with no FechaPasajeContabilidad are
        /// skipped, since they have not been passed yet.
        /// </summary>
        private void btnMarcarPendienteGeneracion_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var arqueo = SelectedItem as ArqueoCajaSelectionData;
                    if (arqueo == null)
                        return;
                    if (arqueo.FechaPasajeContabilidad == null)
                        return;

                    Facade.MarcarAsientoPendienteGeneracion(arqueo.GetSelectionEntityID<ArqueoCaja>());
                    // The row object is cleared locally after the server call instead of running
                    // the query again, and the grid is refreshed so the change shows.
                    arqueo.FechaPasajeContabilidad = null;

                    this.RefreshGridData();


                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Reprints a closing. Outside iPOS the printer is the default printer from
        /// PrinterSettings. In iPOS only the CierreZ mapping for this POS is used, with no
        /// fallback, unlike BtnPrintTicket_ItemClick.
        /// </summary>
        private void btnReImprimirCierreDeCaja_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var arqueo = SelectedItem as ArqueoCajaSelectionData;
                    if (arqueo == null)
                        return;

                    if (arqueo.TipoArqueo != TipoArqueo.Cierre)
                        throw new BusinessException("El arqueo seleccionado no es de tipo CIERRE DE CAJA");

                    var printerName = default(string);
                    if (App.ApplicationID != ApplicationID.iPOS)
                    {
                        printerName = new System.Drawing.Printing.PrinterSettings().PrinterName;
                    }
                    else
                    {
                        var mapeo = Facade.FindMapeoImpresora(Facade.GetTipoDocumentoInterno(Commons.Properties.Enums.TipoDocumento_CierreZ_Code).ID, App.SessionManager.POSid.Value);
                        if (mapeo == null)
                            throw new BusinessException("No se encontró el mapeo de impresora para imprimir el Cierre Z");
                        printerName = mapeo.NombreImpresoraSistema;
                    }

                    Facade.PrintCierreZEPL(arqueo.GetSelectionEntityID<ArqueoCaja>(),
                                                    printerName);
                }

            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }
        /// <summary>
        /// Works on the selected row of the detail grid last loaded or focused, not on the master
        /// selection. If no detail grid has loaded yet, the null-conditional makes row null and the
        /// action ends.
        /// </summary>
        private void bModificarValores_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var row = GridArqueoSelectionDetail?.SelectedItem as ArqueoCajaValorSelectionData;
                    if (row == null)
                        return;

                    ModificarValoresDeArqueo(wait, row);

                }
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Edits the theoretical and real amounts of one value row. Outside development or testing
        /// machines a support key is asked for first: cancelling returns without changes, and a key
        /// that does not match case-insensitively raises a BusinessException.
        /// </summary>
        private void ModificarValoresDeArqueo(WaitCursorHelper wait, ArqueoCajaValorSelectionData arqueoValor)
        {
            if (!Commons.Utils.ApplicationHelper.EsPCDesarrolloOTesting())
            {
                var pwDlg = new Controls.MessageInputPopup("Autorización soporte mileLio");
                pwDlg.AddTextField("Password", "Clave de soporte MileLio");

                if (pwDlg.ShowWindowDialog(wait).Value)
                {
                    var pw = pwDlg.GetFieldValue("Password")?.ToString() ?? "";
                    if (!pw.EqualsIgnoreCase("<SUPPORT_PASSWORD>"))
                        throw new BusinessException("Funcionalidad habilitada solo para soporte de milelio");
                }
                else
                    return;
            }


            var FIELD_TEORICO = Commons.Properties.EntitiesFields.ArqueoValorCaja_MontoTeorico;
            var FIELD_REAL = Commons.Properties.EntitiesFields.ArqueoValorCaja_MontoReal;

            var inputDlg = new Controls.MessageInputPopup(Labels.ArqueoSelection_ModificarValoresMedioPago);
            // Both fields are numeric and prefilled with the row's current amounts, so accepting
            // without edits sends the same values.
            inputDlg.AddTextField(FIELD_TEORICO, "", true, MaskType.Numeric, "N", arqueoValor.MontoTeorico);
            inputDlg.AddTextField(FIELD_REAL, "", true, MaskType.Numeric, "N", arqueoValor.MontoReal);

            if (inputDlg.ShowWindowDialog(wait).Value)
            {
                // Convert.ToDecimal accepts whatever numeric type the dialog returns. After the
                // update the search runs again so the master rows show recalculated data from the
                // server.
                var teorico = Convert.ToDecimal(inputDlg.GetFieldValue(FIELD_TEORICO));
                var real = Convert.ToDecimal(inputDlg.GetFieldValue(FIELD_REAL));

                Facade.ActualizarValorArqueo(arqueoValor.GetSelectionEntityID<ArqueoValorCaja>(), teorico, real);
                ExecuteSearch(null);
            }
        }


        #region Auditor

        /// <summary>
        /// Opens the audit comment popup for the selected record and shows only the state buttons
        /// that fit its current state. Nothing happens in iPOS.
        /// </summary>
        private void BtnAuditar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (App.ApplicationID == ApplicationID.iPOS)
                    return;

                using (var wait = WaitCursor())
                {
                    var selected = SelectedItem as ArqueoCajaSelectionData;
                    if (selected == null)
                        return;

                    // First throws when the row's branch is not in Sucursales; HandleException
                    // below reports that.
                    var sucursal = Sucursales.Where(x => x.IDSucursal == selected.IDSucursal).First();

                    // Empresa.GrupoComercial is loaded only when missing, before the permission
                    // check reads the branch.
                    Facade.LoadPropertiesIfNull(sucursal, _QueryHelper, x => x.Empresa.GrupoComercial);
                    var autorizado = Facade.UsuarioTienePermiso(Commons.Properties.FuncionesSeguridadCodes.AUDIT_CAJA, sucursal, App.SessionManager.PermisosUsuario);

                    if (!autorizado)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, $"No tiene permisos para auditar cajas de la sucursal {sucursal}", wait);
                        return;
                    }

                    var parametroDifLimiteEnPopupArqueo = Facade.GetValorParametro(sucursal, Commons.Properties.ParametrosCodes.DIF_MAX_ARQUEO_INGNORA_NOTIFICACION, true, _QueryHelper);
                    var difLimite = parametroDifLimiteEnPopupArqueo.GetInt();

                    this.ComentarioPopup.IsOpen = true;
                    this.ComentariosAuditoria = selected.ComentariosAuditoria ?? "";

                    BtnAuditarOK.Visibility = selected.EstadoAuditoria == EstadoAuditoria.Solicitado ? Visibility.Visible : Visibility.Collapsed;
                    BtnAuditar.Visibility = selected.EstadoAuditoria == EstadoAuditoria.Solicitado || selected.EstadoAuditoria == EstadoAuditoria.SolicitadoPendienteConDiferencias ? Visibility.Visible : Visibility.Collapsed;
                    // Example with state Auditado_EnEspera and a limit of 100: a difference of
                    // -150 (absolute 150) shows only BtnPendienteConDif, -50 shows only
                    // BtnPendienteSinDif, and exactly 100 shows neither. In the last condition &&
                    // binds tighter than ||, so Revisado shows BtnPendienteSinDif whatever the
                    // difference.
                    BtnPendienteConDif.Visibility = selected.EstadoAuditoria == EstadoAuditoria.Auditado_EnEspera && Math.Abs(selected.MontoDiferencia) > difLimite ? Visibility.Visible : Visibility.Collapsed;
                    BtnPendienteSinDif.Visibility = selected.EstadoAuditoria == EstadoAuditoria.Revisado || selected.EstadoAuditoria == EstadoAuditoria.Auditado_EnEspera && Math.Abs(selected.MontoDiferencia) < difLimite ? Visibility.Visible : Visibility.Collapsed;

                    RaisePropertyChanged(x => x.ComentariosAuditoria);
                }

            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Applies a new audit state. The server is updated first, then the row object, then the
        /// focused grid row is refreshed. If the server call throws, the row keeps its old state
        /// and the popup stays open, because the exception reaches the calling click handler before
        /// those lines.
        /// </summary>
        private void AuditarArqueo(EstadoAuditoria nuevoEstado)
        {
            var arqueo = SelectedItem as ArqueoCajaSelectionData;
            if (arqueo == null)
                return;

            using (this.WaitCursor())
            {
                Facade.AuditarArqueoCaja(SelectedItem.GetSelectionEntityID<ArqueoCaja>(), nuevoEstado, this.ComentariosAuditoria);
                arqueo.EstadoAuditoria = nuevoEstado;
                arqueo.ComentariosAuditoria = this.ComentariosAuditoria;

                this.EntitySelectionControl.GridData.RefreshRow(this.EntitySelectionControl.GridData.View.FocusedRowHandle);
                ComentarioPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Each of the four state handlers passes one fixed state to AuditarArqueo: this one
        /// Revisado, then Auditado_EnEspera, Solicitado and SolicitadoPendienteConDiferencias.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarArqueo(EstadoAuditoria.Revisado);
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        private void AuditarButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarArqueo(EstadoAuditoria.Auditado_EnEspera);
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        private void PendienteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarArqueo(EstadoAuditoria.Solicitado);
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        private void PendienteConFiferenciasButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarArqueo(EstadoAuditoria.SolicitadoPendienteConDiferencias);
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Closes the popup without saving. The edited text stays in ComentariosAuditoria until the
        /// popup is opened again and reloads it from the row.
        /// </summary>
        private void BtnCancelComentariosPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ComentarioPopup.IsOpen = false;
            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }

        /// <summary>
        /// Passes null event args, which is fine because BtnAuditar_ItemClick never reads them.
        /// </summary>
        private void GridAuditar_Click(object sender, RoutedEventArgs e)
        {
            BtnAuditar_ItemClick(sender, null);
        }


        #endregion


        #endregion

        #region Private Methods

        /// <summary>
        /// Lets the user pick a user and returns it reloaded by ID, or null when nothing is picked.
        /// </summary>
        private object SearchUsuarioClick(WaitCursorHelper wait)
        {
            var selectedUser = this.SelectEntity<Usuario>(wait);
            if (selectedUser != null)
                return Facade.GetObjectByID<Usuario>(selectedUser.ID);
            return null;
        }


        /// <summary>
        /// Takes the first user matching the code, reloaded by ID. No match returns null.
        /// </summary>
        private object SearchUsuarioByCode(string code, WaitCursorHelper wait)
        {
            var selectedUser = this.Facade.GetUsuariosByFilters(null, code).FirstOrDefault();
            if (selectedUser != null)
                return Facade.GetObjectByID<Usuario>(selectedUser.ID);
            return null;
        }
        /// <summary>
        /// Copies one record into every filter so a search finds it: branch (reloaded with its
        /// Cajas), register, type, user, and both dates set to the record's Fecha. Each property is
        /// raised because they are plain auto-properties bound to the view.
        /// </summary>
        private void SetFilter(ArqueoCaja arqueo)
        {
            ArqueoToFilter = arqueo.GetEntityID();
            Sucursal = Facade.GetObjectByID<Sucursal>(arqueo.Caja.IDSucursal, null, true, x => x.Cajas);
            Caja = arqueo.Caja;
            Tipo = arqueo.TipoArqueo;
            Usuario = arqueo.Usuario;
            FechaDesde = arqueo.Fecha;
            FechaHasta = arqueo.Fecha;

            this.RaisePropertyChanged(x => x.Sucursal);
            this.RaisePropertyChanged(x => x.Caja);
            this.RaisePropertyChanged(x => x.Tipo);
            this.RaisePropertyChanged(x => x.Usuario);
            this.RaisePropertyChanged(x => x.FechaDesde);
            this.RaisePropertyChanged(x => x.FechaHasta);
        }

        #endregion
        /// <summary>
        /// The filters must be set before ExecuteSearch runs. The focusing handler is attached
        /// after ExecuteSearch returns, so it reacts to a SearchExecuted event raised after that
        /// point.
        /// </summary>
        public static ArqueoSelection GetSelectionWithFilter(IIPointApp app, ArqueoCaja arqueo, WaitCursorHelper wait)
        {
            var result = GetNone(app, wait);
            result.SetFilter(arqueo);
            result.ExecuteSearch(wait);
            result.SelectionControl.SearchExecuted += SelectionControl_SearchExecutedOnFiltered;
            return result;
        }

        /// <summary>
        /// One-shot handler: it detaches itself at the start, so later searches keep the user's own
        /// focus.
        /// </summary>
        private static void SelectionControl_SearchExecutedOnFiltered(object sender, EntitySelectionSearchExecutedArgs e)
        {
            var sel = (sender as EntitySelection);
            var arqueoSelection = sel.BrowserController as ArqueoSelection;
            if (arqueoSelection == null)
            {
                WindowExtensions.BreakIntoDebugger();
            }
            else
            {
                arqueoSelection.SelectionControl.SearchExecuted -= SelectionControl_SearchExecutedOnFiltered;
                // Scans the results for ArqueoToFilter and converts the list index to a row
                // handle, since grouping can reorder rows. When no item matches, RowHandle stays 0
                // and the row with handle 0 gets focus. Example: a match at index 3 focuses
                // GetRowHandleByListIndex(3).
                int rowIndex = 0;
                int RowHandle = 0;
                var items = arqueoSelection.SelectionControl.GridData.ItemsSource as IList;

                if (items != null)
                {
                    foreach (ArqueoCajaSelectionData item in items)
                    {
                        if (item.ID == arqueoSelection.ArqueoToFilter.ID)
                        {
                            RowHandle = (arqueoSelection.SelectionControl.GridData.GetRowHandleByListIndex(rowIndex));
                            break;
                        }
                        rowIndex += 1;
                    }
                    arqueoSelection.SelectionControl.GridData.View.FocusedRowHandle = RowHandle;
                }
                else
                {
                    MessageHandler.ShowErrorMessage(null, "Arqueo no encontrado");
                    WindowExtensions.BreakIntoDebugger();
                }
            }

        }
        /// <summary>
        /// Selects the branch from the loaded list by ID, or clears it for null. An ID not in the
        /// list also gives null.
        /// </summary>
        internal void SetSucursalFiler(EntityID<Sucursal> idSucursal)
        {
            if (idSucursal != null)
                this.Sucursal = this.Sucursales.Where(x => x.ID == idSucursal.ID).FirstOrDefault();
            else
                this.Sucursal = null;
            this.RaisePropertyChanged(x => x.Sucursal);
        }

        /// <summary>
        /// Sets the type filter from outside and raises the change so the bound control follows.
        /// </summary>
        internal void SetTipoArqueoFilter(TipoArqueo? tipoArqueo)
        {
            this.Tipo = tipoArqueo;
            this.RaisePropertyChanged(x => x.Tipo);
        }

        /// <summary>
        /// Both values are set in Grid_Loaded and raised there; the view binds the branch filter to
        /// them.
        /// </summary>
        public bool SucursalEnabled { get; set; }

        public Visibility SucursalVisibility { get; set; }


        /// <summary>
        /// Marks closings already passed to accounting for reprocessing. The count is fetched first
        /// and shown in the confirmation, then the same dates and branch are used for the update.
        /// An empty branch combo passes null.
        /// </summary>
        private void ReprocesarAsientos_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var sucursales = this.Facade.GetSucursalesByFilters(null, null, null, false, _QueryHelper);

                    var inputDlg = new Controls.MessageInputPopup("Reporcesar Asientos");
                    inputDlg.AddDateField(Labels.FechaDesde, "Filtro de Fecha de Cierre de Caja");
                    inputDlg.AddDateField(Labels.FechaHasta, "Filtro de Fecha de Cierre de Caja");
                    inputDlg.AddComboField(Commons.Properties.EntitiesFields.Entity_Sucursal, "Seleccione una sucursal o deje vacío para reprocesar todas las sucursales", false, sucursales, "Nombre");
                    inputDlg.AddLabel("Información", null, "Este proceso marcará todos los cierres de caja pasados a la contabilidad para re-procesar.Indique una sucursal o deja en blanco para procesar todas las sucursales");

                    if (inputDlg.ShowWindowDialog(wait).GetValueOrDefault())
                    {
                        var desde = (DateTime)inputDlg.GetFieldValue(Labels.FechaDesde);
                        var hasta = (DateTime)inputDlg.GetFieldValue(Labels.FechaHasta);
                        var sucursalFilter = inputDlg.GetFieldValue(Commons.Properties.EntitiesFields.Entity_Sucursal) as SucursalSelectionData;
                        var count = Facade.GetCierresPasadosAContabilidad(desde, hasta, sucursalFilter?.GetSelectionEntityID<Sucursal>());

                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, $"Confirma el reproceso de {count} cierres de caja?", wait))
                        {
                            Facade.ReprocesarCierresPasadosAContabilidad(desde, hasta, sucursalFilter?.GetSelectionEntityID<Sucursal>());
                            MessageHandler.ShowInformationMessage(ContainerWindow, "Proceso realizado con éxito", wait);
                            // The search runs again after reprocessing so the grid shows the
                            // changed accounting dates.
                            this.ExecuteSearch(wait);
                        }
                    }
                }

            }
            catch (Exception error)
            {
                error.HandleException(this);
            }
        }
    }
}
