namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    /// <summary>A spare part used in a repair: the SKU, its units and what they cost in all.</summary>
    public class RmaSkuRepuesto
    {
        public long IdSkuEmpresa { get; set; }
        public double Cantidad { get; set; }
        public decimal PrecioTotal { get; set; }
    }
}
