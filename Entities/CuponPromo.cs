/*
 * A promo coupon for a customer with its code, the mail it was sent to, and issue, send and use
 * dates, where the last two may be unset.
 */
using System;

namespace MileLio.Entities
{
    public class CuponPromo : STEntity
    {
        public long IDCliente { get; set; }
        public string Codigo { get; set; }
        public string MailEnviado { get; set; }
        public DateTime FechaEmision { get; set; }
        public DateTime? FechaEnvio { get; set; }
        public DateTime? FechaUso { get; set; }
    }
}
