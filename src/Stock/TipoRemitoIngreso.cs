/*
 * Enum of two members fixed at 0 and 1.
 */
namespace MileLio.Commons.UI.Stock
{
    public enum TipoRemitoIngreso
    {
        PROVEEDOR = 0,
        DE_CLIENTE = 1
    }
}
