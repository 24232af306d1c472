/*
 * Flat selection row for a document type that mostly mirrors TipoDocumento's flags. It differs in
 * carrying MueveCaja instead of the cash-movement type ID, the menu image as thumbnail bytes, and
 * the counter-document as text in ContraDocumento.
 */
namespace MileLio.Entities
{
    public class TipoDocumentoSelectionData : EntitySelectionData<TipoDocumento>
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public TipoDoc Tipo { get; set; }
        public string Modo { get; set; }
        public bool InternoSistema { get; set; }
        public bool AdmiteCancelacion { get; set; }
        public bool CalculaImpuestos { get; set; }
        public bool EsContado { get; set; }
        public bool EsDevolucion { get; set; }
        public bool GeneraAsiento { get; set; }
        public bool MueveStock { get; set; }
        public bool MueveCaja { get; set; }
        public bool PreImpresoCorrelativo { get; set; }
        public bool RequiereFactura { get; set; }
        public long? IDImagenMenu { get; set; }
        public byte[] Thumbnail { get; set; }
        public string ContraDocumento { get; set; }
    }
}
