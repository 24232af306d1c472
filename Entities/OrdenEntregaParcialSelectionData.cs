/*
 * A search row for partial deliveries that adds nothing to the typed base row.
 */
namespace MileLio.Entities
{
    public class OrdenEntregaParcialSelectionData : EntitySelectionData<OrdenEntregaParcial>
    {
    }
}
