/*
 * Explicitly numbers both members, keeping their integer values fixed if reordered.
 */
namespace MileLio.Commons.UI.Busquedas
{
    public enum TipoFiltroRemito
    {
        Enviados = 0,
        Recibidos = 1
    }
}
