/*
 * A search row for an invoice that also carries light lines, the customer's document number, a
 * generated code, a suspended flag, notes and a shipment row.
 */
using System.Collections.Generic;

namespace MileLio.Entities
{
    public class FacturaSelectionData : EntitySelectionData<Factura>
    {
        /// <summary>
        /// A light line holding only SKU ID, quantity and text instead of the FacturaLinea entity;
        /// the SKU ID is nullable.
        /// </summary>
        public class FacturaLineaSelectionData
        {
            public long? IDSKUEmpresa { get; set; }
            public double Cantidad { get; set; }
            public string TextoLinea { get; set; }
        }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public List<FacturaLineaSelectionData> Lineas { get; set; }
        public string ClienteNroDocumento { get; set; }
        public string CodigoGenerado { get; set; }
        public bool Suspendida { get; set; }
        public string Observaciones { get; set; }
        public EnvioVentaSelectionData EnvioVenta { get; set; }
    }
}
