/*
 * A cash count of one Caja, with its date, difference, sales total, audit fields and the values
 * counted per currency and payment method. The kind and the audit state are stored as integers,
 * and TipoArqueo exposes the kind as the enum. Valores has no default and stays null until it is
 * set.
 */
using System;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class ArqueoCaja : STEntity
    {
        public long? IDAperturaCaja { get; set; }
        public DateTime Fecha { get; set; }
        public decimal MontoDiferencia { get; set; }
        public long IDCaja { get; set; }
        public Caja Caja { get; set; }
        public Usuario Usuario { get; set; }
        public int tTipoArqueo { get; set; }
        public int tEstadoAuditoria { get; set; }
        public DateTime? FechaEntrega { get; set; }
        public string ComentariosEntrega { get; set; }
        public string Comentarios { get; set; }
        public string ComentariosAuditoría { get; set; }
        public decimal TotalVentasML { get; set; }
        public DateTime? FechaPasajeContabilidad { get; set; }
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        public TrackableCollection<ArqueoValorCaja> Valores { get; set; }

        /// <summary>
        /// Plain cast with no range check: 0 gives Apertura and 1 gives Cierre, while any other
        /// stored number yields an enum value with no name.
        /// </summary>
        public TipoArqueo TipoArqueo => (TipoArqueo)tTipoArqueo;
    }
}
