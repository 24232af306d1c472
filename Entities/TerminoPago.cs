/*
 * A payment term with a name and a Dato4 text value.
 */
namespace MileLio.Entities
{
    public class TerminoPago : STEntity
    {
        public string Dato4 { get; set; }
        public string Nombre { get; set; }
    }
}
