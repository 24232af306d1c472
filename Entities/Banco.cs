/*
 * A bank, known only by its name.
 */
namespace MileLio.Entities
{
    public class Banco : STEntity
    {
        public string Nombre { get; set; }
    }
}
