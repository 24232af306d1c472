/*
 * A commercial group entity that declares no members beyond STEntity.
 */
namespace MileLio.Entities
{
    public class GrupoComercial : STEntity
    {
    }
}
