namespace MileLio.Entities
{
    public class DepositoUbicacion : STEntity
    {
        public TrackableCollection<SKUEmpresaUbicacion> SKUsEmpresa { get; set; }
        public Deposito Deposito { get; set; }
        public Pasillo Pasillo { get; set; }
        public Estanteria Estanteria { get; set; }
        public Estante Estante { get; set; }
    }
}
