/*
 * A web order line: the SKU ID, an integer quantity and the branch the goods come from.
 */
namespace MileLio.Entities
{
    public class OrdenWebLinea : STEntity
    {
        public long IDSKUEmpresa { get; set; }
        public int Cantidad { get; set; }
        public Sucursal SucursalOrigen { get; set; }
    }
}
