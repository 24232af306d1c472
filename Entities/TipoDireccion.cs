/*
 * Address filter that selects every address or only the main fiscal one.
 */
namespace MileLio.Entities
{
    public enum TipoDireccion
    {
        Todos,
        PrincipalFiscal
    }
}
