/*
 * For one line of a web order, the origin branch and the ID and state of its remito.
 */
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class OrdenWebEstadoLineasDTO
    {
        public long IDSucursalOrigen { get; set; }
        public EstadoRemito EstadoRemito { get; set; }
        public long IDRemito { get; set; }
    }
}
