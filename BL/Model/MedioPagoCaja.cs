using System;

namespace MileLio.Common.BL.Model
{
    /// <summary>A payment of a sale made in a register session, with the sale it paid.</summary>
    public class MedioPagoCaja
    {
        public long ID { get; set; }
        public long IDFactura { get; set; }
        public DateTime Fecha { get; set; }
        public string TipoDocumento { get; set; }
        public string Cliente { get; set; }
        public string TipoMedioPago { get; set; }
        public string Moneda { get; set; }
        public decimal Importe { get; set; }
        public string NumeroCheque { get; set; }
        public string Banco { get; set; }
        public DateTime? FechaVencimiento { get; set; }
    }
}
