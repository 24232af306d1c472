/*
 * One line of an electronic invoice as read, next to the SKU matched to it and the VAT rate that
 * SKU implies, so the two rates can be compared. Only the SKUEmpresaMilelio setter keeps
 * TasaIVAMilelio in step, and IDSKUEmpresa is set apart from it.
 */
namespace MileLio.Entities
{
    public class EFacturaDetalleSelectionData : EntitySelectionData
    {
        public string DETNomItem { get; set; }
        public double? DETCantidad { get; set; }
        public int? DETIndFact { get; set; }
        public decimal DETPrecioUnitario { get; set; }
        public decimal PrecioUnitarioSinIVA { get; set; }
        public decimal PrecioUnitarioConIVA { get; set; }
        public decimal TotalLinea { get; set; }
        public decimal? TasaIVAEFactura { get; set; }
        public decimal? TasaIVAMilelio { get; set; }
        public long? IDSKUEmpresa { get; set; }
        private SKUEmpresa skuEmpresaMilelio;

        /// <summary>The SKU picked for the line; picking it gives the line its product's VAT rate.</summary>
        public SKUEmpresa SKUEmpresaMilelio
        {
            get => skuEmpresaMilelio;
            set
            {
                skuEmpresaMilelio = value;
                // A null SKU clears the rate, a SKU whose product or tax is missing gives 0, and a
                // product tax rate of 22 is stored as 22.
                TasaIVAMilelio = value == null ? (decimal?)null : (decimal)(value.ProductoEmpresa?.Impuesto?.Tasa ?? 0);
            }
        }
        public long? IDSucursalCentroCostos { get; set; }

        /// <summary>
        /// Nullable comparison: two nulls count as equal, while null and a number do not.
        /// </summary>
        public bool TasasAreEqual => TasaIVAEFactura == TasaIVAMilelio;

        public bool IsTasaIvaEfacturaEqualToTasaIvaMilelio => TasasAreEqual;

        public EFacturaDetalleSelectionData Clone()
        {
            // Shallow copy: the clone shares the same SKU object and keeps its rate without going
            // through the setter.
            return (EFacturaDetalleSelectionData)MemberwiseClone();
        }
    }
}
