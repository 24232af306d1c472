/*
 * Kinds of arqueo: Apertura is 0 and Cierre 1, the integers that ArqueoCaja.tTipoArqueo stores.
 */
namespace MileLio.Commons.Utils
{
    public enum TipoArqueo
    {
        Apertura,
        Cierre
    }
}
