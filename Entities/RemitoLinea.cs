/*
 * One line of a delivery note, giving the SKU, its unit price, the quantities to send, sent and
 * received, the lot text and, optionally, the order line it supplies.
 */
namespace MileLio.Entities
{
    public class RemitoLinea : STEntity
    {
        /// <summary>
        /// Alias of the inherited ID.
        /// </summary>
        public long IDRemitoLinea { get => ID; set => ID = value; }

        public long IDSKUEmpresa { get; set; }
        public SKUEmpresa SKUEmpresa { get; set; }
        public decimal PrecioUnitario { get; set; }
        public double CantidadEnviar { get; set; }
        public double CantidadEnviada { get; set; }
        public double CantidadRecibida { get; set; }
        public string TextoLote { get; set; }
        public long? IDPedidoSKUAbastece { get; set; }
        public PedidoSKU PedidoSKUAbastece { get; set; }

        /// <summary>
        /// Received minus sent. For example, 8 received of 10 sent gives -2, so a negative value
        /// means a shortfall.
        /// </summary>
        public double Diferencia => CantidadRecibida - CantidadEnviada;
    }
}
