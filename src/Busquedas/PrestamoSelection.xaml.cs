/*
 * Backs a search window for merchandise loans, filtered by loan ID, client, date range, branch and
 * a pending-only flag that starts as true. The client picker is only reachable once its Loaded
 * event fires. Until then, SetCliente keeps just the client's ID, which is passed to the picker's
 * Init on load and on each Opened event. The three action buttons open the app's loan screen in
 * Prestamo, Facturar or Devolver mode and then rerun the search. The reprint command rebuilds the
 * focused loan's lines, fills in missing prices, and then either prints through the facade or
 * previews a report layout the user picks.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for PrestamoSelection.xaml
    /// </summary>
    public partial class PrestamoSelection : SingletonEntitySelectionWindow<PrestamoMercaderia, PrestamoSelection>
    {
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }

        public List<Sucursal> SucursalLookUp { get; set; }

        public Sucursal Sucursal { get; set; }

        public bool SoloPendientes { get; set; }

        public int? PrestamoID { get; set; }

		#region Constructor
		/// <summary>
		/// Sets no defaults and does not call InitializeComponent; only the app/mode constructor
		/// builds the window content.
		/// </summary>
		protected PrestamoSelection()
        {
        }
        protected PrestamoSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        {
            // New searches start limited to pending loans. The branch list comes from the facade,
            // and the edit-entity control is hidden.
            this.SoloPendientes = true;
            this.SucursalLookUp = Facade.GetAllEmptyObject<Sucursal>();
            this.ShowEditEntityControl = false;
            InitializeComponent();
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Each filter left unset is passed as null. The client filter is read from the picker's
        /// current Cliente, not from IDClienteACargarEnLoaded.
        /// </summary>
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            List<PrestamoMercaderiaSelectionData> items = null;
            var prestamoIDEntity = this.PrestamoID.HasValue ? new EntityID<PrestamoMercaderia>(this.PrestamoID.Value) : null;
            var clienteEntity = this.ClienteSel != null ? this.ClienteSel.Cliente : null;
            EntityID<Sucursal> sucursalIDEntity = null;
            if (this.Sucursal != null)
            {
                sucursalIDEntity = new EntityID<Sucursal>(this.Sucursal.IDSucursal);
            }
            items = Facade.GetPrestamosByFilter(prestamoIDEntity, clienteEntity.GetEntityID(), this.FechaDesde, this.FechaHasta, this.SoloPendientes, sucursalIDEntity: sucursalIDEntity);
            return items.Cast<EntitySelectionData>().ToList();
        }
        #endregion

        #region Eventos
        private void SingletonEntitySelectionWindow_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        #region bRealizarPrestamo_ItemClick
        /// <summary>
        /// Needs a client chosen in the picker. Without one, it shows an error, moves focus to the
        /// picker and opens nothing.
        /// </summary>
        private void bRealizarPrestamo_ItemClick(object sender, RoutedEventArgs e)
        {
            using (var w = this.WaitCursor())
            {
                var cliente = this.ClienteSel != null ? this.ClienteSel.Cliente : null;
                if (cliente == null)
                {
                    MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.EstadoCuentaCliente_SeleccionarCliente, w);
                    this.ClienteSel.Focus();
                    return;
                }
                this.App.OpenPrestamo(this.ContainerWindow, cliente.GetEntityID(), ModoPrestamo.Prestamo, w);
                // Reruns the search after the loan screen returns, reusing the same wait cursor.
                this.ExecuteSearch(w, false);
            }
        }

        #endregion

        #region bFacturar_ItemClick
        /// <summary>
        /// Takes the client from the selected row's IDCliente rather than the picker. It does
        /// nothing when no row is selected.
        /// </summary>
        private void bFacturar_ItemClick(object sender, RoutedEventArgs e)
        {
            using (var w = this.WaitCursor())
            {
                if (this.SelectedItem == null) return;
                EntityID<Cliente> clienteEntity = new EntityID<Cliente>((this.SelectedItem as PrestamoMercaderiaSelectionData).IDCliente);
                this.App.OpenPrestamo(this.ContainerWindow, clienteEntity, ModoPrestamo.Facturar, w);
                this.ExecuteSearch(w, false);
            }
        }

        #endregion

        #region bDevolver_ItemClick
        /// <summary>
        /// Same flow as Facturar, but opens the loan screen in Devolver mode for the selected row's
        /// client.
        /// </summary>
        private void bDevolver_ItemClick(object sender, RoutedEventArgs e)
        {
            using (var w = this.WaitCursor())
            {
                if (this.SelectedItem == null) return;
                EntityID<Cliente> clienteEntity = new EntityID<Cliente>((this.SelectedItem as PrestamoMercaderiaSelectionData).IDCliente);
                this.App.OpenPrestamo(this.ContainerWindow, clienteEntity, ModoPrestamo.Devolver, w);
                this.ExecuteSearch(w, false);
            }
        }

        #endregion

        #region ClienteSel_Loaded
        /// <summary>
        /// Assigned from the sender of the picker's Loaded event and null until that event fires.
        /// </summary>
        private ClienteSelctionEdit ClienteSel;
        /// <summary>
        /// Client ID that SetCliente stores while the picker does not exist yet; Init receives it
        /// on load and on each Opened.
        /// </summary>
        public long? IDClienteACargarEnLoaded { get; private set; }
        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ClienteSel = sender as ClienteSelctionEdit;
                // Restricts the picker to Retail, Empleado and Mayorista clients.
                this.ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Empleado, TipoCliente.Mayorista };
                this.ClienteSel.Init(this, this.IDClienteACargarEnLoaded);
                // Runs Init again with the stored ID each time the window raises Opened, not just
                // the first time the picker loads.
                this.Opened += delegate (object d, EventArgs n)
                {
                    this.ClienteSel.Init(this, this.IDClienteACargarEnLoaded);
                };
            }
            catch (Exception ex)
            {
                // Any failure while wiring the picker is passed to ExceptionHandler instead of
                // escaping the event.
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Also chooses which report layouts the reprint command lists.
        /// </summary>
        public override TipoReporte? ReportType => TipoReporte.Prestamo;

        /// <summary>
        /// Treats the focused row's loan as every row for that client dated within one second
        /// either side of its Fecha. For example, a Fecha of 10:15:30 queries 10:15:29 to 10:15:31
        /// with pending-only off and getAllData on.
        /// </summary>
        private void ReImprimir_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (var w = this.WaitCursor())
                {
                    var prestamoMercaderiaAux = this.EntitySelectionControl.GridData.GetFocusedRow();
                    if (prestamoMercaderiaAux == null) return;
                    var prestamoMercaderiaSelectionDataFocus = (PrestamoMercaderiaSelectionData)prestamoMercaderiaAux;
                    List<PrestamoMercaderiaSelectionData> prestamos = null;
                    prestamos = Facade.GetPrestamosByFilter(null, new EntityID<Cliente>(prestamoMercaderiaSelectionDataFocus.IDCliente), prestamoMercaderiaSelectionDataFocus.Fecha.AddSeconds(-1), prestamoMercaderiaSelectionDataFocus.Fecha.AddSeconds(1), false, getAllData: true);
                    if (prestamos == null) throw new BusinessException("No se encontraron prestamos");
                    // The branch is taken from the first row, or 0 if there are none, and is
                    // loaded together with its report image.
                    var idSucursal = prestamos.Select(x => x.IDSucursal).FirstOrDefault();
                    Sucursal sucursal = Facade.GetEmptyObjectByID<Sucursal>(idSucursal, _QueryHelper, true, x => x.ImagenReportes);
                    // Gathers the distinct SKUs that have no unit price, so a single price query
                    // covers them all.
                    List<long> skusWithoutPrecio = prestamos.Where(x => !x.PrecioUnitario.HasValue).Select(x => x.IDSKUEmpresa).Distinct().ToList();
                    Moneda moneda = null;
                    // An IDMoneda of 0 leaves moneda null, so the price lookup receives no
                    // currency.
                    if (prestamos.First().IDMoneda != 0)
                        moneda = Facade.GetEmptyObjectByID<Moneda>(prestamos.First().IDMoneda);
                    List<KeyValuePair<long, decimal>> preciosSKus = Facade.GetPreciosSKUsEmpresaForSales(skusWithoutPrecio, prestamos.First().IDCliente, moneda, null, sucursal);
                    foreach (var pres in prestamos)
                    {
                        if (pres.PrecioUnitario == null)
                            pres.PrecioUnitario = preciosSKus.FirstOrDefault(x => x.Key == pres.IDSKUEmpresa).Value;
                        // The SKU's Precio mirrors the row's unit price, whether stored or just
                        // looked up.
                        pres.SKUEmpresa.Precio = pres.PrecioUnitario;
                    }
                    if (this.IsSalesAPP)
                        Facade.PrintPrestamo(prestamos, App.SessionManager.POSid, App.SessionManager.Empresa.RazonSocial.ToUpper().Contains("TALLAREN") ? false : true);
                    else
                    {
                        // The first row serves as the report's single data object. It gets the
                        // branch logo when it has none and collects every row's SKU, with that
                        // row's Comentarios as Descripcion.
                        var Prestamo = prestamos.First();
                        if (sucursal != null && Prestamo.LogoSucursal == null)
                        { Prestamo.LogoSucursal = sucursal.ImagenReportes.Img; }
                        if (Prestamo.LstSKUEmpresa == null) Prestamo.LstSKUEmpresa = new List<SKUEmpresaSelectionData>();
                        foreach (var pres in prestamos)
                        {
                            pres.SKUEmpresa.Descripcion = pres.Comentarios;
                            Prestamo.LstSKUEmpresa.Add(pres.SKUEmpresa);
                        }
                        // Lists the layouts for ReportType and makes choosing one mandatory in the
                        // popup.
                        var repList = Facade.GetAllReprteLayout(null, this.ReportType, false);
                        var msg = new MessageInputPopup("Ver Prestamo");
                        msg.AddComboField(EntitiesFields.Entity_ReporteLayout, null, true, repList, "Nombre");
                        if (msg.ShowWindowDialog(w) == true)
                        {
                            var rep = msg.GetFieldValue(EntitiesFields.Entity_ReporteLayout) as IReporteLayout;
                            var xtrreport = ReportHelper.GetXtraReport(rep);
                            // When the helper returns no report for the chosen layout, nothing is
                            // shown.
                            if (xtrreport != null)
                            {
                                // The report is bound to a one-item list holding the header row
                                // and is previewed without asking for parameters.
                                xtrreport.DataSource = new List<object>() { Prestamo };
                                xtrreport.RequestParameters = false;
                                xtrreport.CreateDocument();
                                xtrreport.ShowPreviewDialog();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets the client on the picker straight away once it exists. Before that, it keeps only
        /// the ID, or null for a null client, for Init to use.
        /// </summary>
        public void SetCliente(Cliente cliente)
        {
            if (ClienteSel != null)
                ClienteSel.Cliente = cliente;
            else
                IDClienteACargarEnLoaded = cliente?.ID;
        }
    }
}
