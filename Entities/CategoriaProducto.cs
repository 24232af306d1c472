/*
 * A product category whose NombreWithoutSpaces drops ' ' characters, and is null when Nombre is.
 */
namespace MileLio.Entities
{
    public class CategoriaProducto : STEntity
    {
        public string Nombre { get; set; }

        public string NombreWithoutSpaces => Nombre?.Replace(" ", "");
    }
}
