namespace MileLio.Entities
{
    /// <summary>
    /// How the lines of a text file are read: the fields, separated by Separador, are in the order
    /// of Campos (the names of the properties they fill, separated by ';'; an empty name skips the
    /// column); with TieneEncabezado the first line is skipped.
    /// </summary>
    public class DataImportFormat : STEntity
    {
        public string Nombre { get; set; }
        public DataImportType DataImportType { get; set; }
        public string Separador { get; set; }
        public bool TieneEncabezado { get; set; }
        public string Campos { get; set; }
    }
}
