/*
 * Two-value enum with explicit 0 and 1, so reordering keeps values.
 */
namespace MileLio.Commons.UI.Busquedas
{
    public enum TipoFiltroPedido
    {
        Enviados = 0,
        Recibidos = 1
    }
}
