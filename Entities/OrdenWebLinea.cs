namespace MileLio.Entities
{
    public class OrdenWebLinea : STEntity
    {
        public long IDOrdenWebLinea { get => ID; set => ID = value; }

        public long IDSKUEmpresa { get; set; }
        public SKUEmpresa SKUEmpresa { get; set; }
        public int Cantidad { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        public long? IDRemito { get; set; }
        public bool Reservado { get; set; }
    }
}
