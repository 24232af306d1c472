/*
 * Kinds of CFE, used by EFacturaSelectionData.TipoCFEDescripcion. No member has an explicit
 * number, so the values run from 0 in order.
 */
namespace MileLio.Entities
{
    public enum CFEDataTipoCFE
    {
        eTicketNotaCredito,
        eTicketNotaDebito,
        eFacturaNotaCredito,
        eFacturaNotaDebito,
        eRemitoNotaCredito,
        eRemitoNotaDebito,
        eOrdenDeCompraNotaCredito,
        eOrdenDeCompraNotaDebito,
        eFacturaDeCompraDevolucion,
        eTicket,
        eFactura,
        eRemito,
        eResguardo
    }
}
