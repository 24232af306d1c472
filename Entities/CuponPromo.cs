using System;

namespace MileLio.Entities
{
    public class CuponPromo : STEntity
    {
        public string MailEnviado { get; set; }
        public DateTime? FechaUso { get; set; }
    }
}
