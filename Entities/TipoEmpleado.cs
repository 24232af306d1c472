/*
 * An employee type, identified by its name.
 */
namespace MileLio.Entities
{
    public class TipoEmpleado : STEntity
    {
        public string Nombre { get; set; }
    }
}
