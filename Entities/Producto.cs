/*
 * A product: internal code, name, description, type, management unit, season and how it is
 * handled, lot use, main image, per-company data and category values.
 */
namespace MileLio.Entities
{
    public class Producto : STEntity
    {
        public string CodigoInterno { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public TipoProducto TipoProducto { get; set; }
        public UnidadGestion UnidadGestion { get; set; }
        public Temporada Temporada { get; set; }
        public int tTemporalidad { get; set; }
        public bool TemporadaANivelProducto { get; set; }
        public bool UsaLote { get; set; }
        /// <summary>
        /// Set independently of ImagenPrincipal; it is nullable, so a product may have no main
        /// image.
        /// </summary>
        public long? IDImagenPrincipal { get; set; }
        public Imagen ImagenPrincipal { get; set; }
        /// <summary>
        /// Neither collection is initialized here, so both start null.
        /// </summary>
        public TrackableCollection<ProductoEmpresa> ProductosEmpresa { get; set; }
        public TrackableCollection<CategoriaProductoValor> ValoresCategoria { get; set; }
    }
}
