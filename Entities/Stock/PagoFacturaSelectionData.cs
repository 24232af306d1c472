namespace MileLio.Entities.Stock
{
    public class PagoFacturaSelectionData : EntitySelectionData
    {
        public DocumentoPendienteData Data { get; set; }
        public VencimientoPendienteData Vencimiento { get; set; }

        public override string ToString()
        {
            return Data?.SerieYNroInterno ?? base.ToString();
        }

        /// <summary>
        /// The invoice or receipt with an amount still pending.
        /// </summary>
        public class DocumentoPendienteData
        {
            public long ID { get; set; }
            public string SerieYNroInterno { get; set; }
            public long IDMoneda { get; set; }
            public decimal? ImportePendienteConSigno { get; set; }
        }

        /// <summary>
        /// One instalment of the document, due on a date.
        /// </summary>
        public class VencimientoPendienteData
        {
            public long ID { get; set; }
            public string VencimientoAtrasadoString { get; set; }
        }
    }
}
