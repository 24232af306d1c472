/*
 * Links a customer, by IDCliente, to a matter type, with comments and a Vigencia date.
 */
using System;

namespace MileLio.Entities
{
    public class AsuntoCliente : STEntity
    {
        public long IDTipoAsuntoCliente { get; set; }
        public long IDCliente { get; set; }
        public string Comentarios { get; set; }
        public DateTime Vigencia { get; set; }
    }
}
