/*
 * Contract for session context: two CommonFacade instances, a regular one and a main-server
 * connection, the current GrupoComercial, Empresa, Sucursal and Usuario, a nullable POS id, a
 * permission list, and a Usuario lookup by username and password.
 */
using System.Collections.Generic;
using MileLio.Common.BL;
using MileLio.Commons.Interfaces;
using MileLio.Entities;

namespace MileLio.Commons.UI.Interfaces
{
    public interface ISessionManager
    {
        CommonFacade Facade { get; }

        CommonFacade FacadeMainServerConnection { get; }

        GrupoComercial GrupoComercial { get; }

        Empresa Empresa { get; }

        Sucursal Sucursal { get; }

        Usuario Usuario { get; }

        long? POSid { get; }

        List<MileLio.Common.BL.Model.PermisoFuncionUsuario> PermisosUsuario { get; }

        Usuario GetUsuario(string username, string password);

        ISTEntity GetEntidadParaPermisoSeguridad();
    }
}
