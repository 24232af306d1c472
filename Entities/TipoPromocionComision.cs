/*
 * Kind of promotion commission used by Promocion; the enum declares no named members.
 */
namespace MileLio.Entities
{
    public enum TipoPromocionComision
    {
    }
}
