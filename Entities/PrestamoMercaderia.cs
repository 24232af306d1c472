/*
 * A goods loan entity that declares no members beyond STEntity.
 */
namespace MileLio.Entities
{
    public class PrestamoMercaderia : STEntity
    {
    }
}
