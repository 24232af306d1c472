/*
 * One value of a product category, linked through IDCategoria.
 */
namespace MileLio.Entities
{
    public class CategoriaProductoValor : STEntity
    {
        public long IDCategoria { get; set; }
        public string Valor { get; set; }
    }
}
