namespace MileLio.Entities
{
    public class Pedido : STEntity
    {
        public string SerieYNroInterno { get; set; }
        public long? IDMoneda { get; set; }
        public Moneda Moneda { get; set; }
        public long IDSucursalOrigen { get; set; }
        public long IDTipoDocumento { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        public TrackableCollection<PedidoSKU> SKUs { get; set; }
    }
}
