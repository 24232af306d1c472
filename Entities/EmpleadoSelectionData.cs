/*
 * Grid row for an employee, typed on Cliente. It prints as name and surname trimmed, so a missing
 * surname leaves no trailing space.
 */
namespace MileLio.Entities
{
    public class EmpleadoSelectionData : EntitySelectionData<Cliente>
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string DocumentoIdentidad { get; set; }
        public long NumeroEmpleado { get; set; }
        public bool EsVendedorMayorista { get; set; }

        public override string ToString()
        {
            return (Nombre + " " + Apellido).Trim();
        }
    }
}
