/*
 * Enumerates tax registration kinds; its members take the default values 0 to 5 in declaration
 * order.
 */
namespace MileLio.Entities
{
    public enum TipoRegistroImpositivo
    {
        RUC_URU,
        CUIT_ARG,
        RUC_PY,
        RUT,
        CUIT,
        RUT_PY
    }
}
