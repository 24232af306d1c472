/*
 * Declares ten states with implicit values 0 to 9, Pendiente first.
 */
namespace MileLio.Commons.Utils
{
    public enum EstadoPedido
    {
        Pendiente,
        Aprobado,
        Confirmado,
        Enviado,
        Recibido,
        Dañado,
        Pagado,
        Entregado,
        Cerrado,
        Observado
    }
}
