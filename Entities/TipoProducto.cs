/*
 * A product type, identified by its name.
 */
namespace MileLio.Entities
{
    public class TipoProducto : STEntity
    {
        public string Nombre { get; set; }
    }
}
