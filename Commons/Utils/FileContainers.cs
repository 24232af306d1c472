namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The kinds of entity whose documents have attached files (rows of the TipoEntidad table of the schema).
    /// </summary>
    public static class FileContainers
    {
        public const long ClienteFinalRetail = 1;
        public const long Remito = 2;
    }
}
