/*
 * Two-member enum pinned to 0 and 1; default(TipoCompraVenta) is RECIBOSVENTA.
 */
namespace MileLio.Commons.UI.Busquedas
{
    public enum TipoCompraVenta
    {
        RECIBOSVENTA = 0,
        RECIBOSCOMPRA = 1
    }
}
