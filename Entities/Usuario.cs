/*
 * A user entity linked to an Empleado; ToString returns NombreUsuario for text displays.
 */
namespace MileLio.Entities
{
    public class Usuario : STEntity
    {
        public Empleado Empleado { get; set; }
        public string NombreUsuario { get; set; }

        public override string ToString()
        {
            return NombreUsuario;
        }
    }
}
