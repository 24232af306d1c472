/*
 * A type for a customer's debt that declares no members and does not derive from STEntity.
 */
namespace MileLio.Entities.Extensions
{
    public class DeudaCliente
    {
    }
}
