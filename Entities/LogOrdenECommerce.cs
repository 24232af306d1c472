/*
 * One log entry for an e-commerce order: when it was logged, its state, interface, origin site,
 * alias and label, and the linked document ID if any.
 */
using System;

namespace MileLio.Entities
{
    public class LogOrdenECommerce
    {
        public string IdOrden { get; set; }
        public long? IdDocumento { get; set; }
        public DateTime LogDate { get; set; }
        public string Estado { get; set; }
        public string Interfaz { get; set; }
        public string WebOrigen { get; set; }
        public string Alias { get; set; }
        public string Etiqueta { get; set; }

        /// <summary>
        /// True when Etiqueta is null, empty or only white space; for example "  " counts as having
        /// no label.
        /// </summary>
        public bool NoTieneEtiqueta => string.IsNullOrWhiteSpace(Etiqueta);
    }
}
