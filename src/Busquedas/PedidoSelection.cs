/*
 * Provides an order (Pedido) search window built on a singleton entity-selection base, with
 * filters, bulk actions and printing. GetFilteredItems passes the bound filter properties to the
 * facade's order query, and the grid shows the results as PedidoSelectionData rows. The filter
 * controls register themselves through Loaded handlers keyed by their Tag. UpdateTipoFiltro then
 * ties the origin or destination branch to the session branch, depending on whether sent or
 * received orders are shown. Bar-button handlers call a facade operation on the selected, focused
 * or checked rows, then either patch EstadoPedido locally and refresh the grid or run the search
 * again.
 */
using System;
using System.Linq;
using MileLio.Commons.UI.BaseWindows;
using DevExpress.Xpf.Grid;
using MileLio.Entities;
using System.Collections.Generic;
using MileLio.Commons.Interfaces;
using System.Windows;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using MileLio.Commons.UI.Controls;
using System.Windows.Media.Animation;
using System.Linq.Expressions;
using MileLio.Commons.UI.Interfaces;
using DevExpress.Xpf.Editors.Settings;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.Misc;
using DevExpress.XtraReports.UI;
using MileLio.Reports;
using MileLio.Reports.Documentos;
using MileLio.Commons.UI.Properties;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Common.BL.Model;
using DevExpress.Xpf.Bars;


namespace MileLio.Commons.UI.Busquedas
{
	public partial class PedidoSelection : SingletonEntitySelectionWindow<Pedido, PedidoSelection>
	{
		#region Propiedades

        /// <summary>
        /// Filter controls found by Tag in Controls_Loaded; they stay null until their Loaded event
        /// fires, and UpdateTipoFiltro does nothing while any of the last three is null.
        /// </summary>
        private NullComboBoxEditAdapter NullCmbEstadoPedido;
        private RadioButtonList RblTipoFiltro;
        private LookUpEditExtended CmbTreeSucursalOrigen;
        private LookUpEditExtended CmbTreeSucursalDestino;
	    
        /// <summary>
        /// Every branch known to the facade, loaded once in the constructor.
        /// </summary>
        public List<Sucursal> SucursalesLookup { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        public Sucursal SucursalDestino { get; set; }
		public DateTime? PedidoDesde { get; set; }
		public DateTime? PedidoHasta { get; set; }
		public bool MostrarCancelados { get; set; }		
		public ClienteMayorista Cliente { get; set; }
		public TipoFiltroPedido TipoFiltro { get; set; }
		public Sucursal SucursalLogin { get; set; }		
		public string NroPedidoExterno { get; set; }
		public EstadoPedido? EstadoPedido { get; set; }
		public bool MostrarPedidosSinAceptarPorSolicitante { get; set; }
		public bool ShowReAsignarSucursal { get; set; }

        public int? PedidoID { get; set; }

        public List<Temporada> Temporadas { get; set; }        
        public Temporada SelectedTemporada { get; set; }

        /// <summary>
        /// Configurable extra-column settings for the Pedido table, matched against column field
        /// names in DatosX_Loaded.
        /// </summary>
        public List<ConfiguracionCampoDatoX> ConfDatoX {get; set; }

        /// <summary>
        /// Detail grid captured in GridControl_Loaded; SetColumnsVisibility indexes its columns, so
        /// it must have loaded before a row is focused.
        /// </summary>
        private GridControl gridDetalle = null;

        #endregion
                
        #region Constructores 

        protected PedidoSelection(IIPointApp app, SelectionType selection)
			: base(app, selection)
		{
            // Fails before any data access when the session has no company.
            if(App.SessionManager.Empresa == null) throw new ErrorDeProgramacionException("La empresa no puede ser nula.");

            SucursalesLookup = this.Facade.GetAllObject<Sucursal>();

			this.TipoFiltro = TipoFiltroPedido.Enviados;
			this.MostrarPedidosSinAceptarPorSolicitante = false;
			this.MostrarCancelados = false;

			this.SucursalLogin = App.SessionManager.Sucursal;			
			this.Temporadas = PrincipalBase.AllTemporadas;

			DateTime n = DateTime.Now;
			// Lower date bound defaults to the first day of the previous month: on the 20th of
			// March, 1 March minus one month gives 1 February, and in January it rolls back to 1
			// December of the prior year.
			this.PedidoDesde = new DateTime(n.Year, n.Month, 1).AddMonths(-1);

			// Rows are editable only when the window is opened for browsing, not for picking an
			// entity.
			this.AllowEdit = this.SelectionMode == SelectionType.None;
			this.ShowNewEntityControl = false;
			this.ShowRemoveButton = true;

            // The comparison ignores case, so a NombreTabla of "PEDIDO" also matches.
            this.ConfDatoX = PrincipalBase.ConfiguracionCamposDato.Where(x => x.NombreTabla.EqualsIgnoreCase("Pedido")).ToList();

        	InitializeComponent();
            // The branch reassignment option is offered only in the MileLio_Local application.
            ShowReAsignarSucursal = app.ApplicationID == ApplicationID.MileLio_Local;
        }

		public PedidoSelection()
			: this(null, SelectionType.None)
		{ }

		#endregion
		#region Métodos públicos

		/// <summary>
		/// Opens on received orders; the search runs before the change notifications, so bound
		/// controls pick up the filter values after the rows are already loaded.
		/// </summary>
		public static PedidoSelection GetSelectionForRecepcion(IIPointApp app, bool mostrarSinAceptar, WaitCursorHelper wait)
		{
			PedidoSelection viewer = new PedidoSelection(app, SelectionType.None);
			viewer.TipoFiltro = TipoFiltroPedido.Recibidos;
			viewer.MostrarPedidosSinAceptarPorSolicitante = mostrarSinAceptar;
			viewer.ExecuteSearch(wait);
			viewer.RaisePropertyChanged("TipoFiltro");
			viewer.RaisePropertyChanged("MostrarPedidosSinAceptarPorSolicitante");
			return viewer;
		}

		/// <summary>
		/// Filters on Recibido state and keeps the constructor's sent-orders mode and default date
		/// bound.
		/// </summary>
		public static PedidoSelection GetPedidosPendientes(IIPointApp app, WaitCursorHelper wait)
		{
			PedidoSelection viewer = new PedidoSelection(app, SelectionType.None);
			viewer.EstadoPedido = Commons.Utils.EstadoPedido.Recibido;
			viewer.ExecuteSearch(wait);
			viewer.RaisePropertyChanged("EstadoPedido");
			return viewer;
		}

		/// <summary>
		/// Clears PedidoDesde so there is no lower date bound, and notifies the bindings before
		/// searching rather than after.
		/// </summary>
		public static PedidoSelection GetPedidosARecibir(IIPointApp app, EstadoPedido estadoPedido, WaitCursorHelper wait)
		{
			PedidoSelection viewer = new PedidoSelection(app, SelectionType.None);
			viewer.TipoFiltro = TipoFiltroPedido.Recibidos;
			viewer.EstadoPedido = estadoPedido;            
			viewer.PedidoDesde = null;
			viewer.RaisePropertyChanged("EstadoPedido");
			viewer.RaisePropertyChanged("TipoFiltro");
			viewer.RaisePropertyChanged("PedidoDesde");
			viewer.ExecuteSearch(wait);
			return viewer;
		}

		#endregion
		#region Métodos protegidos

		/// <summary>
		/// Builds the query from the current filter properties in the facade's positional order;
		/// with no PedidoID the order-id argument is null. The two nulls after PedidoHasta are
		/// passed as null here. The typed results are cast to the base row type the grid expects.
		/// </summary>
		public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
		{
        	EntityID<Pedido> pID = this.PedidoID != null ? new EntityID<Pedido>(this.PedidoID.Value) : null;
            return this.Facade.GetPedidosByFilter(pID
				, this.SucursalOrigen.GetEntityID()
				, this.SucursalDestino.GetEntityID()
				, this.Cliente.GetEntityID()
				, this.EstadoPedido, this.PedidoDesde
				, this.PedidoHasta, null, null
				, this.MostrarCancelados, this.NroPedidoExterno
				, this.MostrarPedidosSinAceptarPorSolicitante
				, this.SelectedTemporada.GetEntityID()).Cast<EntitySelectionData>().ToList();
		}
		
		/// <summary>
		/// Requeries a single order by its id, with both the cancelled and the
		/// not-accepted-by-requester flags set to true, so the row is found whatever the window's
		/// current filters are. Returns null for a non-Pedido entity or when the query returns
		/// nothing.
		/// </summary>
		public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
		{
			Pedido pedido = entity as Pedido;
			if (pedido == null) return null;

            PedidoSelectionData pedidoSel = this.Facade.GetPedidosByFilter(pedido.GetEntityID()
				, null, null, null
				, null, null
				, null, null, null
				, true, null
				, true
				, null).FirstOrDefault();

            return pedidoSel;
		}

		/// <summary>
		/// Returns true only when the user confirms and BorrarPedido completes. A cancelled
		/// confirmation returns false. An exception, including an InvalidCastException from the
		/// direct cast, goes to the exception handler and also yields false.
		/// </summary>
		public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
		{
			try
			{
				PedidoSelectionData pedido = (PedidoSelectionData)entity;
				if (pedido == null) return false;
				
                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.PedidoSelection_RollbackPedidoConfirmation, pedido.SerieYNroInterno, pedido.EstadoPedido), wait))
				{
                    EntityID<Pedido> eID = pedido.GetSelectionEntityID();
                    Facade.BorrarPedido(eID);

                    return true;
                }
                                
                return false;
			}
			catch (Exception e)
			{
                ExceptionHandler.HandleException(e, this);
                return false;
		    }
		}

		#endregion
        #region // EVENTOS // 

        #region Instancia de la ventana

        /// <summary>
        /// Runs on each focus change in the main grid and updates the detail columns for the newly
        /// focused order.
        /// </summary>
        private void GridControl_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                using (new WaitCursorHelper(this))
                {
                    PedidoSelectionData pedido = this.EntitySelectionControl.GridData.GetFocusedRow() as PedidoSelectionData;
                    if (pedido == null) return;

                    SetColumnsVisibility(pedido);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Each extra-data column is matched to a Pedido configuration by FieldName. When one is
        /// found, it gets that header and becomes visible and selectable in the column chooser.
        /// Otherwise it is hidden and kept out of the chooser, e.g. a column whose field has no
        /// configuration never appears.
        /// </summary>
        private void DatosX_Loaded(object sender, RoutedEventArgs e)
        {
            GridColumn column = sender as GridColumn;
            ConfiguracionCampoDatoX conf = this.ConfDatoX.Where(x => x.NombreCampo.EqualsIgnoreCase(column.FieldName)).FirstOrDefault();

            if (conf != null)
            {
                column.Header = conf.TextoMostrar;
            }
            column.Visible = column.ShowInColumnChooser = conf != null;
        }

		/// <summary>
		/// Dispatches on the control's Tag string to keep a reference to each filter control; tags
		/// not listed are ignored.
		/// </summary>
		private void Controls_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				var control = sender as FrameworkElement;				
				switch (control.Tag.ToString())
				{
					case "RblTipoFiltro":
						this.RblTipoFiltro = sender as RadioButtonList;
						break;
					case "CmbTreeSucursalOrigen":
						this.CmbTreeSucursalOrigen = sender as LookUpEditExtended;
						// Both branch lookups load every Sucursal, passing the Depositos and
						// Empresa selectors to the facade.
						this.CmbTreeSucursalOrigen.ItemsSource = this.Facade.GetAllObject<Sucursal>(x => x.Depositos, x => x.Empresa);
						break;
					case "CmbTreeSucursalDestino":
						this.CmbTreeSucursalDestino = sender as LookUpEditExtended;
						this.CmbTreeSucursalDestino.ItemsSource = this.Facade.GetAllObject<Sucursal>(x => x.Depositos, x => x.Empresa);
						break;
					case "NullCmbEstadoPedido":
						this.NullCmbEstadoPedido = sender as NullComboBoxEditAdapter;					
						break;
				}

				// Called after every control load, but UpdateTipoFiltro returns early until the
				// origin, destination and state controls all exist, so in practice the last of
				// them to load applies the filter mode.
				this.UpdateTipoFiltro();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void SucursalOrigen_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{				
				// Re-raises the change so bindings that depend on SucursalOrigen refresh after the
				// lookup selection changes.
				this.RaisePropertyChanged(x => x.SucursalOrigen);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Reapplies the origin/destination rules whenever the sent/received option changes.
		/// </summary>
		private void TipoFiltro_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				this.UpdateTipoFiltro();				
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Loads the selected order for editing, asks the facade for a copy, informs the user, then
		/// opens the copy in the order editor.
		/// </summary>
		private void bReplicarPedido_Clicked(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{ 
					PedidoSelectionData pedido = this.SelectedItem as PedidoSelectionData;
					QueryHelper h = new QueryHelper();
					Pedido pedidoOriginal = this.Facade.GetPedidoForEdit(pedido.GetSelectionEntityID(), h);
					Pedido pedidoReplicado = this.Facade.ReplicarPedido(pedidoOriginal);
					MessageHandler.ShowInformationMessage(ContainerWindow, Labels.PedidoSelection_AvisoCopiaPedido, wait);
					App.OpenPedido(pedidoReplicado, this.ContainerWindow, true, wait);					
				}
			}
			catch (Exception ex)
			{
                ExceptionHandler.HandleException(ex, this);
            }
		}

        #endregion
        #region Botones generales

        /// <summary>
        /// Removing the handler before adding it keeps repeated Loaded events from attaching
        /// SelectedItemChanged more than once.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.gridDetalle = sender as GridControl;
            this.EntitySelectionControl.GridData.SelectedItemChanged -= GridControl_SelectedItemChanged;
            this.EntitySelectionControl.GridData.SelectedItemChanged += GridControl_SelectedItemChanged;
        }

        /// <summary>
        /// Toggles the check flag used by the bulk actions on the focused row, then refreshes so
        /// the check mark repaints.
        /// </summary>
        private void ChangeSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursorHelper(this))
                {
                    PedidoSelectionData pedido = this.EntitySelectionControl.GridData.GetFocusedRow() as PedidoSelectionData;
                    if (pedido == null) return;

                    pedido.Selected = !pedido.Selected;
                    this.EntitySelectionControl.GridData.RefreshData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
        #region Botones laterales

        private void SeleccionarTodo_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Select_UnSelect_GridItems(GridSelectionType.Select_All);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void SeleccionarNada_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Select_UnSelect_GridItems(GridSelectionType.Select_None);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Only rows currently visible in the grid are changed, so rows hidden by a grid filter
        /// keep their flag. Select_All sets the flags to true, and any other value clears them.
        /// </summary>
        private void Select_UnSelect_GridItems(GridSelectionType selection)
        {
            List<PedidoSelectionData> viewableItems = GridControlHelper.GetVisibleRows<PedidoSelectionData>(this.EntitySelectionControl.GridData);

            foreach (PedidoSelectionData item in viewableItems)
            {
                item.Selected = selection == GridSelectionType.Select_All;
            }

            this.RefreshGridData();
        }

        #endregion
        #endregion
        #region Funciones Auxiliars

        /// <summary>
        /// Requires all three filter controls and a session branch. Enviados fixes the origin to
        /// the session branch and clears the destination. Recibidos does the reverse. Another
        /// TipoFiltro value leaves both branches as they are and disables both lookups, because
        /// each IsEnabled compares against a single mode.
        /// </summary>
        private void UpdateTipoFiltro()
		{
			if (this.CmbTreeSucursalOrigen == null || this.CmbTreeSucursalDestino == null || this.NullCmbEstadoPedido == null) return; 

			// The state list is assigned only once, on the first call that gets past the guard.
			if (this.NullCmbEstadoPedido.ItemsSource == null) this.NullCmbEstadoPedido.ItemsSource = EstadoPedidoLabelConverter.Values;

			// Reads the session branch directly rather than the SucursalLogin property captured at
			// construction.
			Sucursal sucursalLogin = this.App.SessionManager.Sucursal;
			if (sucursalLogin == null) return;

			switch (this.TipoFiltro)
			{
				case TipoFiltroPedido.Enviados:
					this.SucursalOrigen = sucursalLogin; this.SucursalDestino = null;
					break;
				case TipoFiltroPedido.Recibidos:
					this.SucursalDestino = sucursalLogin; this.SucursalOrigen = null;
					break;
			}

			this.RaisePropertyChanged(x => x.SucursalOrigen);
			this.RaisePropertyChanged(x => x.SucursalDestino);
			this.CmbTreeSucursalOrigen.IsEnabled = this.TipoFiltro == TipoFiltroPedido.Recibidos;
			this.CmbTreeSucursalDestino.IsEnabled = this.TipoFiltro == TipoFiltroPedido.Enviados;
		}

		/// <summary>
		/// Restricts the customer picker to wholesale customers. It returns the full
		/// ClienteMayorista loaded by id, or null when the popup is cancelled or nothing is
		/// selected.
		/// </summary>
		private object SearchClienteClick(WaitCursorHelper wait)
		{
			ClienteSelection select = ClienteSelection.GetSingle(App, wait);
			select.SetTipoCliente(ClienteSelection.TipoClienteFiltro.MAYORISTA);
			if (select.ShowPopup(ContainerWindow, wait))
			{
				if (select.SelectedItem != null) return this.Facade.GetObjectByID<ClienteMayorista>(select.SelectedItem.ID);
			}
			return null;
		}
		
		/// <summary>
		/// Looks the wholesale customer up by code through the facade.
		/// </summary>
		private object SearchClienteByCode(string code, WaitCursorHelper wait)
		{
			return this.Facade.GetObjectByCode<ClienteMayorista>(code);
		}

        /// <summary>
        /// Both detail columns are looked up by field-name key and shown only when at least one
        /// line has an SKU with a Talle whose ID is above zero. Lines with a null SKUEmpresa or
        /// Talle produce a null comparison, which counts as false.
        /// </summary>
        private void SetColumnsVisibility(PedidoSelectionData pedido)
        {
            if (pedido == null) return;

            var talleVisible = "SKUEmpresa.Talle";
            var codigoInternoVisible = "SKUEmpresa.CodigoInterno";

            gridDetalle.Columns[codigoInternoVisible].Visible = pedido.Lineas.Where(x => x.SKUEmpresa?.Talle?.ID > 0).Any();
            gridDetalle.Columns[talleVisible].Visible = pedido.Lineas.Where(x => x.SKUEmpresa?.Talle?.ID > 0).Any();
        }

        #endregion
        #region Eventos BarButtons
        /// <summary>
        /// After the facade call, the row is updated locally without a requery: Recibido becomes
        /// Enviado, and any other state becomes Pendiente.
        /// </summary>
        private void bVolverEstadoAnterior_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PedidoSelectionData pedido = this.SelectedItem as PedidoSelectionData;
                    if (pedido == null) return;

                    Facade.VolverPedidoAEstadoAnterior(pedido.GetSelectionEntityID());
                    pedido.EstadoPedido = pedido.EstadoPedido == Commons.Utils.EstadoPedido.Recibido ? Commons.Utils.EstadoPedido.Enviado : Commons.Utils.EstadoPedido.Pendiente;
                    this.RefreshGridData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// With no session branch, or when the session branch is the order's origin, the order is
        /// accepted and becomes Recibido. Any other branch confirms it as requester, and it becomes
        /// Enviado.
        /// </summary>
        private void bConfirmarPedido_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PedidoSelectionData pedido = this.SelectedItem as PedidoSelectionData;
                    if (pedido == null) return;

                    if(App.SessionManager.Sucursal == null || App.SessionManager.Sucursal.IDSucursal == pedido.IDSucursalOrigen)
                    {
                        Facade.AceptarPedido(pedido.GetSelectionEntityID());
                        pedido.EstadoPedido = Commons.Utils.EstadoPedido.Recibido;
                    }
                    else
                    {
                        Facade.ConfirmarPedidoPorSolicitante(pedido.GetSelectionEntityID());
                        pedido.EstadoPedido = Commons.Utils.EstadoPedido.Enviado;
                    }

                    this.RefreshGridData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Reopens the order and marks the row Recibido locally.
        /// </summary>
        private void bAbrirPedido_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PedidoSelectionData pedido = this.SelectedItem as PedidoSelectionData;
                    if (pedido == null) return;

                    Facade.AbrirPedido(pedido.GetSelectionEntityID());
                    pedido.EstadoPedido = Commons.Utils.EstadoPedido.Recibido;

                    this.RefreshGridData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void bCerrarPedido_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PedidoSelectionData pedido = this.SelectedItem as PedidoSelectionData;
                    if (pedido == null) return;

                    Facade.CerrarPedido(pedido.GetSelectionEntityID());
                    pedido.EstadoPedido = Commons.Utils.EstadoPedido.Cerrado;

                    this.RefreshGridData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Acts on rows whose check flag is set, not on grid selection. The message shows how many
        /// checked rows are not yet Cerrado against the total, e.g. 3 of 5 when two are already
        /// closed. The loop then calls CerrarPedido for every checked row and clears its flag. If a
        /// call throws, earlier rows stay closed and the grid is not refreshed.
        /// </summary>
        private void CerrarPedidos_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    List<PedidoSelectionData> selectedItems = this.EntitySelectionControl.ItemsSource.Cast<PedidoSelectionData>().Where(x => x.Selected == true).ToList();
                    if (!selectedItems.Any()) return;

                    int itemsToClose = selectedItems.Where(x => x.EstadoPedido != Commons.Utils.EstadoPedido.Cerrado).ToList().Count();

                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.PedidoSelection_ConfirmacionCerrarPedidos, itemsToClose, selectedItems.Count()), wait))
                    {
                        foreach (PedidoSelectionData p in selectedItems)
                        {
                            if (p.Selected)
                            {
                                Facade.CerrarPedido(p.GetSelectionEntityID());
                                p.EstadoPedido = Commons.Utils.EstadoPedido.Cerrado;
                                p.Selected = false;
                            }
                        }

                        this.RefreshGridData();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// One user is picked for all checked rows, a facade call is made for each row, and then
        /// the search runs again to show the new assignments.
        /// </summary>
        private void bAsignarUsuarioPickingMasivo_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    List<PedidoSelectionData> selectedItems = this.EntitySelectionControl.ItemsSource.Cast<PedidoSelectionData>().Where(x => x.Selected == true).ToList();
                    if (!selectedItems.Any()) return;
                    int cantidadSelected = selectedItems.Count();

                    UsuarioSelection select = UsuarioSelection.GetSingle(App.CreateNew(this.Facade), wait);
                    
                    if (select.ShowPopup(ContainerWindow, wait))
                    {
                        foreach(PedidoSelectionData p in selectedItems)
                        {
                            this.Facade.AsingarUsuarioPickingPedido(p.ID, select.SelectedItem.ID);
                        }
                        this.ExecuteSearch();
                    }
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Uses the grid's focused row rather than SelectedItem, then reruns the search after
        /// assigning.
        /// </summary>
        private void bAsignarUsuarioPicking_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var pedido = GridControlHelper.GetFocusedItem<PedidoSelectionData>(this.EntitySelectionControl.GridData);

                    UsuarioSelection select = UsuarioSelection.GetSingle(App.CreateNew(this.Facade), wait);

                    if (select.ShowPopup(ContainerWindow, wait))
                    {
                        this.Facade.AsingarUsuarioPickingPedido(pedido.ID, select.SelectedItem.ID);
                        this.ExecuteSearch();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Clears the picking user of the focused row and reloads the results.
        /// </summary>
        private void bDesasignarUsuarioPicking_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var pedido = GridControlHelper.GetFocusedItem<PedidoSelectionData>(this.EntitySelectionControl.GridData);
                    this.Facade.DesasingarUsuarioPickingPedido(pedido.ID);
                    this.ExecuteSearch();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// The popup is prefilled with the current observations. A null value from the field is
        /// stored as an empty string, and the search runs again even when the dialog is cancelled.
        /// </summary>
        private void bModificarObservaciones_Clicked(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var pedido = GridControlHelper.GetFocusedItem<PedidoSelectionData>(this.EntitySelectionControl.GridData);

                    MessageInputPopup input = new MessageInputPopup("Modificar Observaciones", null, true, true);

                    string desc = pedido.Descripcion;
                    input.AddDescripcionField("Observaciones", null, true, null, null, desc);

                    if (input.ShowWindowDialog(wait).GetValueOrDefault())
                    {
                        desc = StringUtils.ToStringOrEmpty(input.GetFieldValue("Observaciones"));

                        this.Facade.ModificarObservacionPedido(pedido.ID, desc);
                    }
                    this.ExecuteSearch();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Acts only when the right-click comes from the EntitySelection control and a row is
        /// focused. Each label looked up here must exist among RowCellMenuCustomizations, since
        /// First throws otherwise.
        /// </summary>
        private void PreviewMouseRightButtonUp_(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            EntitySelection entitySelection = e.Source as EntitySelection;
            if (entitySelection == null) return;

            var pedido = GridControlHelper.GetFocusedItem<PedidoSelectionData>(this.EntitySelectionControl.GridData);
            if (pedido == null) return;

            List<CustomBarItem> lists = entitySelection.RowCellMenuCustomizations.Cast<CustomBarItem>().ToList();

            var item = lists.Where(x => x.Item.Content != null && x.Item.Content.Equals(Labels.PedidoSelection_AsignarUsuarioPicking)).First();
            // Assign is offered only for Recibido orders with no picking user, and Unassign only
            // for Recibido orders that have one, so at most one of them is visible.
            item.Item.IsVisible = pedido.EstadoPedido == Commons.Utils.EstadoPedido.Recibido && pedido.UsuarioPicking.IsNullOrEmpty();

            var item2 = lists.Where(x => x.Item.Content != null && x.Item.Content.Equals(Labels.PedidoSelection_DesasignarUsuarioPicking)).First();
            item2.Item.IsVisible = pedido.EstadoPedido == Commons.Utils.EstadoPedido.Recibido && !pedido.UsuarioPicking.IsNullOrEmpty();

            var item3 = lists.Where(x => x.Item.Content != null && x.Item.Content.Equals(Labels.PedidoSelection_ConfirmarPedido)).First();
            // For users at a branch other than the origin, Confirmar shows only on Pendiente or
            // Observado orders and VolverEstadoAnterior only on Enviado ones. With no session branch, or at
            // the origin branch, both are always shown.
            item3.Item.IsVisible = (App.SessionManager.Sucursal != null && pedido.IDSucursalOrigen != App.SessionManager.Sucursal.ID) ? (pedido.EstadoPedido == Commons.Utils.EstadoPedido.Pendiente || pedido.EstadoPedido == Commons.Utils.EstadoPedido.Observado) : true;

            var item4 = lists.Where(x => x.Item.Content != null && x.Item.Content.Equals(Labels.PedidoSelection_VolverEstadoAnterior)).First();
            item4.Item.IsVisible = (App.SessionManager.Sucursal != null && pedido.IDSucursalOrigen != App.SessionManager.Sucursal.ID) ? pedido.EstadoPedido == Commons.Utils.EstadoPedido.Enviado : true;
        }

        /// <summary>
        /// Loads the order with its print data and the stock at its origin branch. When the session
        /// has a POS id, it looks for a printer mapping by document type and POS and prints
        /// directly with that mapping's layout. In every other case, including no POS, no mapping,
        /// or a mapping without a layout, it falls back to the report-selection popup.
        /// </summary>
        public static void PrintPedido(EntityID<Pedido> idPedido, CommonFacade Facade, IIPointApp App, bool throwErrorOnMapeoNotFound, FrameworkElement parent)
        {
            Pedido pedido = Facade.LoadPedidoPropertiesForImpresion(idPedido.ID);
			Facade.LoadStockIntoLineasPedido(pedido.SKUs, pedido.IDSucursalOrigen);

            XtraReport report = null;
            IReporteLayout reporteLayout = null;

            if (App.SessionManager.POSid.HasValue)
            {
                MapeoImpresoraLocal mapeo = Facade.FindMapeoImpresora(pedido.IDTipoDocumento, App.SessionManager.POSid.Value);
                if (mapeo != null && mapeo.IDReporteLayout != null) reporteLayout = Facade.GetEmptyObjectByID<ReporteLayout>(mapeo.IDReporteLayout.Value);

                // A missing mapping throws only when the caller asks for it; otherwise it falls
                // through to the popup.
                if (mapeo == null && throwErrorOnMapeoNotFound) throw new BusinessException(StringUtils.FormatString("No se encontró el Mapeo de Impresora para {0}. Realice la configuración desde el Menú Otros / Configuración de Impresoras", pedido.TipoDocumento.Nombre));

                if (reporteLayout != null)
                {
                    report = reporteLayout.GetXtraReport();
                    report.DataSource = new List<Pedido>() { pedido };
                    
                    if (report is IDocumentoReport)
                    {
                        ((IDocumentoReport)report).ParamNroVia = 1;
                        ((IDocumentoReport)report).ParamTextoVia = "Original";
                        ((IDocumentoReport)report).ParamMaxLineasPorPagina = 100;
                    }
                    // The document is built first and parameter prompting is turned off, so Print
                    // sends to the mapped system printer without asking the user.
                    report.CreateDocument();
                    report.RequestParameters = false;
                    report.Print(mapeo.NombreImpresoraSistema);
                }
			}

            if (reporteLayout == null)
            {
                ReportHelper.SelectReportSelectionData selectReportSelectionData = ReportHelper.selectReportPopup(Facade, App.SessionManager, TipoReporte.Pedido, false, true, true, parent);
				// Cancelling the report selection ends printing without output.
				if (selectReportSelectionData == null) return;
				
                PrintingStatus status = new PrintingStatus(selectReportSelectionData, false);
                status.SetData(new List<Pedido>() { pedido });
                status.ShowDialog();
            }
        }

        private void ImprimirPedido_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    PedidoSelectionData pedido = GridControlHelper.GetFocusedItem<PedidoSelectionData>(this.EntitySelectionControl.GridData);
                    if (pedido == null) return;

                    // Passes false, so an order with no printer mapping goes to the
                    // report-selection popup instead of failing.
                    PrintPedido(pedido.GetSelectionEntityID(), this.Facade, this.App, false, this);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CancelarPedido_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Opens the cancellation popup on its own; the focused or checked rows are not
                    // passed to it.
                    CancelarProductoPopUp cancelarPedido = new CancelarProductoPopUp(App);
                    cancelarPedido.ShowPopup(ContainerWindow, wait);
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Only checked rows in Pendiente, Enviado or Recibido state are reassigned. With none of
        /// those, an informational message is shown. With all checked rows eligible, there is no
        /// confirmation. With some, e.g. 3 of 4, the user confirms first.
        /// </summary>
        private void AsignarSucursalYDepositoPedido_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    List<PedidoSelectionData> selectedItems = this.EntitySelectionControl.ItemsSource.Cast<PedidoSelectionData>().Where(x => x.Selected == true).ToList();
                    if (!selectedItems.Any()) return;

                    List<EstadoPedido> estadoPermitidos = new List<EstadoPedido>()
                    {
                         Commons.Utils.EstadoPedido.Pendiente, Commons.Utils.EstadoPedido.Enviado, Commons.Utils.EstadoPedido.Recibido
                    };

                    int itemsToChange = selectedItems.Where(x => estadoPermitidos.Contains(x.EstadoPedido)).ToList().Count();

                    if (itemsToChange == 0)
                        MessageHandler.ShowInformationMessage(ContainerWindow, Labels.PedidoSelection_ErrorReAsignarSucursalPedidos, wait);
                    else if (itemsToChange > 0 && itemsToChange <= selectedItems.Count())
                    {
                        if(itemsToChange != selectedItems.Count() && !MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.PedidoSelection_ConfirmacionReAsignarSucursalPedidos, itemsToChange, selectedItems.Count()), wait)) return;

                        // The popup receives the current destination ids of the eligible rows that
                        // have one.
                        SucursalPedidoPopUp select = new SucursalPedidoPopUp(App, selectedItems.Where(x => x.IDSucursalDestino.HasValue && estadoPermitidos.Contains(x.EstadoPedido)).Select(x => x.IDSucursalDestino.Value).ToList());

                        if (select.ShowPopup(ContainerWindow, wait))
                        {
                            // Sends only the eligible order ids with the chosen branch and depot,
                            // then reloads the results.
                            this.Facade.AsignarSucursalYDepositoPedido(selectedItems.Where(x => estadoPermitidos.Contains(x.EstadoPedido)).Select(x => x.ID).ToList(), select.Sucursal.IDSucursal, select.Deposito.IDDeposito);
                            this.ExecuteSearch();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
