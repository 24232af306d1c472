/*
 * A size that SKU references, identified by its name.
 */
namespace MileLio.Entities
{
    public class Talle : STEntity
    {
        public string Nombre { get; set; }
    }
}
