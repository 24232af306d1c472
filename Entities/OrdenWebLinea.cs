namespace MileLio.Entities
{
    public class OrdenWebLinea : STEntity
    {
    }
}
