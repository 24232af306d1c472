/*
 * A search row for orders with display fields, the picking user, a Selected flag for screens, the
 * state and light lines.
 */
using System.Collections.Generic;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class PedidoSelectionData : EntitySelectionData<Pedido>
    {
        public string SerieYNroInterno { get; set; }
        public string Descripcion { get; set; }
        public long? IDMoneda { get; set; }
        public long IDSucursalOrigen { get; set; }
        public long? IDSucursalDestino { get; set; }
        public long? IDDepositoDestino { get; set; }
        public string UsuarioPicking { get; set; }
        /// <summary>
        /// A screen flag that has no counterpart in Pedido.
        /// </summary>
        public bool Selected { get; set; }
        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public List<PedidoLineaSelectionData> Lineas { get; set; }
        public EstadoPedido EstadoPedido { get; set; }

        /// <summary>
        /// Each line stores its pending quantity as a plain value, whereas PedidoSKU computes it as
        /// Cantidad minus CantidadServida.
        /// </summary>
        public class PedidoLineaSelectionData
        {
            public string Pedido { get; set; }
            public long IDSKUEmpresa { get; set; }
            public SKUEmpresa SKUEmpresa { get; set; }
            public double Cantidad { get; set; }
            public double CantidadPendiente { get; set; }
            public decimal PrecioUnitarioIvaInc { get; set; }
        }
    }
}
