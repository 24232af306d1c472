/*
 * Turns an exception raised in a screen into a message box. It first unwraps reflection and task
 * wrappers to reach the real cause, then picks the window that owns the message from the given
 * source. Business exceptions are shown at their severity; every other exception is logged, then
 * shown as an error.
 */
using System;
using System.Reflection;
using System.Windows;
using MileLio.Commons.Exceptions;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The one place where screens report what went wrong. A BusinessException shows its message
    /// (a notice for Information and Warning, nothing for Ignored); any other exception is
    /// logged and shown as an unexpected error.
    /// </summary>
    public static class ExceptionHandler
    {
        /// <param name="source">The control or window where it happened; its window owns the message.</param>
        public static void HandleException(this Exception ex, object source = null, WaitCursorHelper wait = null)
        {
            if (ex == null)
                return;
            // Unwrapping comes before the type test so that a BusinessException thrown through
            // Invoke or a task is still recognised.
            ex = Desenvolver(ex);
            Window owner = VentanaDe(source);

            if (ex is BusinessException negocio)
            {
                switch (negocio.Tipo)
                {
                    case ExceptionType.Ignored:
                    // Cancellations are treated like Ignored: nothing is shown and nothing is
                    // logged.
                    case ExceptionType.OperationCanceledException:
                        return;
                    case ExceptionType.Information:
                    case ExceptionType.INFORMATION:
                        MessageHandler.ShowInformationMessage(owner, negocio.Message, wait);
                        return;
                    case ExceptionType.Warning:
                        MessageHandler.ShowWarningMessage(owner, negocio.Message, wait);
                        return;
                    default:
                        MessageHandler.ShowErrorMessage(owner, negocio.Message, wait);
                        return;
                }
            }

            // Only exceptions that are not business exceptions reach the log, tagged with the
            // source's type name.
            LogHelper.LogUnhandledException(ex, source == null ? null : source.GetType().FullName);
            string texto = ex is ErrorDeProgramacionException
                ? "Error de programación: " + ex.Message
                : "Se produjo un error inesperado: " + ex.Message;
            MessageHandler.ShowErrorMessage(owner, texto, wait);
        }

        private static Exception Desenvolver(Exception ex)
        {
            // Stops at a wrapper that has no inner exception, so that wrapper is reported itself.
            while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null)
                ex = ex.InnerException;
            return ex;
        }

        private static Window VentanaDe(object source)
        {
            if (source is Window ventana)
                return ventana;
            if (source is DependencyObject d)
            {
                Window deControl = Window.GetWindow(d);
                if (deControl != null)
                    return deControl;
            }
            // Without an owning window the main window owns the message; this is null when there
            // is no WPF Application.
            return Application.Current != null ? Application.Current.MainWindow : null;
        }
    }
}
