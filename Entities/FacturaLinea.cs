namespace MileLio.Entities
{
    public class FacturaLinea : STEntity
    {
        public long IDFacura { get; set; }
    }
}
