/*
 * A stock-keeping unit of a product, with its size, season, its own category values and whether it
 * counts stock.
 */
namespace MileLio.Entities
{
    public class SKU : STEntity
    {
        public string Nombre { get; set; }
        public Producto Producto { get; set; }
        public Talle Talle { get; set; }
        public Temporada Temporada { get; set; }
        /// <summary>
        /// Set apart from Talle, and nothing here keeps the two in step.
        /// </summary>
        public long? IDTalle { get; set; }
        public TrackableCollection<CategoriaProductoValor> Valores { get; set; }
        public bool ContabilizaStock { get; set; }
    }
}
