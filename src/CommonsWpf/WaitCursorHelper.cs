using System;
using System.Windows;
using System.Windows.Input;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Shows the wait cursor over the whole application from its creation until it is disposed.
    /// Helpers may nest: the cursor goes back to normal when the last one is disposed.
    /// </summary>
    public class WaitCursorHelper : IDisposable
    {
        private static int activos;

        private readonly FrameworkElement owner;
        private bool disposed;
        private bool suspendido;
        private bool pausado;

        public WaitCursorHelper(FrameworkElement owner)
        {
            this.owner = owner;
            Activar();
        }

        /// <summary>
        /// Gives the normal cursor back while a dialog is shown; TemporaryUnDispose brings the wait
        /// cursor back.
        /// </summary>
        public void TemporaryDispose()
        {
            if (disposed || pausado)
                return;
            pausado = true;
            Desactivar();
        }

        public void TemporaryUnDispose()
        {
            if (disposed || !pausado)
                return;
            pausado = false;
            Activar();
        }

        /// <summary>
        /// Makes Dispose do nothing until UnSuspendDispose, so that work queued to run later
        /// keeps the cursor after the using block that created the helper has ended.
        /// </summary>
        public void SuspendDispose()
        {
            suspendido = true;
        }

        public void UnSuspendDispose()
        {
            suspendido = false;
        }

        public void Dispose()
        {
            if (disposed || suspendido)
                return;
            disposed = true;
            if (!pausado)
                Desactivar();
        }

        private void Activar()
        {
            activos++;
            EnHiloDeLaVentana(() => Mouse.OverrideCursor = Cursors.Wait);
        }

        private void Desactivar()
        {
            activos--;
            if (activos <= 0)
            {
                activos = 0;
                EnHiloDeLaVentana(() => Mouse.OverrideCursor = null);
            }
        }

        private void EnHiloDeLaVentana(Action accion)
        {
            var dispatcher = owner != null ? owner.Dispatcher : Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                accion();
            else
                dispatcher.Invoke(accion);
        }
    }
}
