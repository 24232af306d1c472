using System;

namespace MileLio.Entities
{
    /// <summary>
    /// A cheque received as a payment of a sale (a FacturaMedioPago with cheque data).
    /// </summary>
    public class ChequeRecibidoSelectionData : EntitySelectionData<FacturaMedioPago>
    {
        public DateTime Fecha { get; set; }
        public string Cliente { get; set; }
        public string NumeroCheque { get; set; }
        public string Banco { get; set; }
        public DateTime? FechaVencimiento { get; set; }
        public string MonedaSimbolo { get; set; }
        public decimal Importe { get; set; }
    }
}
