/*
 * Configuration of a document type, giving its kind, code, name and mode, with flags such as
 * cancellation, tax calculation, cash sale, return, accounting entry, stock movement and
 * correlative pre-printed numbering. It also names its counter-document type, the form's line
 * count, the destination that a delivery-note type fixes and the roles allowed to use it.
 * IDTipoDocumento is an alias of the inherited ID, and ToString shows Nombre.
 */
namespace MileLio.Entities
{
    public class TipoDocumento : STEntity
    {
        public long IDTipoDocumento { get => ID; set => ID = value; }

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
        /// <summary>
        /// Nullable, so a type may have no cash-movement type.
        /// </summary>
        public long? IDTipoMovimientoCaja { get; set; }
        public bool PreImpresoCorrelativo { get; set; }
        public bool RequiereFactura { get; set; }
        public long? IDImagenMenu { get; set; }
        public Imagen ImagenMenu { get; set; }
        /// <summary>
        /// Another TipoDocumento, which may refer back to this type's own table.
        /// </summary>
        public TipoDocumento TipoDocContraDoc { get; set; }
        public int CantLineasFormulario { get; set; }
        public TipoDocumentoRemitoDestino TipoDocumentoRemitoDestino { get; set; }
        public TrackableCollection<Rol> RolesAutorizados { get; set; }
        public bool Manual { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
