/*
 * A purchase invoice entity that declares nothing beyond what STEntity gives it.
 */
namespace MileLio.Entities
{
    public class FacturaCompra : STEntity
    {
    }
}
