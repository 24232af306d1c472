namespace MileLio.Entities
{
    public class ListaPrecioSucursal : STEntity
    {
        public long IDSucursal { get; set; }
        public ListaPrecio ListaPrecio { get; set; }
        public bool Vigente { get; set; }
        public int Ordenbusqueda { get; set; }
    }
}
