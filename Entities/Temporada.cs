/*
 * A season with a code and a name, referenced by SKU.
 */
namespace MileLio.Entities
{
    public class Temporada : STEntity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
