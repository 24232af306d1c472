/*
 * Its only member, AperturaCaja, is 0, which is also the enum's default.
 */
namespace MileLio.Entities
{
    public enum TipoValorArqueo
    {
        AperturaCaja
    }
}
