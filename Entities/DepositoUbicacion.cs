/*
 * A place in a warehouse, given by its Deposito, Pasillo, Estanteria and Estante, with the SKUs
 * kept there.
 */
using System.Linq;

namespace MileLio.Entities
{
    public class DepositoUbicacion : STEntity
    {
        public TrackableCollection<SKUEmpresaUbicacion> SKUsEmpresa { get; set; }
        public Deposito Deposito { get; set; }
        public Pasillo Pasillo { get; set; }
        public Estanteria Estanteria { get; set; }
        public Estante Estante { get; set; }

        public override string ToString()
        {
            // Joins the warehouse name and the IDs of the parts that are set with '-', skipping
            // null parts: warehouse "A" with parts 3 and 7 and no Estante gives "A-3-7".
            return string.Join("-", new[] { Deposito?.Nombre, Pasillo?.ID.ToString(), Estanteria?.ID.ToString(), Estante?.ID.ToString() }.Where(x => x != null));
        }
    }
}
