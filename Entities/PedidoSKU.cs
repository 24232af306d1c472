namespace MileLio.Entities
{
    public class PedidoSKU : STEntity
    {
        public decimal Total_Linea { get; set; }
    }
}
