/*
 * The grid row for a CarpetaImportacion, repeating the entity's fields one for one. Here
 * IDCarpetaImportacion is its own property and not bound to the row's ID as in the entity, so each
 * one is set separately.
 */
using System;

namespace MileLio.Entities
{
    public class CarpetaImportacionSelectionData : EntitySelectionData<CarpetaImportacion>
    {
        public long IDCarpetaImportacion { get; set; }
        public string NumeroCarpeta { get; set; }
        public string DUA { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaApertura { get; set; }
        public DateTime? FechaCierre { get; set; }
        public string Estado { get; set; }
        public decimal RatioNacionalizacion { get; set; }
        public DateTime? FechaPasajeContabilidad { get; set; }
        public decimal Cotizacion { get; set; }
        public DateTime? FechaConocimientoEmbarque { get; set; }
        public string LOG { get; set; }
    }
}
