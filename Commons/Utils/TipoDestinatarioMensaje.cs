namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Who a message is addressed to.
    /// </summary>
    public enum TipoDestinatarioMensaje
    {
        Usuario,
        Area,
        Sucursal,
        Empresa
    }
}
