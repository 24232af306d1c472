namespace MileLio.Entities
{
    public class ReporteLayout : STEntity
    {
        public long IDReporteLayout { get => ID; set => ID = value; }

        public byte[] Layout { get; set; }

        public TipoReporte TipoReporte { get; set; }
    }
}
