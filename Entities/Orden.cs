namespace MileLio.Entities
{
    public class Orden : STEntity
    {
        public Sucursal SucursalRecepcion { get; set; }
        public TrackableCollection<OrdenSKU> SKUs { get; set; }
        public TrackableCollection<OrdenEntregaParcial> EntregasParciales { get; set; }
    }
}
