/*
 * One invoice line: the company SKU sold, its quantity, unit price and free text.
 */
namespace MileLio.Entities
{
    public class FacturaLinea : STEntity
    {
        public long IDFacura { get; set; }
        public SKUEmpresa SKUEmpresa { get; set; }
        /// <summary>
        /// Quantity is a double while the price is a decimal, so a line total needs a conversion.
        /// </summary>
        public double Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        public string TextoLinea { get; set; }
    }
}
