/*
 * A customer's account in an external system, by that system's ID and identifier.
 */
namespace MileLio.Entities
{
    public class CuentaCliente : STEntity
    {
        public long IDSistemaExterno { get; set; }
        public string IdentificadorExterno { get; set; }
        public string NombreExterno { get; set; }
    }
}
