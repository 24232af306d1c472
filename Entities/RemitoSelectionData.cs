/*
 * Flat selection row for a Remito, with its series and internal number joined in one string, the
 * currency ID, the total including VAT, its state and document fields, the origin and destination
 * branch and depot names, the customer, and the SKU quantity of each line.
 */
using System;
using System.Collections.Generic;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class RemitoSelectionData : EntitySelectionData<Remito>
    {
        public string SerieYNroInterno { get; set; }
        public long IDMoneda { get; set; }
        public decimal TotalFinalIVAIncl { get; set; }
        public List<RemitoLineaSelectionData> Lineas { get; set; }
        public EstadoRemito EstadoRemito { get; set; }
        public string TipoDocumento { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime? FechaDocumento { get; set; }
        public string Descripcion { get; set; }
        public string SucursalOrigen { get; set; }
        public string DepositoOrigen { get; set; }
        public string SucursalDestino { get; set; }
        public string DepositoDestino { get; set; }
        public string Cliente { get; set; }

        /// <summary>
        /// Never null. When Lineas is null, each call returns a new empty list, so items added to
        /// that list are lost; add them to Lineas instead.
        /// </summary>
        public List<RemitoLineaSelectionData> LineasList => Lineas ?? new List<RemitoLineaSelectionData>();

        /// <summary>
        /// A note line reduced to its SKU ID, SKU code and quantity.
        /// </summary>
        public class RemitoLineaSelectionData
        {
            public long IDSKUEmpresa { get; set; }
            public string CodigoSKU { get; set; }
            public double Cantidad { get; set; }
        }
    }
}
