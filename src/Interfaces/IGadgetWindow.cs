/*
 * Read-only contract reporting a page number, a content object, a window number and the principal
 * DevExpress BarManager.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.Interfaces;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Interfaces
{
    public interface IGadgetWindow
    {
        int Pagina { get; }
        object Content { get; }
        int NumeroGadgetWindow { get; }
        BarManager PrincipalBarManager { get; }
    }
}
