using System;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// A document of an account statement: what it adds to the debt (Debe) or pays (Haber), and
    /// the balance of its currency after it.
    /// </summary>
    public class MovimientoCuenta
    {
        public DateTime Fecha { get; set; }
        public string Documento { get; set; }
        public string Moneda { get; set; }
        public decimal Debe { get; set; }
        public decimal Haber { get; set; }
        public decimal Saldo { get; set; }
    }
}
