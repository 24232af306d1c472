/*
 * A retail customer's loyalty record: the card, its number and the points held, a decimal so
 * fractions of a point are kept.
 */
namespace MileLio.Entities
{
    public class FidelizacionCliente : STEntity
    {
        public decimal Puntos { get; set; }
        public long Numero { get; set; }
        public TarjetaFidelizacion TarjetaFidelizacion { get; set; }
        public ClienteRetail ClienteRetail { get; set; }
    }
}
