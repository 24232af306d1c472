/*
 * An order between branches: internal series and number, description, date, state, company,
 * currency, origin branch, destination branch or depot, document type and SKU lines. Several
 * references are kept both as an ID and as an entity (currency, branches, depot, document type),
 * and the two are set separately.
 */
using System;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class Pedido : STEntity
    {
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        /// <summary>
        /// A property separate from SerieInterna and NumeroInterno, not computed from them here.
        /// </summary>
        public string SerieYNroInterno { get; set; }
        public string Descripcion { get; set; }
        public DateTime Fecha { get; set; }
        public EstadoPedido EstadoPedido { get; set; }
        public long? IDEmpresa { get; set; }
        public long? IDMoneda { get; set; }
        public Moneda Moneda { get; set; }
        public long IDSucursalOrigen { get; set; }
        public Sucursal SucursalOrigen { get; set; }
        /// <summary>
        /// The destination branch and depot IDs are nullable, so an order may have neither.
        /// </summary>
        public long? IDSucursalDestino { get; set; }
        public Sucursal SucursalDestino { get; set; }
        public long? IDDepositoDestino { get; set; }
        public Deposito DepositoDestino { get; set; }
        public long IDTipoDocumento { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        public TrackableCollection<PedidoSKU> SKUs { get; set; } = new TrackableCollection<PedidoSKU>();
    }
}
