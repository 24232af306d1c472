/*
 * An area with a code and a name, shown in text by Nombre alone.
 */
namespace MileLio.Entities
{
    public class Area : STEntity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
