using System.Diagnostics;
using System.Windows;

namespace MileLio.Commons.Utils
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window as a dialog with the normal cursor, then gives the wait cursor back.
        /// </summary>
        public static bool? ShowWindowDialog(this Window window, WaitCursorHelper wait = null)
        {
            if (wait != null)
                wait.TemporaryDispose();
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                if (wait != null)
                    wait.TemporaryUnDispose();
            }
        }

        /// <summary>
        /// Stops in the debugger, when one is attached, at a case that should not happen.
        /// </summary>
        public static void BreakIntoDebugger()
        {
            if (Debugger.IsAttached)
                Debugger.Break();
        }
    }
}
