/*
 * Kinds of price list: public, retail and cost.
 */
namespace MileLio.Entities
{
    public enum TipoListaPrecios
    {
        PRECIO_PUBLICO,
        PRECIO_MINORISTA,
        PRECIO_COSTO
    }
}
