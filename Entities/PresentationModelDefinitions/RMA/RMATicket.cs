/*
 * The data of one return ticket: entry, customer ID document, article, customer, presentation,
 * notes, quantity, quote amount and currency, state, code, phone and the spare parts used.
 */
using System.Collections.Generic;

namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class RMATicket
    {
        public long Id { get; set; }
        public string Ingreso { get; set; }
        public string Cedula { get; set; }
        public string Articulo { get; set; }
        public string Cliente { get; set; }
        public string Presentacion { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// An int here, while RmaSkuRepuesto holds its quantity as a double.
        /// </summary>
        public int Cantidad { get; set; }
        public decimal PresupuestoImporte { get; set; }
        public string PresupuestoMoneda { get; set; }
        public string Estado { get; set; }
        public string Codigo { get; set; }
        public string Telefono { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public List<RmaSkuRepuesto> Repuestos { get; set; }
    }
}
