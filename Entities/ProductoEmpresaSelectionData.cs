/*
 * A search row for a company's product that flattens product and company data into display fields:
 * codes, names, type and season as text, the flags and the image data.
 */
namespace MileLio.Entities
{
    public class ProductoEmpresaSelectionData : EntitySelectionData<ProductoEmpresa>
    {
        public long IDProducto { get; set; }
        public string CodigoInterno { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string TipoProducto { get; set; }
        public UnidadGestion UnidadGestion { get; set; }
        public string Temporada { get; set; }
        public int tTemporalidad { get; set; }
        /// <summary>
        /// Flag names differ from the entities (TemporadaNivelProducto against
        /// TemporadaANivelProducto, SaldoANivelProducto against SaldoNivelProducto), so mapping
        /// code has to pair them explicitly.
        /// </summary>
        public bool TemporadaNivelProducto { get; set; }
        public bool HabilitadoVenta { get; set; }
        public bool Activo { get; set; }
        public string Empresa { get; set; }
        public long IDEmpresa { get; set; }
        public bool ALiquidar { get; set; }
        public bool SaldoANivelProducto { get; set; }
        public bool EsSaldo { get; set; }
        public bool TagOn { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no image ID.
        /// </summary>
        public long? IDImagen { get; set; }
        public byte[] Thumbnail { get; set; }
        public string ImageURL { get; set; }
    }
}
