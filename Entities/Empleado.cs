/*
 * An employee, kept as a ClienteRetail, with a number, a type, a wholesale seller flag and
 * fixed-staff entries that start empty.
 */
namespace MileLio.Entities
{
    public class Empleado : ClienteRetail
    {
        public long NumeroEmpleado { get; set; }
        public TipoEmpleado TipoEmpleado { get; set; }
        public bool EsVendedorMayorista { get; set; }
        public TrackableCollection<SucursalEmpleadosFijos> EmpleadosFijos { get; set; } = new TrackableCollection<SucursalEmpleadosFijos>();
    }
}
