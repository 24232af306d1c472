/*
 * Places a product category at a numbered position, Orden, within a management-unit structure.
 */
namespace MileLio.Entities
{
    public class EstructuraUnidadGestion : STEntity
    {
        public CategoriaProducto Categoria { get; set; }
        public int Orden { get; set; }
    }
}
