/*
 * A warehouse with its locations, branch, default location, the branches that sell from it and its
 * address. EsLogico, Borrado and DepositoConInterfazStock are flags. IDSucursal is set separately
 * from Sucursal, so the two are not kept in step here.
 */
namespace MileLio.Entities
{
    public class Deposito : STEntity
    {
        public long IDDeposito { get => ID; set => ID = value; }

        public string Nombre { get; set; }
        public bool EsLogico { get; set; }
        public bool Borrado { get; set; }
        public TrackableCollection<DepositoUbicacion> Ubicaciones { get; set; }
        public Sucursal Sucursal { get; set; }
        public DepositoUbicacion UbicacionDefault { get; set; }
        public TrackableCollection<Sucursal> SucursalesDepositoVentas { get; set; }
        public bool DepositoConInterfazStock { get; set; }
        public Direccion Direccion { get; set; }

        /// <summary>
        /// Falls back to Nombre alone when Sucursal is unset; otherwise warehouse "Central" in
        /// branch "Centro" shows as "Central (Centro)".
        /// </summary>
        public string NombreConSucursal => Sucursal == null ? Nombre : Nombre + " (" + Sucursal.Nombre + ")";

        public long IDSucursal { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
