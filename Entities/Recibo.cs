/*
 * A receipt entity that adds nothing to the inherited ID and change tracking.
 */
namespace MileLio.Entities
{
    public class Recibo : STEntity
    {
    }
}
