namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// The printer and report layout that a point of sale uses for a document type.
    /// NombreImpresoraSistema is the printer's address: host:port for a network printer, else a
    /// device or file path.
    /// </summary>
    public class MapeoImpresoraLocal
    {
        public long? IDReporteLayout { get; set; }

        public string NombreImpresoraSistema { get; set; }

        public string ImplImprimible { get; set; }
    }
}
