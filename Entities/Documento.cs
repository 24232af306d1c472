/*
 * A document with its currency, where IDDocumento aliases the base ID.
 */
namespace MileLio.Entities
{
    public class Documento : STEntity
    {
        public long IDDocumento { get => ID; set => ID = value; }

        public Moneda Moneda { get; set; }
    }
}
