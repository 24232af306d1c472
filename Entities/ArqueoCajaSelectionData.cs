/*
 * The flattened grid row for a cash count. The till, branch and user appear as names or IDs, and
 * the kind and audit state are enums where ArqueoCaja keeps integers. The counted values come as
 * their own row type.
 */
using System;
using System.Collections.Generic;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class ArqueoCajaSelectionData : EntitySelectionData<ArqueoCaja>
    {
        public long? IDAperturaCaja { get; set; }
        public DateTime Fecha { get; set; }
        public decimal MontoDiferencia { get; set; }
        public string NombreCaja { get; set; }
        public long IDCaja { get; set; }
        public long IDSucursal { get; set; }
        public string NombreSucursal { get; set; }
        public string NombreUsuario { get; set; }
        public TipoArqueo TipoArqueo { get; set; }
        public EstadoAuditoria EstadoAuditoria { get; set; }
        public DateTime? FechaEntrega { get; set; }
        public string ComentariosEntrega { get; set; }
        public string Comentarios { get; set; }
        public string ComentariosAuditoria { get; set; }
        public decimal TotalVentasML { get; set; }
        public DateTime? FechaPasajeContabilidad { get; set; }
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        /// <summary>
        /// No default, so Valores is null until whoever builds the row fills it.
        /// </summary>
        public IEnumerable<ArqueoCajaValorSelectionData> Valores { get; set; }

        /// <summary>
        /// True exactly when FechaPasajeContabilidad has a value, and false while that date is
        /// null.
        /// </summary>
        public bool PasadoContabilidad => FechaPasajeContabilidad.HasValue;
    }
}
