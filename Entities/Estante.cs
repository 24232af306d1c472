/*
 * A shelf entity that declares nothing of its own, so all its data comes from STEntity.
 */
namespace MileLio.Entities
{
    public class Estante : STEntity
    {
    }
}
