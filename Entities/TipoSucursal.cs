/*
 * Its only member, Mayorista, is 0, which is also the enum's default.
 */
namespace MileLio.Entities
{
    public enum TipoSucursal
    {
        Mayorista
    }
}
