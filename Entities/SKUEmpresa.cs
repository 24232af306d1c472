/*
 * A SKU as one company holds it, with its internal code, barcodes, quality, balance flag, state,
 * wholesale pack count and component SKUs. Talle and GetValorCategoria read through SKU and its
 * Producto, and they give null when any link in that chain is missing.
 */
using System.Linq;

namespace MileLio.Entities
{
    public class SKUEmpresa : STEntity
    {
        public long IDSKUEmpresa { get => ID; set => ID = value; }

        public CodigoBarra CodigoInterno { get; set; }
        public long IDSKU { get; set; }
        public SKU SKU { get; set; }
        public ProductoEmpresa ProductoEmpresa { get; set; }
        public Calidad Calidad { get; set; }
        public bool EsSaldo { get; set; }
        public EstadoSKU EstadoSKU { get; set; }
        public int? PacksMayorista { get; set; }
        public TrackableCollection<SKUEmpresaComponente> Componentes { get; set; }
        public TrackableCollection<CodigoBarra> CodigosBarras { get; set; }

        public Talle Talle => SKU?.Talle;

        /// <summary>
        /// The SKU's own value for the category, else the product's.
        /// </summary>
        public CategoriaProductoValor GetValorCategoria(CategoriaProducto categoria)
        {
            // The SKU's own value takes precedence: when both the SKU and the product hold a value
            // for the category, the SKU's value is returned. The categoria argument must not be
            // null, because its ID is read.
            return SKU?.Valores?.FirstOrDefault(x => x.IDCategoria == categoria.ID)
                   ?? SKU?.Producto?.ValoresCategoria?.FirstOrDefault(x => x.IDCategoria == categoria.ID);
        }

        public override string ToString()
        {
            // Null when SKU is not loaded.
            return SKU?.Nombre;
        }
    }
}
