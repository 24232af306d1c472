/*
 * An issued cheque entity with no members beyond its base.
 */
namespace MileLio.Entities
{
    public class ChequeEmitido : STEntity
    {
    }
}
