namespace MileLio.Entities
{
    /// <summary>
    /// The destination that a remito document type fixes for its notes. Names from the screens
    /// that stand for one destination share its value.
    /// </summary>
    public enum TipoDocumentoRemitoDestino
    {
        SIN_ESPECIFICAR,
        ELECCION_DE_USUARIO,
        A_CLIENTE,
        INTERNO,
        CONSIGNACION,
        CLIENTE = A_CLIENTE,
        NODETERMINADO = SIN_ESPECIFICAR
    }
}
