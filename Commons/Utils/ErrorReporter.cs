namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Records an internal inconsistency for the developers without interrupting the user.
    /// </summary>
    public static class ErrorReporter
    {
        public static void ReportError(string mensaje, string titulo = null)
        {
            LogHelper.Escribir("REPORTE", titulo == null ? mensaje : titulo + ": " + mensaje);
        }
    }
}
