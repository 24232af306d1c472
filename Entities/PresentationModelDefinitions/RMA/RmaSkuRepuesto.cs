namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class RmaSkuRepuesto
    {
        public long IdSkuEmpresa { get; set; }
        public decimal PrecioTotal { get; set; }
    }
}
