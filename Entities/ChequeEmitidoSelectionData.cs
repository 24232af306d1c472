/*
 * A grid row for an issued cheque. Bank, currency and supplier appear both as display text and as
 * IDs, and IDProveedor may be null. Selected holds the row's check, and IngresoManual marks a
 * cheque entered by hand.
 */
using System;

namespace MileLio.Entities
{
    public class ChequeEmitidoSelectionData : EntitySelectionData<ChequeEmitido>
    {
        public bool Selected { get; set; }
        public DateTime? FechaPagoDiferido { get; set; }
        public string PagueseA { get; set; }
        public string MonedaCod { get; set; }
        public decimal Importe { get; set; }
        public long Numero { get; set; }
        public string Serie { get; set; }
        public string BancoNombre { get; set; }
        public EstadoChequeEmitido Estado { get; set; }
        public DateTime FechaEmision { get; set; }
        public DateTime? FechaImpresion { get; set; }
        public string Proveedor { get; set; }
        public bool IngresoManual { get; set; }
        public string MonedaSimbolo { get; set; }
        public long IDMoneda { get; set; }
        public long IDBanco { get; set; }
        public long? IDProveedor { get; set; }

        /// <summary>
        /// Joins the parts with one space and trims, so a null or empty Serie leaves just the
        /// number: Serie "" and Numero 15 give "15".
        /// </summary>
        public string SerieNumero => (Serie + " " + Numero).Trim();
    }
}
