/*
 * One SKU of a partial delivery with its estimated and delivered amounts.
 */
namespace MileLio.Entities
{
    public class OrdenEntregaParcialSKU : STEntity
    {
        public OrdenEntregaParcial EntregaParcial { get; set; }
        public long IDSKUEmpresa { get; set; }
        public SKUEmpresa SKUEmpresa { get; set; }
        public decimal CantEstimada { get; set; }
        public decimal CantEntregada { get; set; }

        /// <summary>
        /// Positive when more came than expected: estimated 10 and delivered 12 gives 2, while
        /// delivered 7 gives -3.
        /// </summary>
        public decimal Diferencia => CantEntregada - CantEstimada;
    }
}
