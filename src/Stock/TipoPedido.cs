/*
 * Four-member enum with explicit values 0 through 3.
 */
namespace MileLio.Commons.UI.Stock
{
    public enum TipoPedido
    {
        INTERNO = 0,
        ENTRE_EMPRESAS = 1,
        A_CLIENTE = 2,
        CONSIGNACION = 3
    }
}
