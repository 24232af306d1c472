/*
 * An invoice: its document type, branch, point of sale, customer, currency, date and notes, plus
 * its lines.
 */
using System;

namespace MileLio.Entities
{
    public class Factura : STEntity
    {
        public TipoDocumento TipoDocumento { get; set; }
        public Sucursal Sucursal { get; set; }
        public POS POS { get; set; }
        public Cliente Cliente { get; set; }
        public Moneda Moneda { get; set; }
        public DateTime Fecha { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// Starts as an empty collection, so lines can be added without a null check unless a
        /// setter assigns null.
        /// </summary>
        public TrackableCollection<FacturaLinea> Lineas { get; set; } = new TrackableCollection<FacturaLinea>();
    }
}
