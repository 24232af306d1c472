/*
 * Carries a web order's state: its ID and number, the state as an enum plus a numeric tEstado, the
 * pickup branch ID and the state of each line.
 */
using System.Collections.Generic;

namespace MileLio.Entities
{
    public class OrdenWebEstadoDTO
    {
        public long IDOrdenWeb { get; set; }
        public string NroOrdenWeb { get; set; }
        public EstadoOrdenWeb EstadoOrdenWeb { get; set; }
        public long tEstado { get; set; }
        public long IDSucursalRetiro { get; set; }
        public List<OrdenWebEstadoLineasDTO> LineasEstadoOrdenWeb { get; set; }
    }
}
