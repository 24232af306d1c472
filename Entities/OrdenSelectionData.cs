/*
 * A search row for purchase orders with ordered and received totals, the pending amount between
 * them and light lines.
 */
using System;
using System.Collections.Generic;

namespace MileLio.Entities
{
    public class OrdenSelectionData : EntitySelectionData<Orden>
    {
        public List<OrdenLineaSelectionData> Lineas { get; set; }
        public DateTime? Fecha { get; set; }
        public string Proveedor { get; set; }
        public string SucursalRecepcion { get; set; }
        public double Cantidad { get; set; }
        public double Recibido { get; set; }

        /// <summary>
        /// Recomputed on each read: 50 ordered and 20 received give 30, and receiving more than
        /// ordered makes it negative.
        /// </summary>
        public double Pendiente => Cantidad - Recibido;

        /// <summary>
        /// Holds only the SKU ID and the quantity of each line.
        /// </summary>
        public class OrdenLineaSelectionData
        {
            public long IDSKUEmpresa { get; set; }
            public double Cantidad { get; set; }
        }
    }
}
