namespace MileLio.Entities
{
    /// <summary>
    /// The price of one SKU in one price list, as the price queries return it.
    /// </summary>
    public class SKUPrecioEdit
    {
        public long IDSKUEmpresa { get; set; }

        public long IDListaPrecio { get; set; }

        /// <summary>
        /// The list's name.
        /// </summary>
        public string ListaPrecio { get; set; }

        public string SimboloMoneda { get; set; }

        public decimal Precio { get; set; }

        public decimal PrecioIVAInc { get; set; }

        public SKUEmpresaSelectionData SKU { get; set; }
    }
}
