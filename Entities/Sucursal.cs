/*
 * A branch of a company, holding its depots, cash desks, POS terminals, sales depot, address,
 * report image and map coordinates. IDSucursal and Id both expose the inherited ID, and ToString
 * shows Nombre.
 */
namespace MileLio.Entities
{
    public class Sucursal : STEntity
    {
        public long IDSucursal { get => ID; set => ID = value; }

        public Empresa Empresa { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string DescripcionAbreviada { get; set; }
        /// <summary>
        /// Kept apart from Empresa, and nothing here keeps the two in step.
        /// </summary>
        public long IDEmpresa { get; set; }
        public bool Borrado { get; set; }
        public bool EsConsignacion { get; set; }
        public TipoSucursal TipoSucursal { get; set; }
        public long? IDDepositoVentas { get; set; }
        public Deposito DepositoVentas { get; set; }
        public TrackableCollection<Deposito> Depositos { get; set; }
        public TrackableCollection<Caja> Cajas { get; set; }
        public TrackableCollection<POS> POSs { get; set; }
        public Imagen ImagenReportes { get; set; }
        public Direccion Direccion { get; set; }

        public Sucursal()
        {
        }

        /// <summary>
        /// Builds a lightweight branch with only a name and an ID, leaving every reference null and
        /// every collection unset.
        /// </summary>
        public Sucursal(string nombre, long id)
        {
            Nombre = nombre;
            ID = id;
        }

        /// <summary>
        /// The ID under the name that the cost-centre combo's ValueMember gives.
        /// </summary>
        public long Id => ID;

        /// <summary>
        /// Latitude and longitude; both stay null until they are set.
        /// </summary>
        public decimal? UbicacionLatitud { get; set; }
        public decimal? UbicacionLongitud { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
