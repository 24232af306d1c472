/*
 * A partial delivery of an order, with its estimated date, receiving location, supplier and SKU
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileLio.Entities
{
    public class OrdenEntregaParcial : STEntity
    {
        public Orden Orden { get; set; }
        public DateTime? FechaEstimadaEntrega { get; set; }
        public DepositoUbicacion DepositoUbicacionIngreso { get; set; }
        public TrackableCollection<OrdenEntregaParcialSKU> SKUs { get; set; }

        /// <summary>
        /// Builds a new dictionary keyed by IDSKUEmpresa on each read; a null SKUs gives an empty
        /// one, and two lines with the same SKU make ToDictionary throw ArgumentException.
        /// </summary>
        public Dictionary<long, OrdenEntregaParcialSKU> SKUsDictionary => (SKUs ?? new TrackableCollection<OrdenEntregaParcialSKU>()).ToDictionary(x => x.IDSKUEmpresa);

        public Proveedor Proveedor { get; set; }
    }
}
