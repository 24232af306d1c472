/*
 * Search-grid row for an Area, carrying its code and name columns.
 */
namespace MileLio.Entities
{
    public class AreaSelectionData : EntitySelectionData<Area>
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
