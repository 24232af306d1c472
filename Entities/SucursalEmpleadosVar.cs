using System;

namespace MileLio.Entities
{
    /// <summary>
    /// An employee's type over a validity period; a null VigenciaHasta leaves the period
    /// open-ended.
    /// </summary>
    public class SucursalEmpleadosVar : STEntity
    {
        public Empleado Empleado { get; set; }
        public TipoEmpleado TipoEmpleado { get; set; }
        public DateTime VigenciaDesde { get; set; }
        public DateTime? VigenciaHasta { get; set; }
    }
}
