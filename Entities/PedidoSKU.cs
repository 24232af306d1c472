namespace MileLio.Entities
{
    public class PedidoSKU : STEntity
    {
        public decimal Total_Linea { get; set; }
        public long IDSKUEmpresa { get; set; }
        public SKUEmpresa SKUEmpresa { get; set; }
        public double Cantidad { get; set; }
        public double CantidadServida { get; set; }
        public double CantidadPendiente => Cantidad - CantidadServida;

        /// <summary>
        /// The units of the SKU in the order's origin branch, filled for printing
        /// (LoadStockIntoLineasPedido); not stored.
        /// </summary>
        public double Stock { get; set; }
    }
}
