/*
 * Notification kind; the enum declares no named members.
 */
namespace MileLio.Entities
{
    public enum TipoNotificacion
    {
    }
}
