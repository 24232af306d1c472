/*
 * Checks a typed user name and password through the facade, then asks the facade whether that user
 * may authorize, given the required functions and roles, over the session's security scope, and on
 * success builds the Autorizacion for the caller to save. Both public constructors end in the
 * private one: the first by the entity's type name and ID plus function names, the second by an
 * entity instance plus its two merged role lists. A failed attempt shows a message in LblError and
 * clears the password, and the window stays open for another try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Asks for the name and password of a user who may authorize an action on an entity: one
    /// that holds one of the functions (when given) and one of the roles (when given) over the
    /// session's scope. It closes with true once such a user is entered, leaving the
    /// Autorizacion to record (the caller saves it) and the user; cancelling closes with false.
    /// </summary>
    public partial class AutorizacionWindow : Window
    {
        private readonly IIPointApp _app;
        private readonly QueryHelper _queryHelper;
        private readonly string _entidad;
        private readonly long _idEntidad;
        private readonly string _accion;
        private readonly string _mensajeDenegado;
        private readonly string _textoAutorizacion;
        private readonly List<string> _funciones;
        private readonly List<EntityID<Rol>> _roles;

        /// <summary>
        /// The authorization given, to be saved by the caller; null until a user authorizes.
        /// </summary>
        public Autorizacion Autorizacion { get; private set; }

        public Usuario UsuarioAutorizado { get; private set; }

        public AutorizacionWindow(IIPointApp app, Window owner, Type tipoEntidad, long idEntidad, string accion, string mensajeDenegado,
            string textoAutorizacion = null, QueryHelper queryHelper = null, bool isUpdateEntity = false, params string[] funciones)
            : this(app, owner, tipoEntidad.Name, idEntidad, accion, mensajeDenegado, textoAutorizacion, queryHelper, isUpdateEntity, funciones, null)
        {
        }

        /// <summary>
        /// rolesids and partialContext are both roles that may authorize (callers name them either way).
        /// </summary>
        public AutorizacionWindow(IIPointApp app, Window owner, ISTEntity entidad, string accion, string mensajeDenegado,
            string textoAutorizacion = null, QueryHelper queryHelper = null, List<EntityID<Rol>> rolesids = null, List<EntityID<Rol>> partialContext = null)
            : this(app, owner, entidad.GetType().Name, entidad.ID, accion, mensajeDenegado, textoAutorizacion, queryHelper, false, null,
                  (rolesids ?? new List<EntityID<Rol>>()).Concat(partialContext ?? new List<EntityID<Rol>>()).ToList())
        {
        }

        private AutorizacionWindow(IIPointApp app, Window owner, string entidad, long idEntidad, string accion, string mensajeDenegado,
            string textoAutorizacion, QueryHelper queryHelper, bool isUpdateEntity, IEnumerable<string> funciones, List<EntityID<Rol>> roles)
        {
            // Only the first public constructor can pass isUpdateEntity; an update of an unsaved
            // entity, ID 0, throws before any field is set.
            if (isUpdateEntity && idEntidad == 0)
                throw new ErrorDeProgramacionException("La entidad a modificar debe estar guardada para autorizar la acción.");

            _app = app;
            _queryHelper = queryHelper;
            _entidad = entidad;
            _idEntidad = idEntidad;
            _accion = accion;
            _mensajeDenegado = mensajeDenegado;
            _textoAutorizacion = textoAutorizacion;
            // Null becomes an empty list and blank names are dropped: { "A", " ", null } gives {
            // "A" }.
            _funciones = (funciones ?? new string[0]).Where(x => !StringUtils.IsNullOrWhiteSpace(x)).ToList();
            _roles = roles ?? new List<EntityID<Rol>>();

            InitializeComponent();
            // WPF rejects an Owner that has not been shown, so a hidden owner is left unset.
            if (owner != null && owner.IsVisible)
                Owner = owner;
            Title = accion;
            LblAccion.Text = accion;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TxtUsuario.Focus();
        }

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var facade = _app.Facade;
                // A null user means the name or password did not match.
                Usuario usuario = facade.GetUsuario(TxtUsuario.Text, TxtPassword.Password, _queryHelper);
                if (usuario == null)
                {
                    MostrarError("Usuario o contraseña incorrectos.");
                    return;
                }

                ISessionManager sesion = _app.SessionManager;
                // With no session the scope is null and PuedeAutorizar decides without one.
                ISTEntity ambito = sesion != null ? sesion.GetEntidadParaPermisoSeguridad() : null;
                if (!facade.PuedeAutorizar(usuario.GetEntityID(), ambito, _funciones, _roles, _queryHelper))
                {
                    MostrarError(_mensajeDenegado);
                    return;
                }

                UsuarioAutorizado = usuario;
                // The record holds the entity and its ID, the action text, the user's own text,
                // the authorizing user and the session user, and the session's POS loaded by ID
                // when the session has one.
                Autorizacion = new Autorizacion
                {
                    Entidad = _entidad,
                    IDEntidad = _idEntidad,
                    Fecha = DateTime.Now,
                    UsuarioAutorizaAccion = usuario,
                    UsuarioAutorizaSistema = sesion != null ? sesion.Usuario : null,
                    TextoAutorizacion = _accion,
                    TextoAutorizacionUsuario = _textoAutorizacion,
                    POS = sesion != null && sesion.POSid.HasValue ? facade.GetObjectByID<POS>(sesion.POSid.Value, _queryHelper) : null
                };
                // Set only after both properties are filled, so a true result always comes with an
                // Autorizacion.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void MostrarError(string mensaje)
        {
            LblError.Text = mensaje;
            LblError.Visibility = Visibility.Visible;
            // The password is cleared and focused so the user can retype it at once.
            TxtPassword.Clear();
            TxtPassword.Focus();
        }
    }
}
