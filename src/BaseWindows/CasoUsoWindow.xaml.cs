/*
 * Hosts a CasoUso control as the content of a standalone popup window. The constructor takes the
 * control's size constraints, capped to the primary screen's working area, and clears them on the
 * control so it fills the window. It then links the control back to this window. The window title
 * follows the control's TituloChanged event until the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Interaction logic for CasoUsoWindow.xaml
    /// </summary>
    public partial class CasoUsoWindow : Window, ICasoUsoWindow
    {
        public CasoUso CasoUso { get; private set; }

        public CasoUsoWindow(CasoUso casoUso) : this(null, casoUso)
        {
        }

        public CasoUsoWindow(Window owner, CasoUso casoUso)
        {
            this.InitializeComponent();

            // A WPF element can have only one logical parent, so the control is detached from its
            // previous ContentControl host before it becomes this window's content.
            if (casoUso.Parent is ContentControl)
            {
                WindowExtensions.BreakIntoDebugger();
                ((ContentControl)casoUso.Parent).Content = null;
            }

            CasoUso = casoUso;
            this.Content = CasoUso;

            var s = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            // For example, a working area 1040 high and a control Height of 1200 give a window
            // Height of 1040.
            Height = Math.Min((double)s.Height, CasoUso.Height);
            Width = Math.Min((double)s.Width, CasoUso.Width);
            MinHeight = CasoUso.MinHeight;
            MinWidth = CasoUso.MinWidth;

            CasoUso.Height = double.NaN;
            CasoUso.Width = double.NaN;
            CasoUso.MinWidth = 0;
            CasoUso.MinHeight = 0;

            CasoUso.ContainerWindow = this;
            CasoUso.IsPopup = true;

            if (casoUso.PopupSizeToContent)
            {
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                MaxWidth = casoUso.PopupMaxWidth;
            }

            try
            {
                // Any exception from assigning Owner is swallowed, so the window still opens
                // without an owner.
                Owner = owner;
            }
            catch { } // Si falla no pasa nada

            CasoUso.TituloChanged += casoUso_TituloChanged;

            if (CasoUso.IsPopupMaximized)
                WindowState = System.Windows.WindowState.Maximized;
        }

        private void casoUso_TituloChanged(object sender, EventArgs e)
        {
            try
            {
                if (CasoUso.Titulo != null)
                    Title = CasoUso.Titulo;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void CloseCasoUsoOnError()
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            CasoUso.TituloChanged -= casoUso_TituloChanged;
        }
    }
}
