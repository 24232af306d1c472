/*
 * Edits stock remittance notes (remitos) in a form bound to a Remito entity. The constructor loads
 * lookups and parameters through Facade, builds the article grid and defers the first UpdateEstado
 * until the form has loaded. RetrieveSelectedEntity then loads the note and checks it against the
 * requested Accion and the session branch. Accion must be set before retrieval because receiving
 * is only checked then. When the forced main-server flag applies, the Facade swap happens before
 * any query, so every later lookup uses that connection.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.Interfaces;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using MileLio.Commons.UI.Misc;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Interaction logic for RemitoEditCustom.xaml
    /// </summary>
    public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged
    {
        public bool SolicitarConfirmacionUnidades { get; set; }
        public bool VentaMayoristaProducto { get; set; }
        public bool IsEditable { get { return !IsReadOnly; } }
        public bool RemitoDeOMS { get; set; }
        /// <summary>
        /// Stays false until the AfterLoaded handler runs, so it marks whether the form has
        /// finished loading at least once.
        /// </summary>
        bool firstUpdateEstadoRun = false;

        bool _IsReadOnly;
        public bool IsReadOnly
        {
            // Controlar mode is read-only whatever the stored flag holds, so setting IsReadOnly to
            // false does not make a note under control editable.
            get { return _IsReadOnly || Accion == AccionRemito.Controlar; }
            set
            {
                _IsReadOnly = value;
                this.RaisePropertyChanged(this, x => x.IsReadOnly);
            }
        }

        public AccionRemito Accion { get; set; } // Siempre dice cual es la accion solicitada por el usuario
        AccionRemito AccionPrevia { get; set; } // Cuando el usuario hace click sobre Remitir o Recibir las acciones modifican la accion de la instancia y esta presanse a ser la previa.

        bool tienePermisoAuditoriaRemitos = false;
        bool tienePermisoRecepcionRemitosDesdeManager = false;
        public string MonedaSimbolo
        {
            // Falls back to "$" when there is no current entity, it has no currency, or the
            // currency has no symbol.
            get { return ((Documento)Actual)?.Moneda?.Simbolo ?? "$"; }
        }

        public TipoRemito TipoRemito { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        Moneda MonedaLocal { get; set; }
        bool AutorizadoContinuarSinStock { get; set; }

        EntityID<Deposito> IDDepositoOriginal { get; set; } // Guardado para los E&R, evita tener que traerse todo el documento nuevamente.

        public ObservableCollection<ArticuloRemito> ListArticulos { get; set; }
        public ObservableCollection<Direccion> DireccionLookup { get; set; }

        public SKUEmpresa NewArticulo { get; set; }
        public string ProxNroImpreso { get; set; }
        double? _cantArticulo;
        public double? CantArticulo
        {
            get { return _cantArticulo; }
            set
            {
                _cantArticulo = value;
                this.RaisePropertyChanged(this, x => x.CantArticulo);
            }
        }

        #region SKUEmpresasHelper
        SKUEmpresaHelper _skuHelper;
        #endregion

        public string PedidoTitle { get; set; }
        public DepositoUbicacion Ubicacion { get; set; }
        public List<DepositoUbicacion> UbicacionLookup { get; set; }
        public List<Sucursal> SucursalLookup { get; set; }
        public List<Sucursal> SucursalDestinoLookup { get; set; }

        public EstadoGUI Estado { get; set; }
        /// <summary>
        /// Returns an empty string when there is no confirming user or that user has no employee;
        /// otherwise the employee is cast to ClienteRetail to read its full name.
        /// </summary>
        public string NombreUsuarioConfirmacion { get { return Actual?.UsuarioConfirmacion?.Empleado == null ? "" : ((ClienteRetail)Actual.UsuarioConfirmacion.Empleado).NombreApellido; } }
        public double TotalArticulosEnviar { get; set; }

        List<Sucursal> AllSucursales;
        List<DepositoUbicacion> _AllUbicaciones;

        #region Crontroles y componentes
        EntitySelectionEdit _artSelection;
        TextEdit _cant;
        bool _remitiendo;
        public Sucursal SucursalDestino { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        List<System.Windows.Controls.StackPanel> PanelesUbicacionRemitir = new List<System.Windows.Controls.StackPanel>();

        bool _IsRaisingActual;

        bool _UsaCircuitoRemitos;
        public string SucursalMaskPrecisionCantidadLinea { get; set; }
        public bool ParamNoAdmitirDiferenciasRecepcion { get; set; }
        public bool ParamfacturarInmediatamente { get; set; }

        int _PrecisionCantidadArticulo;
        public bool ParamSolicitarUsuarioAlSurtirORecepcionar { get; set; }

        ClienteSelctionEdit ClienteSel;
        bool ClienteSelInitialized = false;

        bool usuarioAutorizado = false;
        public bool ToggleButtonCheckControl { get; set; }

        System.Windows.Controls.Primitives.ToggleButton toggleB;

        public bool VerPrecios { get; set; }

        public bool ElegirReporteImpresora { get; set; }

        // Bool utilizado para identificar si se estan seteando temporalmente las ubicaciones aptas para remitir y no reseteadas por el SelectedItemChanged.
        bool IsSettingTempUbicaciones;
        public bool IsQuickSearchEnabled { get; set; }
        #endregion

        public bool RequiereFactura { get; set; }

        List<Direccion> _addedDir = new List<Direccion>();

        #region Acciones détras de los botones Enviar y Recepcionar
        /// <summary>
        /// A fixed pair of difference actions, built once and shared by every instance.
        /// </summary>
        static ArticuloRemito.AccionesDiferenciasRemito[] _enviadaMayorRecibidaLookup = new[]
        {
            ArticuloRemito.AccionesDiferenciasRemito.AjustarStock,
            ArticuloRemito.AccionesDiferenciasRemito.GenerarNC
        };

        /// <summary>
        /// The second fixed pair of difference actions, also shared by every instance.
        /// </summary>
        static ArticuloRemito.AccionesDiferenciasRemito[] _enviadaMenorRecibidaLookup = new[]
        {
            ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion,
            ArticuloRemito.AccionesDiferenciasRemito.GenerarND
        };
        #endregion

        /// <summary>
        /// Throws ErrorDeProgramacionException when the session has no company. The connection is
        /// chosen before anything is loaded, so the document type, local currency, branches and
        /// parameters all come from the same source.
        /// </summary>
        public RemitoEdit(IIPointApp app, long tipoDoc, bool forceMainServerConnection = false) : base(app)
        {
            if (App.SessionManager.Empresa == null)
                throw new ErrorDeProgramacionException("No se pueden editar remitos si la empresa es nula.");
            // Kept so RetrieveSelectedEntity can reject notes tied to a web order when the form
            // was not opened against the main server.
            llamadoAlConstructorConforceMainServerConnection = forceMainServerConnection;

            // Both conditions are needed: the flag alone does nothing outside the Presentation
            // application.
            if (forceMainServerConnection && app.ApplicationID == ApplicationID.Presentation) // Solo debe pasar cuando todavia existen Remitos en la DB Local de los OMS
            {
                Facade = App.SessionManager.FacadeMainServerConnection;
                _QueryHelper.SetMainServerContext(Facade.GetMainServerConnectionString(), app.SessionManager.Usuario);
            }

            IsReadOnly = false;
            IsPopupMaximized = true;
            CloseOnSave = false;
            CanDelete = true;
            VerPrecios = true;
            // A tipoDoc of zero or less leaves TipoDocumento null. The labels are then not set
            // here, and RetrieveSelectedEntity may fill them from the loaded note.
            if (tipoDoc > 0)
                TipoDocumento = Facade.GetEmptyObjectByID<TipoDocumento>(tipoDoc, _QueryHelper, true, x => x.RolesAutorizados);

            MonedaLocal = Facade.GetMonedaLocal(_QueryHelper);

            DireccionLookup = new ObservableCollection<Direccion>();
            SucursalLookup = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true,
                x => x.Depositos[0].Direccion,
                x => x.Direccion,
                x => x.Depositos[0].UbicacionDefault,
                x => x.Depositos[0].SucursalesDepositoVentas
            );
            // Both fields point to the same list instance, so changing its contents through one is
            // seen through the other; only reassigning SucursalLookup separates them.
            AllSucursales = SucursalLookup;

            ListArticulos = new ObservableCollection<ArticuloRemito>();
            _AllUbicaciones = new List<DepositoUbicacion>();

            Estado = new EstadoGUI();

            // New lines start with a quantity of 1.
            CantArticulo = 1;

            if (App.SessionManager.Sucursal != null)
                VentaMayoristaProducto = app.SessionManager.Sucursal.TipoSucursal == TipoSucursal.Mayorista;
            // Editar is the default. Callers that want Recibir or Controlar must change Accion
            // before the entity is retrieved.
            Accion = AccionRemito.Editar;
            Titulo = " ";

            #region Parametros
            // All needed parameters are fetched in a single call, and paramColl is passed to each
            // GetValorParametro below.
            var paramColl = Facade.GetParametros(_QueryHelper, ParametrosCodes.USO_CIRCUITO_REMITO, ParametrosCodes.NO_ADMITIR_DIF_RECEPCION_REMITO, ParametrosCodes.FACTURAR_INMEDIATAMENTE_REMITO, ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR, ParametrosCodes.SOLICITAR_CONFIRMACION_UNIDADES_REMITO, ParametrosCodes.ELEGIR_REPORTE_IMPRESORA_REMITO, ParametrosCodes.BUSQUEDA_RAPIDA_REMITOS, ParametrosCodes.PERMITIR_REMITIR_CON_STOCK_NEGATIVO, ParametrosCodes.SOLICITAR_USUARIO_AL_EMITIR_REMITO);
            // Parameters are read at branch level when the session has a branch, otherwise at
            // company level.
            ISTEntity sucEmp = App.SessionManager.Sucursal;
            if (sucEmp == null)
                sucEmp = App.SessionManager.Empresa;
            _UsaCircuitoRemitos = Facade.GetValorParametro(sucEmp, ParametrosCodes.USO_CIRCUITO_REMITO, true, paramColl).GetBoolean();
            ParamSolicitarUsuarioAlSurtirORecepcionar = Facade.GetValorParametro(sucEmp, ParametrosCodes.SOLICITAR_USUARIO_AL_EMITIR_REMITO, true, paramColl).GetBoolean();
            paramRemitiConStockNegativo = Facade.GetValorParametro(sucEmp, ParametrosCodes.PERMITIR_REMITIR_CON_STOCK_NEGATIVO, true, paramColl).GetBoolean();
            ParamNoAdmitirDiferenciasRecepcion = Facade.GetValorParametro(sucEmp, ParametrosCodes.NO_ADMITIR_DIF_RECEPCION_REMITO, true, paramColl).GetBoolean();
            ParamfacturarInmediatamente = Facade.GetValorParametro(sucEmp, ParametrosCodes.FACTURAR_INMEDIATAMENTE_REMITO, true, paramColl).GetBoolean();
            // The configured number of decimals both sets the precision and, on the next line,
            // builds the display mask for line quantities.
            _PrecisionCantidadArticulo = Facade.GetValorParametro(sucEmp, ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR, true, paramColl).GetInt();
            SucursalMaskPrecisionCantidadLinea = StringUtils.GetShortDecimalMask(_PrecisionCantidadArticulo);
            SolicitarConfirmacionUnidades = Facade.GetValorParametro(sucEmp, ParametrosCodes.SOLICITAR_CONFIRMACION_UNIDADES_REMITO, true, paramColl).GetBoolean();
            ElegirReporteImpresora = Facade.GetValorParametro(sucEmp, ParametrosCodes.ELEGIR_REPORTE_IMPRESORA_REMITO, true, paramColl).GetBoolean();
            IsQuickSearchEnabled = Facade.GetValorParametro(sucEmp, ParametrosCodes.BUSQUEDA_RAPIDA_REMITOS, true, paramColl).GetBoolean();
            #endregion

            // Named controls such as LblTipoDoc, GrdArticulos and ItemSucursalOrigen are used only
            // after this call, which is why the labels and grid setup follow it.
            InitializeComponent();

            SetManinGridForCasosUsoGridView(GrdArticulos); 

            if (TipoDocumento != null)
            {
                LblTipoDoc.Text = TipoDocumento.Nombre;
                HeaderExpander.Header = TipoDocumento.Nombre;
            }

            if (app.ApplicationID == ApplicationID.Presentation)
            {
                ItemSucursalOrigen.Visibility = Visibility.Collapsed;
            }

            // The callback maps a grid row index to the SKU of the matching line, so the index
            // must be valid in ListArticulos and the grid must list articles in the same order.
            _skuHelper = new SKUEmpresaHelper(GrdArticulos, showCategories, BarManager, (idx) =>
            {
                return ListArticulos[idx].Linea.SKUEmpresa;
            });          

            (Resources["remitoEditAccionesDiferenciasLabelConverter"] as RemitoEditAccionesDiferenciasLabelConverter).Grid = GrdArticulos;
            (Resources["RemitoLineaUbicacionConverter"] as RemitoEditLineaUbicacionConverter).CasoUso = this; 

            // The flag is raised before UpdateEstado is called, so the first state update already
            // runs with firstUpdateEstadoRun set to true.
            AfterLoaded += (a,b) => {
                firstUpdateEstadoRun = true;
                UpdateEstado();
            };

        }

        /// <summary>
        /// Loads the note for editing and throws EntityNotFoundException when none exists. It
        /// starts tracking changes on the lines, then rejects the note if it conflicts with the
        /// connection, the action or the branch. Finally it adopts the note's document type for the
        /// header.
        /// </summary>
        protected override Remito RetrieveSelectedEntity(long id)
        {
            var remito = Facade.GetRemitoForEdit(new EntityID<Remito>(id), _QueryHelper);
            if (remito == null)
                throw new EntityNotFoundException(typeof(Remito), id);

            // Tracking starts before the checks below, so it is already active even if one of them
            // throws.
            remito.Lineas.StartCollectionTrackings();

            // A note with a web order id is only accepted when the constructor received
            // forceMainServerConnection = true.
            if (remito.IDOrdenWeb != null && !llamadoAlConstructorConforceMainServerConnection)
            {
                throw new BusinessException("Error al cargar Remito de OMS conectado a la base Local. Vuelva a acceder al Remito desde la consulta de Remitos");
            }

            // Receiving needs the note ENVIADO (Resuelto is the same state) and, when a session
            // branch exists, that branch must be the destination warehouse's branch.
            if (Accion == Interfaces.AccionRemito.Recibir)
            {
                if (remito.EstadoRemito != EstadoRemito.Resuelto)
                    throw new BusinessException("El remito debe estar ENVIADO para poder ser Recepcionado");
                if (App.SessionManager.Sucursal != null)
                {
                    // The branch is compared through the destination warehouse's IDSucursal. For
                    // example, a note whose destination warehouse belongs to branch 5, opened in
                    // branch 3, is refused and the message names branch 5.
                    if (remito.DepositoDestino.IDSucursal != App.SessionManager.Sucursal.ID)
                        throw new BusinessException(StringUtils.FormatString("El remito seleccionado no se puede recepcionar aqui. Se debe recepcionar en {0}", remito.DepositoDestino.Sucursal.Nombre));
                }
            }

            // A note without a document type keeps the one from the constructor, and the header
            // labels are left as they were.
            if (remito.TipoDocumento != null)
            {
                TipoDocumento = remito.TipoDocumento;
                LblTipoDoc.Text = TipoDocumento.Nombre;
                HeaderExpander.Header = TipoDocumento.Nombre;
            }
            return remito;
        }



        /// <summary>
        /// Read from a parameter in the constructor; it is loaded along with the others but not
        /// read anywhere else in this class.
        /// </summary>
        bool paramRemitiConStockNegativo;
        /// <summary>
        /// Set once in the constructor and only read by RetrieveSelectedEntity.
        /// </summary>
        bool llamadoAlConstructorConforceMainServerConnection;
    }
}
