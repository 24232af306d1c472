/*
 * Three-member enum explicitly numbered 0, 1 and 2.
 */
namespace MileLio.Commons.UI.Stock
{
    public enum TipoRemito
    {
        INTERNO = 0,
        A_CLIENTE = 1,
        CONSIGNACION = 2
    }
}
