/*
 * A deferred cheque from a wholesale customer, with its amount, currency, date, document number
 * and IDs; esFactura marks whether it came with an invoice or with a receipt.
 */
using System;

namespace MileLio.Entities.Stock
{
    public class ChequeDiferidoClienteMayorista
    {
        public bool esFactura { get; set; }
        public long idFacturaMedioPago { get; set; }
        public long idReciboMedioPago { get; set; }
        public long idDocumento { get; set; }
        public decimal monto { get; set; }
        public Moneda moneda { get; set; }
        public string serieYNumero { get; set; }
        public DateTime fecha { get; set; }
    }
}
