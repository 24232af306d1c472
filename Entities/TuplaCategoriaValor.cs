namespace MileLio.Entities
{
    public class TuplaCategoriaValor
    {
        public long IDCategoria { get; set; }
        public string Valor { get; set; }

        /// <summary>
        /// True when the value is the product's, false when it belongs to one SKU only.
        /// </summary>
        public bool ANivelProducto { get; set; }
    }
}
