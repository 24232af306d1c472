/*
 * Selection row for a season, with its code and name.
 */
namespace MileLio.Entities
{
    public class TemporadaSelectionData : EntitySelectionData<Temporada>
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
