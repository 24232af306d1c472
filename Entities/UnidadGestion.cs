/*
 * A named STEntity with a UsaTalles flag and its EstructuraUnidadGestion entries.
 */
namespace MileLio.Entities
{
    public class UnidadGestion : STEntity
    {
        public string Nombre { get; set; }
        public bool UsaTalles { get; set; }
        public TrackableCollection<EstructuraUnidadGestion> Estructura { get; set; }
    }
}
