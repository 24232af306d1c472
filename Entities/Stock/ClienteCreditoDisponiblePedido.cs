/*
 * Gathers what bears on a customer's available credit for an order: pending orders, unbilled
 * delivery notes, unpaid balances and deferred cheques, together with the credit value and its
 * currency.
 */
using System.Collections.Generic;

namespace MileLio.Entities.Stock
{
    public class ClienteCreditoDisponiblePedido
    {
        public List<PedidoSelectionData> pedidosPendientes { get; set; }
        public List<RemitoSelectionData> remitosNoFacturados { get; set; }
        public List<PagoFacturaSelectionData> saldoPendiente { get; set; }
        public List<ChequeDiferidoClienteMayorista> chequesDiferidos { get; set; }
        public Moneda monedaCredito { get; set; }
        public decimal? valorCredito { get; set; }
    }
}
