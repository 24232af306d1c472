using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.Utils;
using MileLio.Entities;
using DevExpress.Xpf.Bars;

namespace MileLio.Commons.UI.Interfaces
{
    /// <summary>
    /// Main shell interface; LoggedAs tells screens which context the user logged into.
    /// </summary>
    public interface IPrincipal: IPrincipalUtil
    {
        string GetNotificacionActionMenuName(TipoNotificacion tipoNotificacion);

        LoggedAsType LoggedAs { get; }

        BarButtonItem GetBarButtonItem(string name);

        void CloseCasoUsoOnError(ICasoUso casoUso);
    }
}

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Same numbers as LoggedAsType except that 0 means not applicable rather than any context.
    /// </summary>
    public enum LoggedAsNotType
    {
        NotApplies = 0,      // Not applies
        GrupoComercial = 1,  // Grupo Comercial
        Empresa = 2,         // Empresa
        Sucursal = 3         // Sucursal
    }

    /// <summary>
    /// Determina en qué contexto se ha logueado el usuario en el sistema.
    /// </summary>
    public enum LoggedAsType
    {
        /// <summary>
        /// Any is 0, the default value, so an unset LoggedAsType means no specific context.
        /// </summary>
        Any = 0,
        GrupoComercial = 1,  // Grupo Comercial
        Empresa = 2,         // Empresa
        Sucursal = 3         // Sucursal
    }
}
