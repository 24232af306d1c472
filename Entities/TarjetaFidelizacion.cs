/*
 * A loyalty card type whose ToString returns its name.
 */
namespace MileLio.Entities
{
    public class TarjetaFidelizacion : STEntity
    {
        public string Nombre { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
