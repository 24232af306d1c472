/*
 * A purchase order line: the SKU, its quantity and unit price, both decimals.
 */
namespace MileLio.Entities
{
    public class OrdenSKU : STEntity
    {
        public SKUEmpresa SKUEmpresa { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
    }
}
