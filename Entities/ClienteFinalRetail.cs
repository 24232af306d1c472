/*
 * A ClienteRetail subtype that adds no members of its own.
 */
namespace MileLio.Entities
{
    public class ClienteFinalRetail : ClienteRetail
    {
    }
}
