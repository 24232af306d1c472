/*
 * Lists report kinds. Its members have no explicit values, so each one's number is its position,
 * starting at 0.
 */
namespace MileLio.Entities
{
    public enum TipoReporte
    {
        Remito,
        Bulto,
        Pedido,
        Prestamo,
        ChequesEmitidos,
        ETIQUETA_ENVIO_VENTAS,
        Etiquedas_Productos,
        ChequeEmitido,
        CuponFiscalNoFormateadoDGIIGenerico,
        EtiquetaDeCodigoDeBarras,
        Etiquetas,
        ParametrosRMA,
        RemitoOMS
    }
}
