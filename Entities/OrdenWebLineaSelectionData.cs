/*
 * A web order line as a screen row, with a selection flag, a scanned count, the quantity and SKU
 * and origin branch rows.
 */
namespace MileLio.Entities
{
    public class OrdenWebLineaSelectionData : EntitySelectionData<OrdenWebLinea>
    {
        public bool Selected { get; set; }
        public int Escaneados { get; set; }
        /// <summary>
        /// Nullable, unlike Escaneados, which starts at 0.
        /// </summary>
        public int? Cantidad { get; set; }
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
        public SucursalSelectionData SucursalOrigen { get; set; }
    }
}
