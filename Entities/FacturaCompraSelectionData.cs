namespace MileLio.Entities
{
    public class FacturaCompraSelectionData : EntitySelectionData<Factura>
    {
    }
}
