/*
 * A search row for purchase invoices with date, series, number, supplier, currency and total as
 * display values.
 */
using System;

namespace MileLio.Entities
{
    /// <summary>
    /// Typed by Factura, not FacturaCompra, so GetEntityID returns an EntityID&lt;Factura&gt;.
    /// </summary>
    public class FacturaCompraSelectionData : EntitySelectionData<Factura>
    {
        public DateTime Fecha { get; set; }
        public string Serie { get; set; }
        public long? Numero { get; set; }
        public string Proveedor { get; set; }
        public string Moneda { get; set; }
        public decimal Total { get; set; }
    }
}
