/*
 * A search row for defects, carrying the defect and its type as text.
 */
namespace MileLio.Entities
{
    public class FallaMercaderiaSelectionData : EntitySelectionData<FallaMercaderia>
    {
        public string Falla { get; set; }
        public string Tipo { get; set; }
    }
}
