namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The states of a delivery note, in the order a note goes through them (screens compare them
    /// with &lt; and &gt;). Names from the stock and the web-order screens that stand for one state
    /// share its value.
    /// </summary>
    public enum EstadoRemito
    {
        NODEFINIDO,
        BORRADOR,
        PENDIENTE = BORRADOR,
        PRERREMITO = BORRADOR,
        PreRemito = BORRADOR,
        Desgenerado = BORRADOR,
        VALIDANDO,
        CONFIRMADO,
        Confirmada = CONFIRMADO,
        AEnviar = CONFIRMADO,
        PREPARADO,
        SURTIDO = PREPARADO,
        Surtido = PREPARADO,
        ENVIADO,
        Enviada = ENVIADO,
        DESPACHADO = ENVIADO,
        Resuelto = ENVIADO,
        TRANSFERIDO,
        RecepcionCompleta = TRANSFERIDO,
        DIFERENCIAS,
        TRANSFERIDO_CON_DIFERENCIAS = DIFERENCIAS,
        RecepcionConDiferencias = DIFERENCIAS,
        ConDiferenciasResueltas = DIFERENCIAS,
        RESUELTO,
        Resuelta = RESUELTO
    }
}
