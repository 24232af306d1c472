/*
 * Contract giving implementers a settable container Window, a DocumentPanel, a title, the
 * ISessionManager and IIPointApp, a method returning a WaitCursorHelper, and a print-preview grid
 * item-click handler.
 */
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Interfaces
{
    public interface ICasoUso
    {
        ISessionManager ISessionManager { get; }

        Window ContainerWindow { get; set; }

        WaitCursorHelper WaitCursor();

        string Titulo { get; }

        DocumentPanel Panel { get; }

        IIPointApp App { get; }

        void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e);
    }
}
