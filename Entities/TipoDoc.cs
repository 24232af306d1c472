/*
 * Document kinds. Remito and Factura are aliases equal to REMITO and FACTURA, not extra values.
 */
namespace MileLio.Entities
{
    public enum TipoDoc
    {
        FACTURA,
        FACTURA_COMPRA,
        PEDIDO,
        RECIBO,
        RECIBO_COMPRA,
        REMITO,
        Entrada,
        Fiscal,
        NoFiscal,
        Remito = REMITO,
        Factura = FACTURA
    }
}
