/*
 * Quantity of one company SKU stored at one depot location.
 */
namespace MileLio.Entities
{
    public class SKUEmpresaUbicacion : STEntity
    {
        public long IDSKUEmpresa { get; set; }
        public decimal Cantidad { get; set; }
        public DepositoUbicacion Ubicacion { get; set; }
    }
}
