/*
 * A kind of customer matter whose ToString returns its name.
 */
namespace MileLio.Entities
{
    public class TipoAsuntoCliente : STEntity
    {
        public string Nombre { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
