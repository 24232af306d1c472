using System.Windows;

using System.Windows.Controls;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Util;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.BaseWindows;
using System.Linq.Expressions;
using MileLio.Commons.UI.Controls;
using MileLio.Common.BL.Utils;
using MileLio.Entities;
using DevExpress.Xpf.Bars;
using MileLio.Common.BL.Model;


namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Which grid rows a bulk selection should mark.
    /// </summary>
    public enum GridSelectionType
    {
        Select_All,
        Select_None,
        Select_Not_Printed
    }
    public enum AgregarProductosPorGrilla
    {
        /// <summary>
        /// The numbers are read from the company configuration, so they must stay as they are.
        /// </summary>
        NUNCA=0,           // estos valores no se deben mover porque se estan interpretando desde la configuracion de la empresa
        HABILITADO=1,
        POR_DEFECTO=2
    }
}
