/*
 * A shelving entity that declares no members and takes everything from STEntity.
 */
namespace MileLio.Entities
{
    public class Estanteria : STEntity
    {
    }
}
