/*
 * A kind of fault or defect, identified by its name.
 */
namespace MileLio.Entities
{
    public class TipoFalla : STEntity
    {
        public string Nombre { get; set; }
    }
}
