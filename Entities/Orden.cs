/*
 * A purchase order to a supplier, with an optional date, the receiving branch, its SKU lines and
 * its partial deliveries.
 */
using System;

namespace MileLio.Entities
{
    public class Orden : STEntity
    {
        public Proveedor Proveedor { get; set; }
        public DateTime? Fecha { get; set; }
        public Sucursal SucursalRecepcion { get; set; }
        /// <summary>
        /// Neither collection is initialized here, so both start null.
        /// </summary>
        public TrackableCollection<OrdenSKU> SKUs { get; set; }
        public TrackableCollection<OrdenEntregaParcial> EntregasParciales { get; set; }
    }
}
