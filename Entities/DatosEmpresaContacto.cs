/*
 * Company contact data with no members beyond its base.
 */
namespace MileLio.Entities
{
    public class DatosEmpresaContacto : STEntity
    {
    }
}
