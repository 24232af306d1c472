/*
 * An employee type assigned to a branch, which is referenced by its ID.
 */
namespace MileLio.Entities
{
    public class SucursalEmpleadosFijos : STEntity
    {
        public long IDSucursal { get; set; }
        public TipoEmpleado TipoEmpleado { get; set; }
    }
}
