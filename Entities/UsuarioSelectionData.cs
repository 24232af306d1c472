/*
 * Selection data over Usuario, adding NombreUsuario and Nombre to what the base holds.
 */
namespace MileLio.Entities
{
    public class UsuarioSelectionData : EntitySelectionData<Usuario>
    {
        public string NombreUsuario { get; set; }
        public string Nombre { get; set; }
    }
}
