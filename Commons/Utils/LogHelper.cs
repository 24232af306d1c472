/*
 * Appends timestamped, level-tagged lines to a per-day log file: LogMessage and
 * LogUnhandledException choose the level and text, and Escribir does the locked write.
 */
using System;
using System.IO;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Appends to a daily log file under the user's local application data (MileLio/Logs).
    /// Failing to write the log never breaks the caller.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Serializes writers inside this process so concurrent lines do not interleave or collide
        /// on the file.
        /// </summary>
        private static readonly object bloqueo = new object();

        private static string CarpetaLogs
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MileLio", "Logs"); }
        }

        public static void LogMessage(string mensaje)
        {
            Escribir("INFO", mensaje);
        }

        public static void LogUnhandledException(Exception ex, string contexto = null)
        {
            // A context, when given, goes on its own line above the exception's full text.
            string texto = contexto == null ? ex.ToString() : contexto + Environment.NewLine + ex;
            Escribir("ERROR", texto);
        }

        internal static void Escribir(string nivel, string texto)
        {
            try
            {
                lock (bloqueo)
                {
                    Directory.CreateDirectory(CarpetaLogs);
                    // Naming the file by the yyyyMMdd date starts a new file each day.
                    string archivo = Path.Combine(CarpetaLogs, DateTime.Now.ToString("yyyyMMdd") + ".log");
                    File.AppendAllText(archivo, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, nivel, texto, Environment.NewLine));
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
