/*
 * Grid row for a final retail customer, typed on the base Cliente.
 */
namespace MileLio.Entities
{
    public class ClienteFinalRetailSelectionData : EntitySelectionData<Cliente>
    {
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public string DocumentoIdentidad { get; set; }
        public string Celular { get; set; }
        public string Email { get; set; }
    }
}
