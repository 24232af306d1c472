namespace MileLio.Entities
{
    public class CategoriaProductoValor : STEntity
    {
        public long IDCategoria { get; set; }
        public CategoriaProducto Categoria { get; set; }
        public string Valor { get; set; }
    }
}
