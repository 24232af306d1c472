/*
 * A product as one company holds it: its supplier, sale, active and other flags, its tax and the
 * company's SKUs.
 */
namespace MileLio.Entities
{
    public class ProductoEmpresa : STEntity
    {
        /// <summary>
        /// Product and company are each kept both as an ID and as an entity, set separately.
        /// </summary>
        public long IDProducto { get; set; }
        public Producto Producto { get; set; }
        public long IDEmpresa { get; set; }
        public Empresa Empresa { get; set; }
        public Proveedor Proveedor { get; set; }
        public bool HabilitadoVenta { get; set; }
        public bool Activo { get; set; }
        public bool ALiquidar { get; set; }
        public bool SaldoNivelProducto { get; set; }
        public bool Importado { get; set; }
        public bool TagOn { get; set; }
        public TrackableCollection<SKUEmpresa> SKUsEmpresa { get; set; }
        public Impuesto Impuesto { get; set; }

        /// <summary>
        /// Shows the product's name, or null when Producto is null.
        /// </summary>
        public override string ToString()
        {
            return Producto?.Nombre;
        }
    }
}
