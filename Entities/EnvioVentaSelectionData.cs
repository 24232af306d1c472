/*
 * A search row for a sale's shipment that adds only its labels, held as one string.
 */
namespace MileLio.Entities
{
    public class EnvioVentaSelectionData : EntitySelectionData
    {
        public string Etiquetas { get; set; }
    }
}
