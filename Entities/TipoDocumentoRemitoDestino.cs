namespace MileLio.Entities
{
    public enum TipoDocumentoRemitoDestino
    {
        SIN_ESPECIFICAR,
        ELECCION_DE_USUARIO,
        A_CLIENTE,
        INTERNO,
        CONSIGNACION,
        CLIENTE,
        NODETERMINADO
    }
}
