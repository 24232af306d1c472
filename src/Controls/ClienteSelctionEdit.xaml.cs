/*
 * Lets the user pick one client of three kinds (employee, retail or wholesale). A type selector
 * decides which of three entity selection edits is visible and active. Init must run once before
 * any search: it copies the caller's window, app and facade, loads three "require data"
 * parameters, picks the starting type and can preload a client by id. Each edit has two lookups, a
 * search by typed code that tries several filters in turn and a search button that opens the
 * shared ClienteSelection popup; when RequerirDatos is on, retail and wholesale results are
 * checked by CheckClienteValidity. The chosen entity is kept in one of three typed properties,
 * which the Cliente property reads and writes, and the control raises events for type changes,
 * client changes, invalid clients and clients not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Interfaces;
using System.Windows.Controls.Primitives;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Windows.Threading;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Properties;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Lógica de interacción para ClienteSelectionEdit.xaml
    /// </summary>
    public partial class ClienteSelctionEdit : UserControl
    {
        //////////////////////////////////////////////////  Variables
        QueryHelper _QueryHelper;
        /// <summary>
        /// Set once by Init, to the includes passed in or to a new default instance when none is
        /// given.
        /// </summary>
        ClienteSelectionIncludes Includes;
        /// <summary>
        /// Flags loaded by Init from company parameters and read by CheckClienteValidity; they stay
        /// false if loading them throws, so nothing is then required.
        /// </summary>
        private bool requerirFechaNacimientoParam;
        private bool requerirCelularParam;
        private bool requerirDireccionParam;

        /// <summary>
        /// Parameterless signature shared by TipoClienteChanged, ClienteChanged and ClienteInvalid.
        /// </summary>
        public delegate void ChangedHandler();
        public event ChangedHandler TipoClienteChanged;
        public event ChangedHandler ClienteChanged;
        /// <summary>
        /// Raised when a found client lacks required data; the retail searches show an information
        /// message instead when no handler is attached, while the wholesale searches show nothing.
        /// </summary>
        public event ChangedHandler ClienteInvalid;
        /// <summary>
        /// Forwarded from the retail edit's not-found notification, and only while RequerirDatos is
        /// false.
        /// </summary>
        public event EventHandler<EntityNotFoundEventArgs> ClienteNotFound;


        //////////////////////////////////////////////////  Propiedades
        public TipoCliente TipoCliente { get; set; }
        /// <summary>
        /// These three properties hold the selected entity for each type; the Cliente property
        /// below reads and writes them.
        /// </summary>
        public ClienteFinalRetail ClienteFinalRetail { get; set; }
        public ClienteMayorista ClienteMayorista { get; set; }
        public Empleado Empleado { get; set; }
        public IIPointApp App { get; private set; }
        public CommonFacade Facade { get; private set; }
        public Window ContainerWindow { get; private set; }
        /// <summary>
        /// Si viene null se muestran todos los clientes
        /// </summary>
        public TipoCliente[] ClientesMostrados { get; set; }

        /// <summary>
        /// Required and HasMaxWidth only reach the three edits when Clear runs, so changing them
        /// afterwards has no effect until the next Clear or type change.
        /// </summary>
        public bool Required { get; set; }
        public bool HasMaxWidth { get; set; }

        public bool EmpleadosGrupoComercial { get; set; }

        /// <summary>
        /// The getter returns the first non-null of Empleado, ClienteFinalRetail and
        /// ClienteMayorista in that order, or null when none is set.
        /// </summary>
        public Cliente Cliente
        {

            get
            {

                if (Empleado != null)
                    return Empleado;
                if (ClienteFinalRetail != null)
                    return ClienteFinalRetail;
                if (ClienteMayorista != null)
                    return ClienteMayorista;

                return null;
            }
            set
            {
                // Null resets all three entity properties and edits through Clear.
                if (value == null)
                {
                    Clear();
                }
                else if (value is Empleado)
                {
                    // Each branch switches TipoCliente and shows the entity in its edit; the other
                    // two entity properties are not reset here, so the getter's order decides
                    // which one is returned if more than one is set.
                    TipoCliente = TipoCliente.Empleado;
                    Empleado = (Empleado)value;
                    BtnSelectEmpleado.Entity = value;
                }
                else if (value is ClienteFinalRetail)
                {
                    TipoCliente = TipoCliente.Retail;
                    ClienteFinalRetail = (ClienteFinalRetail)value;
                    BtnSelectClienteFinalRetail.Entity = value;
                }
                else if (value is ClienteMayorista)
                {
                    TipoCliente = TipoCliente.Mayorista;
                    ClienteMayorista = (ClienteMayorista)value;
                    BtnSelectClienteMayorista.Entity = value;

                }
                else
                    throw new ErrorDeProgramacionException("Falta caso en Switch de TipoCliente (SET)");
            }
        }
        /// <summary>
        /// Casts the current Cliente; null when there is no client or when the client does not
        /// derive from ClienteRetail.
        /// </summary>
        public ClienteRetail ClienteRetail
        {
            get
            {
                if (Cliente is ClienteRetail)
                    return Cliente as ClienteRetail;
                else
                    return null;
            }
        }
        /// <summary>
        /// Defaults to false and has no change callback. When true, the retail and wholesale
        /// searches validate the found client, and ClienteNotFound is not forwarded.
        /// </summary>
        public static readonly DependencyProperty RequerirDatosProperty = DependencyProperty.Register("RequerirDatos", typeof(bool),
           typeof(ClienteSelctionEdit), new PropertyMetadata(false, null));
        public bool RequerirDatos
        {
            get { return (bool)GetValue(RequerirDatosProperty); }
            set { SetValue(RequerirDatosProperty, value); }
        }

        /// <summary>
        /// Maps TipoCliente to its edit. Any other enum value throws, so Init, Focus and any other
        /// caller depend on TipoCliente being one of the three.
        /// </summary>
        public EntitySelectionEdit SelectionEditControl
        {
            get
            {
                switch (TipoCliente)
                {
                    case TipoCliente.Empleado: return this.BtnSelectEmpleado;
                    case TipoCliente.Retail: return this.BtnSelectClienteFinalRetail;
                    case TipoCliente.Mayorista: return this.BtnSelectClienteMayorista;
                }
                throw new ErrorDeProgramacionException("Falta caso en Switch de TipoCliente");

            }
        }

        ////////////////////////////////////////////////// Constructores
        bool _Initialized = false;
        /// <summary>
        /// Sets DataContext to the control itself for its bindings, limits the type list to Retail
        /// and Empleado unless a caller replaces ClientesMostrados before Init, then calls Clear to
        /// reset the three edits while TipoCliente still has its default value.
        /// </summary>
        public ClienteSelctionEdit()
        {
            EmpleadosGrupoComercial = true;
            _QueryHelper = new QueryHelper();
            InitializeComponent();
            EmpleadosGrupoComercial = true;
            DataContext = this;
            ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Empleado };
            Clear();
        }

        /// <summary>
        /// A second call returns at once, so its arguments are ignored. The order matters: the
        /// requirement parameters and fallbacks are set first, then the type is resolved, and the
        /// entity is loaded only after TipoCliente is fixed, because SelectionEditControl picks the
        /// edit from it.
        /// </summary>
        public void Init(CasoUso caller, long? id = null, TipoCliente? tipo = null,
            QueryHelper qHelper = null, ClienteSelectionIncludes includes = null)
        {
            if (_Initialized) return;
            this.ContainerWindow = caller.ContainerWindow;
            this.App = caller.App;
            this.Facade = caller.Facade;
            if (qHelper != null)
                _QueryHelper = qHelper;

            try
            {
                // Fetches the three parameters in one call and passes the result to each
                // GetValorParametro lookup. Any exception is only logged, which leaves the flags
                // at false.
                var parametrosWithValue = Facade.GetParametros(null, new string[]
                    {ParametrosCodes.REQUERIR_FECHA_NACIMIENTO_CLIENTES_RETAIL,
                    ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL,
                    ParametrosCodes.REQUERIR_DIRECCION_CLIENTES});

                requerirFechaNacimientoParam = Facade.GetValorParametro(App.SessionManager.Empresa,
                    ParametrosCodes.REQUERIR_FECHA_NACIMIENTO_CLIENTES_RETAIL,
                    forceDbRefresh: true,
                    parametrosWithValue).GetBoolean();
                requerirCelularParam = Facade.GetValorParametro(App.SessionManager.Empresa,
                    ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL,
                    forceDbRefresh: true,
                    parametrosWithValue).GetBoolean();
                requerirDireccionParam = Facade.GetValorParametro(App.SessionManager.Empresa,
                    ParametrosCodes.REQUERIR_DIRECCION_CLIENTES,
                    forceDbRefresh: true,
                    parametrosWithValue).GetBoolean();
            }
            catch (Exception e)
            {
                LogHelper.LogUnhandledException(e);
            }

            // Falls back to the application's main window, so the null check below fails for the
            // window only when that is null too.
            ContainerWindow = ContainerWindow ?? Application.Current.MainWindow;
            // The type list is bound here, so ClientesMostrados must be set before Init to change
            // which types are offered.
            BtnTipoCliente.ItemsSource = this.ClientesMostrados;

            if (App == null || Facade == null || ContainerWindow == null)
                throw new ErrorDeProgramacionException("Ninguno de los parámetros ap, facade o containerWindow pueden ser null");

            this.Includes = includes != null ? includes : new ClienteSelectionIncludes();

            // With an id, the base client is loaded only to learn its concrete type, and that type
            // replaces any tipo argument. If no client is found, tipo stays as passed, or falls
            // back to the default type parameter when it is null.
            if (id != null)
            {
                var cliente = this.Facade.GetAllClientesBase(new List<long>() { id.Value }, qHelper, false).FirstOrDefault();
                if (cliente != null)
                    tipo = GetTipoCliente(cliente);
            }
            if (tipo == null)
                tipo = PrincipalBase.TipoClienteSeleccionDefaultParam;
            TipoCliente = tipo.Value;
            this.BtnTipoCliente.SelectedItem = tipo;

            var miBTN = SelectionEditControl;
            if (id != null)
            {
                // Loads the typed entity by id and stores it both in the matching property and in
                // the visible edit. tipo cannot be null here, because it was filled above.
                switch (tipo)
                {
                    case TipoCliente.Empleado:
                        miBTN.Entity = Empleado = GetEmpleado(id.Value);
                        break;
                    case TipoCliente.Retail:
                        miBTN.Entity = ClienteFinalRetail = GetClienteFinalRetail(id.Value);
                        break;
                    case TipoCliente.Mayorista:
                        miBTN.Entity = ClienteMayorista = GetClienteMayorista(id.Value);
                        break;
                    default:
                        break;
                }
            }
            _Initialized = true;
            // When the caller closes, the query helper is disposed only if Init received none
            // (qHelper is the captured argument), so a helper passed in is left for the caller to
            // release.
            caller.Closed += (a, b) =>
            {
                //Si el caller nos pide el qHelper es porque va a liberar la memoria, sino la liberamos
                if (qHelper == null && _QueryHelper != null)
                    _QueryHelper.Dispose();
            };
        }

        //lo hago para no llenar de coisos en el codigo
        private ClienteMayorista GetClienteMayorista(long id)
        {
            return this.Facade.GetClienteMayoristaByID(id);
        }

        //lo hago para no llenar de coisos en el codigo
        private ClienteFinalRetail GetClienteFinalRetail(long id)
        {
            return this.Facade.GetClienteRetailByID(id);
        }
        //lo hago para no llenar de coisos en el codigo
        private Empleado GetEmpleado(long id)
        {
            return this.Facade.GetEmpleadoByID(id);
        }

        /// <summary>
        /// Turns a popup selection row into the full entity by the row's runtime type: null gives
        /// null, and a row type other than the three shown throws.
        /// </summary>
        private Cliente GetCorrespondingObject(EntitySelectionData<Cliente> entitySelectionData)
        {
            if (entitySelectionData == null) return null;
            if (entitySelectionData is EmpleadoSelectionData) return GetEmpleado(entitySelectionData.ID);
            if (entitySelectionData is ClienteFinalRetailSelectionData) return GetClienteFinalRetail(entitySelectionData.ID);
            if (entitySelectionData is ClienteMayoristaSelectionData) return GetClienteMayorista(entitySelectionData.ID);
            throw new ErrorDeProgramacionException("No se definió el tipo de Entidad");
        }

        /// <summary>
        /// Raises ClienteChanged and routes any exception from subscribers to ExceptionHandler, so
        /// it does not propagate back into the edit.
        /// </summary>
        private void Cliente_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                OnClienteChanged();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Metodo que verifica si el cliente que se le pasa, es válido de acuerdo a los parámetros.
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        private bool CheckClienteValidity(Cliente cliente)
        {
            // A null client counts as valid. The birth date and mobile checks apply only to
            // ClienteRetail clients, while the address check applies to any client. Example: with
            // requerirCelularParam true and an empty Celular the result is false even when the
            // address is complete.
            using (var wait = new WaitCursorHelper(this))
            {
                if (cliente != null)
                {
                    ClienteRetail clienteRetail = cliente as ClienteRetail;
                    if (clienteRetail != null)
                    {
                        if (requerirFechaNacimientoParam && !clienteRetail.FechaNacimiento.HasValue)
                            return false;
                        if (requerirCelularParam && StringUtils.IsNullOrEmpty(clienteRetail.Celular))
                            return false;
                    }

                    Direccion dir = cliente.GetDireccion();
                    if (requerirDireccionParam && (dir == null || dir.IsEmpty))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Updates TipoCliente only when something is selected, but always calls UpdateTipoCliente,
        /// so a null selection keeps the previous type and still clears the current client.
        /// </summary>
        private void TipoCliente_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (BtnTipoCliente.SelectedItem != null)
                    TipoCliente = (TipoCliente)BtnTipoCliente.SelectedItem;
                UpdateTipoCliente();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region ////////////////////////////////////////// Métodos
        /// <summary>
        /// Resets the entity properties and the three edits, reapplies Required and HasMaxWidth,
        /// and only then calls ForceValidate so validation sees the new Required values.
        /// </summary>
        public void Clear()
        {
            ClienteFinalRetail = null;
            Empleado = null;
            ClienteMayorista = null;
            BtnSelectClienteFinalRetail.Clean();
            BtnSelectEmpleado.Clean();
            BtnSelectClienteMayorista.Clean();
            BtnSelectClienteFinalRetail.Entity = null;
            BtnSelectEmpleado.Entity = null;
            BtnSelectClienteMayorista.Entity = null;

            // Only the edit of the current type becomes required; for example, with Required true
            // and TipoCliente Mayorista only BtnSelectClienteMayorista is marked required.
            if (Required)
            {
                BtnSelectClienteFinalRetail.Required = TipoCliente == Controls.TipoCliente.Retail;
                BtnSelectEmpleado.Required = TipoCliente == Controls.TipoCliente.Empleado;
                BtnSelectClienteMayorista.Required = TipoCliente == Controls.TipoCliente.Mayorista;
            }
            else
            {
                BtnSelectClienteFinalRetail.Required = false;
                BtnSelectEmpleado.Required = false;
                BtnSelectClienteMayorista.Required = false;
            }
            BtnSelectClienteFinalRetail.HasMaxWidth = HasMaxWidth;
            BtnSelectEmpleado.HasMaxWidth = HasMaxWidth;
            BtnSelectClienteMayorista.HasMaxWidth = HasMaxWidth;

            BtnSelectClienteFinalRetail.ForceValidate();
            BtnSelectEmpleado.ForceValidate();
            BtnSelectClienteMayorista.ForceValidate();
        }

        /// <summary>
        /// Hides UIElement.Focus with a void method and forwards focus to the edit of the current
        /// type; it throws like SelectionEditControl when TipoCliente is not one of the three.
        /// </summary>
        public void Focus()
        {
            SelectionEditControl.Focus();
        }


        /// <summary>
        /// Tries the typed text against a series of filters over active, non-blacklisted retail
        /// clients: apellido, numeric id, digits as ci, razonSocial, digits as documento, nombre,
        /// and the words in reverse order. Each step runs only while nroCliente is still 0, so the
        /// first step that settles on one client ends the search. 0 is the "nothing found" value
        /// throughout.
        /// </summary>
        private object ClienteFinalRetail_SerachEntityByCode(string code, WaitCursorHelper wait)
        {

            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");


            #region Segmento nuevo

            // Unlike the later steps, this one takes the first apellido match even when several
            // match.
            ClienteFinalRetailSelectionData resultadoBusqueda = Facade.GetClientesRetailByFilters(apellido: code, isActive: true, isBlackListed: false, qHelper: _QueryHelper).FirstOrDefault();
            long nroCliente = 0;
            if (resultadoBusqueda != null)
                nroCliente = resultadoBusqueda.ID;

            var clientesResultadoBusqueda = new List<ClienteFinalRetailSelectionData>();
            // Example: for "1234" with no apellido match, the text is tried as id 1234; one hit
            // sets nroCliente, while zero or several hits leave it at 0 and keep any rows as
            // candidates.
            if (nroCliente == 0 && long.TryParse(code, out long nroInt))
            {
                var resultados = Facade.GetClientesRetailByFilters(id: nroInt, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                if (resultados.Count == 1)
                {
                    nroCliente = resultados.First().ID;
                }
                else
                {
                    clientesResultadoBusqueda.AddRange(resultados);
                }
            }

            if (nroCliente == 0)
            {
                // Spaces are removed first, so "1 234 567" is tried as "1234567"; text that still
                // has non-digits skips this step.
                string numero = StringUtils.RemoveAllWhiteSpace(code);
                if (StringUtils.IsDigitsOnly(numero))
                {
                    var resultados = Facade.GetClientesRetailByFilters(ci: numero, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                    if (resultados.Count == 1)
                    {
                        nroCliente = resultados.First().ID;
                    }
                    else
                    {
                        clientesResultadoBusqueda.AddRange(resultados);
                    }
                }
            }

            if (nroCliente == 0)
            {
                var resultados = Facade.GetClientesRetailByFilters(razonSocial: code, isActive: true, isBlackListed: false);
                if (resultados.Count == 1)
                {
                    nroCliente = resultados.First().ID;
                }
                else
                {
                    clientesResultadoBusqueda.AddRange(resultados);
                }
            }

            if (nroCliente == 0)
            {
                string numero = StringUtils.RemoveAllWhiteSpace(code);
                if (StringUtils.IsDigitsOnly(numero))
                {
                    var resultados = Facade.GetClientesRetailByFilters(documento: numero, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                    if (resultados.Count == 1)
                    {
                        nroCliente = resultados.First().ID;
                    }
                    else
                    {
                        clientesResultadoBusqueda.AddRange(resultados);
                    }
                }
            }

            if (nroCliente == 0)
            {
                var resultados = Facade.GetClientesRetailByFilters(nombre: code, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                if (resultados.Count == 1)
                {
                    nroCliente = resultados.First().ID;
                }
                else
                {
                    clientesResultadoBusqueda.AddRange(resultados);
                }
            }

            if (nroCliente == 0)
            {
                // Example: "Perez Juan" is split on spaces and its parts reversed before the
                // nombre lookup; a one-word code skips this step.
                string[] splitted = code.Split(' ');
                string nombreInvertido = "";
                if (splitted.Length > 1)
                {
                    nombreInvertido = splitted.Reverse().Flatten(" ");
                    var resultados = Facade.GetClientesRetailByFilters(nombre: nombreInvertido, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                    if (resultados.Count == 1)
                    {
                        nroCliente = resultados.First().ID;
                    }
                    else
                    {
                        clientesResultadoBusqueda.AddRange(resultados);
                    }
                }
            }

            // A step with exactly one match sets nroCliente, and the candidates of earlier steps
            // are then not offered. The same client can appear twice when several steps match it,
            // e.g. by nombre and by the reversed name.
            if (nroCliente == 0 && clientesResultadoBusqueda.Count > 1)
            {
                // A step adds rows only when it returned zero or at least two, so the list is
                // never exactly one row long; with no rows, no popup is shown and null is
                // returned.
                nroCliente = GetClientes(clientesResultadoBusqueda, ClienteSelection.TipoClienteFiltro.RETAIL, wait);
            }

            // Loads the full entity and, with RequerirDatos, validates it. An invalid client
            // raises ClienteInvalid, or shows a message when nobody listens, then Clear resets the
            // control and null is returned.
            if (nroCliente != 0)
            {
                var cliente = GetClienteFinalRetail(nroCliente);
                bool isValid = true;
                if (RequerirDatos)
                    isValid = CheckClienteValidity(cliente);
                if (isValid)
                    return cliente;
                else
                {
                    if (ClienteInvalid != null)
                        ClienteInvalid();
                    else
                    {
                        MessageHandler.ShowInformationMessage(null, cliente.FullNombre + " no tiene los datos requeridos cargados, no es posible seleccionaarlo. " + "Revise el Celular, e-mail, Dirección y Fecha de Nacimiento");
                    }
                    Clear();
                }
            }
            return null;

            #endregion
        }

        /// <summary>
        /// Opens the shared popup limited to retail clients. Cancelling or selecting nothing gives
        /// null, and a selected client goes through the same validity handling as the code search.
        /// </summary>
        private object ClienteFinalRetail_SearchButtonClick(WaitCursorHelper wait)
        {
            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");

            var selectWindow = ClienteSelection.GetSingle(App, wait);
            selectWindow.SetTipoCliente(ClienteSelection.TipoClienteFiltro.RETAIL, false);
            if (selectWindow.ShowPopup(ContainerWindow, wait))
            {
                if (selectWindow.SelectedItem != null)
                {
                    var entity = GetCorrespondingObject(selectWindow.SelectedItem);
                    // Chequear requerir datos
                    bool isValid = true;
                    if (RequerirDatos)
                        isValid = CheckClienteValidity(entity);
                    if (isValid)
                        return entity;
                    else
                    {
                        if (ClienteInvalid != null)
                            ClienteInvalid();
                        else
                        {
                            MessageHandler.ShowInformationMessage(null, entity.FullNombre + " no tiene los datos requeridos cargados, no es posible seleccionaarlo. Revise el Celular, e-mail, Dirección y Fecha de Nacimiento");
                        }
                        Clear();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tries GetEmpleadosByFilter with the code in four argument positions. The first takes the
        /// first hit directly, and the other three need exactly one hit. Employees found here are
        /// never checked by CheckClienteValidity.
        /// </summary>
        private object Empleado_SerachEntityByCode(string code, WaitCursorHelper wait)
        {

            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");
            //TRY GET by cedula
            var resultado = this.Facade.GetEmpleadosByFilter(code, null, null, null, null, null, null, null, false, true, _QueryHelper).FirstOrDefault();
            long nro = 0;

            if (resultado != null)
                nro = resultado.ID;

            var clienteses = new List<EmpleadoSelectionData>();
            if (nro == 0)
            {
                clienteses = this.Facade.GetEmpleadosByFilter(null, null, null, code, null, null, null, null, false, true, _QueryHelper);
                if (clienteses.Count == 1)
                    nro = clienteses.First().ID;
            }

            if (nro == 0)
            {
                clienteses = this.Facade.GetEmpleadosByFilter(null, code, null, null, null, null, null, null, false, true, _QueryHelper);
                if (clienteses.Count == 1)
                    nro = clienteses.First().ID;
            }

            if (nro == 0)
            {
                clienteses = this.Facade.GetEmpleadosByFilter(null, null, code, null, null, null, null, null, false, true, _QueryHelper);
                if (clienteses.Count == 1)
                    nro = clienteses.First().ID;
            }

            // clienteses holds only the rows of the last step that ran, so the popup opens when
            // that step found several; the popup then runs its own search by the code instead of
            // reusing these rows.
            if (clienteses.Count > 1)
            {

                nro = this.GetClientes(code, Busquedas.ClienteSelection.TipoClienteFiltro.EMPLEADO, wait);
            }

            if (nro != 0)
                return GetEmpleado(nro);
            else
                return null;
        }

        /// <summary>
        /// Same popup flow as the retail button, limited to employees and without any validity
        /// check.
        /// </summary>
        private object Empleado_SearchButtonClick(WaitCursorHelper wait)
        {
            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");

            var selectWindow = ClienteSelection.GetSingle(App, wait);
            selectWindow.SetTipoCliente(ClienteSelection.TipoClienteFiltro.EMPLEADO, false);
            if (selectWindow.ShowPopup(ContainerWindow, wait))
            {
                if (selectWindow.SelectedItem != null)
                {
                    var entity = GetCorrespondingObject(selectWindow.SelectedItem);
                    return entity;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries rucNumero (first hit taken), then empresa, and tries ciudad only when empresa
        /// returned no rows at all. Several rows from the last step that ran open the popup, which
        /// searches by the code.
        /// </summary>
        private object ClienteMayorista_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");
            var resultado = this.Facade.GetClientesMayoristasByFilters(rucNumero: code, isActive: true, isBlackListed: false, qHelper: _QueryHelper).FirstOrDefault();
            long nro = 0;
            if (resultado != null)
                nro = resultado.ID;

            var clienteses = new List<ClienteMayoristaSelectionData>();

            if (nro == 0)
            {
                clienteses = this.Facade.GetClientesMayoristasByFilters(empresa: code, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                if (clienteses.Count == 1)
                    nro = clienteses.First().ID;
            }

            if (nro == 0 && clienteses.Count == 0)
            {
                clienteses = this.Facade.GetClientesMayoristasByFilters(ciudad: code, isActive: true, isBlackListed: false, qHelper: _QueryHelper);
                if (clienteses.Count == 1)
                    nro = clienteses.First().ID;
            }

            if (clienteses.Count > 1)
            {
                nro = this.GetClientes(code, ClienteSelection.TipoClienteFiltro.MAYORISTA, wait);
            }

            if (nro != 0)
            {
                var cliente = GetClienteMayorista(nro);
                bool isValid = true;
                if (RequerirDatos)
                    isValid = CheckClienteValidity(cliente);
                if (isValid)
                    return cliente;
                // On an invalid client only ClienteInvalid is raised: unlike the retail search, no
                // message is shown and Clear is not called, and null is returned.
                ClienteInvalid?.Invoke();
            }

            return null;
        }

        /// <summary>
        /// Popup flow limited to wholesale clients; an invalid selection is handled as in the code
        /// search just above.
        /// </summary>
        private object ClienteMayorista_SearchButtonClick(WaitCursorHelper wait)
        {
            if (!_Initialized)
                throw new ErrorDeProgramacionException("No se inicializó el ClienteSelectionEdit");

            var selectWindow = ClienteSelection.GetSingle(App, wait);
            selectWindow.SetTipoCliente(ClienteSelection.TipoClienteFiltro.MAYORISTA, false);
            if (selectWindow.ShowPopup(ContainerWindow, wait))
            {
                if (selectWindow.SelectedItem != null)
                {
                    var entity = GetCorrespondingObject(selectWindow.SelectedItem);
                    bool isValid = true;
                    if (RequerirDatos)
                        isValid = CheckClienteValidity(entity);
                    if (isValid)
                        return entity;
                    ClienteInvalid?.Invoke();
                }
            }
            return null;
        }


        /// <summary>
        /// Opens the shared popup for one client type, with the given rows as its items when there
        /// are any. It returns the ID of the chosen row's full entity, loaded through
        /// GetCorrespondingObject, or 0 when the popup is cancelled or nothing is selected.
        /// </summary>
        long GetClientes(List<ClienteFinalRetailSelectionData> clientesResultadoBusqueda, ClienteSelection.TipoClienteFiltro cliente, WaitCursorHelper wait)
        {
            var clienteSel = Busquedas.ClienteSelection.GetSingle(App, wait);
            clienteSel.SetTipoCliente(cliente, false);

            if (clientesResultadoBusqueda != null && clientesResultadoBusqueda.Any())
            {
                clienteSel.SetFilteredItems(clientesResultadoBusqueda.Cast<EntitySelectionData>().ToList());
            }
            if (clienteSel.ShowPopup(ContainerWindow, wait))
            {
                if (clienteSel.SelectedItem != null)
                    return GetCorrespondingObject(clienteSel.SelectedItem).ID;
            }
            return 0;
        }

        /// <summary>
        /// Clears the popup's previous items when the code has text, puts the code into the name
        /// filter of the requested type, and queues the type switch and search at Background
        /// priority. Because BeginInvoke only queues the work, the search cannot start before
        /// ShowPopup is called. It returns the chosen ID, or 0 when the popup is cancelled or
        /// nothing is selected.
        /// </summary>
        long GetClientes(string code, ClienteSelection.TipoClienteFiltro cliente, WaitCursorHelper wait)
        {
            var clienteSel = Busquedas.ClienteSelection.GetSingle(App, wait);

            if (!StringUtils.IsNullOrWhiteSpace(code))
            {
                clienteSel.ClearFilteredItems();
            }

            if (cliente.Equals(ClienteSelection.TipoClienteFiltro.MAYORISTA))
            {
                clienteSel.SetNombreMayorista(code);
            }
            else if (cliente.Equals(ClienteSelection.TipoClienteFiltro.RETAIL))
            {
                clienteSel.SetNombreRetail(code);
            }
            else if (cliente.Equals(ClienteSelection.TipoClienteFiltro.EMPLEADO))
            {
                clienteSel.SetNombreEmpleado(code);
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { clienteSel.SetTipoCliente(cliente); clienteSel.ExecuteSearch(wait); }));

            if (clienteSel.ShowPopup(ContainerWindow, wait))
            {
                if (clienteSel.SelectedItem != null)
                    return GetCorrespondingObject(clienteSel.SelectedItem).ID;
            }
            return 0;
        }

        /// <summary>
        /// Shows only the edit of the current type; the null check skips this while the edits do
        /// not exist yet. It then clears the current client, sets the type's hint text and raises
        /// TipoClienteChanged.
        /// </summary>
        private void UpdateTipoCliente()
        {
            if (BtnSelectClienteFinalRetail != null)
            {
                BtnSelectClienteFinalRetail.Visibility = TipoCliente == Controls.TipoCliente.Retail ? Visibility.Visible : Visibility.Collapsed;
                BtnSelectEmpleado.Visibility = TipoCliente == Controls.TipoCliente.Empleado ? Visibility.Visible : Visibility.Collapsed;
                BtnSelectClienteMayorista.Visibility = TipoCliente == Controls.TipoCliente.Mayorista ? Visibility.Visible : Visibility.Collapsed;
            }
            Clear();
            switch (TipoCliente)
            {
                case TipoCliente.Empleado:
                    TxtTipCodigo.Text = Labels.ClienteSelectionEdit_TipEmpleado;
                    break;
                case TipoCliente.Retail:
                    TxtTipCodigo.Text = Labels.ClienteSelectionEdit_TipRetail;
                    break;
                case TipoCliente.Mayorista:
                    TxtTipCodigo.Text = Labels.ClienteSelectionEdit_TipMayorista;
                    break;
                default:
                    break;
            }
            OnTipoClienteChanged();
        }

        protected virtual void OnTipoClienteChanged()
        {
            if (TipoClienteChanged != null)
                TipoClienteChanged();
        }

        protected virtual void OnClienteChanged()
        {
            if (ClienteChanged != null)
                ClienteChanged();
        }
        /// <summary>
        /// Passes the edit's not-found arguments to ClienteNotFound with this control as sender,
        /// and only when RequerirDatos is false.
        /// </summary>
        private void BtnSelectClienteFinalRetail_EntityNotFound(object sender, EntityNotFoundEventArgs e)
        {
            if (ClienteNotFound != null && !RequerirDatos)
            {
                ClienteNotFound(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Maps a client's runtime type to TipoCliente. Null throws ArgumentNullException, and a
        /// type other than the three shown throws ErrorDeProgramacionException.
        /// </summary>
        public TipoCliente GetTipoCliente(Cliente clientePagarParam)
        {
            if (clientePagarParam == null) throw new ArgumentNullException("clientePagarParam");
            if (clientePagarParam is ClienteFinalRetail)
                return TipoCliente.Retail;
            if (clientePagarParam is Empleado)
                return TipoCliente.Empleado;
            if (clientePagarParam is ClienteMayorista)
                return TipoCliente.Mayorista;
            throw new ErrorDeProgramacionException("Tipo no definido");
        }

        /// <summary>
        /// Metodo que retorna los clientes retails que coinciden con el criterio de búsqueda pasado por parámetro. Pensado para ser utilizado con AutoSuggestBox en la vista.
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public async Task<object> SearchMatchingClientesRetail(string searchText)
        {
            // Awaits the facade's quick retail search with a fixed second argument of 10 and
            // returns its result as an object.
            return await Facade.QuickFindClientesRetail(searchText, 10);
        }

        /// <summary>
        /// Metodo que retorna los clientes mayoristas que coinciden con el criterio de búsqueda pasado por parámetro. Pensado para ser utilizado con AutoSuggestBox en la vista.
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public async Task<object> SearchMatchingClientesMayoristas(string searchText)
        {
            // Wholesale counterpart of the retail quick search, with the same fixed argument of
            // 10.
            return await Facade.QuickFindClientesMayoristas(searchText, 10);
        }

        /// <summary>
        /// Employee counterpart of the two quick searches above, with the same fixed argument of
        /// 10.
        /// </summary>
        public async Task<object> SearchMatchingEmpleados(string searchText)
        {
            return await Facade.QuickFindEmpleados(searchText, 10);
        }
    }
}
