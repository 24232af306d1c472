/*
 * Holds the login of this terminal. GetUsuario checks the credentials through the facade; on a
 * match it sets the session (user, plus company and branch ids from the settings) on both the
 * local and the main-server facade and loads the user's permissions. Until a login succeeds,
 * Usuario and PermisosUsuario stay null. Empresa and Sucursal are read from the facade on each
 * access.
 */
using System.Collections.Generic;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Entities;

namespace MileLio.Start
{
    /// <summary>
    /// The session of the user logged in on this terminal: company, branch and POS come from the settings.
    /// </summary>
    public class SesionUsuario : ISessionManager
    {
        private readonly long? _IDEmpresa;
        private readonly long? _IDSucursal;

        public SesionUsuario(CommonFacade facade, CommonFacade facadeMainServer, long? idEmpresa, long? idSucursal, long? idPOS)
        {
            Facade = facade;
            FacadeMainServerConnection = facadeMainServer;
            _IDEmpresa = idEmpresa;
            _IDSucursal = idSucursal;
            POSid = idPOS;
        }

        public CommonFacade Facade { get; private set; }

        public CommonFacade FacadeMainServerConnection { get; private set; }

        public GrupoComercial GrupoComercial { get { return Empresa?.GrupoComercial; } }

        public Empresa Empresa { get { return Facade.Empresa; } }

        public Sucursal Sucursal { get { return Facade.Sucursal; } }

        public Usuario Usuario { get; private set; }

        public long? POSid { get; private set; }

        public List<PermisoFuncionUsuario> PermisosUsuario { get; private set; }

        public Usuario GetUsuario(string username, string password)
        {
            Usuario usuario = Facade.GetUsuario(username, password);
            // A failed login leaves the session as it was.
            if (usuario == null)
                return null;
            Facade.SetSesion(usuario, _IDEmpresa, _IDSucursal);
            FacadeMainServerConnection.SetSesion(usuario, _IDEmpresa, _IDSucursal);
            Usuario = usuario;
            PermisosUsuario = Facade.GetPermisosUsuario(usuario.ID);
            return usuario;
        }

        /// <summary>
        /// Permission checks use the most specific entity available: the branch, else the company,
        /// else the business group, which is null when there is no company.
        /// </summary>
        public ISTEntity GetEntidadParaPermisoSeguridad()
        {
            if (Sucursal != null)
                return Sucursal;
            if (Empresa != null)
                return Empresa;
            return GrupoComercial;
        }
    }
}
