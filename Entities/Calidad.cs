/*
 * A quality entity that has only a name.
 */
namespace MileLio.Entities
{
    public class Calidad : STEntity
    {
        public string Nombre { get; set; }
    }
}
