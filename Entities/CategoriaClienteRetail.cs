/*
 * A retail customer category by name, where IDCategoriaClienteRetail aliases the base ID.
 */
namespace MileLio.Entities
{
    public class CategoriaClienteRetail : STEntity
    {
        public string Nombre { get; set; }
        public long IDCategoriaClienteRetail { get => ID; set => ID = value; }
    }
}
