namespace MileLio.Entities
{
    public class Factura : STEntity
    {
    }
}
