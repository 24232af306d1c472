/*
 * Flat selection row for a Recibo, with the document type, series and number, date, customer and
 * currency as text, the amount, observations and whether the receipt is voided (Anulado).
 */
using System;

namespace MileLio.Entities
{
    public class ReciboSelectionData : EntitySelectionData<Recibo>
    {
        public string TipoDocumento { get; set; }
        public string Serie { get; set; }
        public long Numero { get; set; }
        public DateTime Fecha { get; set; }
        public string Cliente { get; set; }
        public string Moneda { get; set; }
        public decimal Importe { get; set; }
        public bool Anulado { get; set; }
        public string Observaciones { get; set; }
    }
}
