/*
 * Whether an authorization is to be audited, has been audited or is not audited; a_Auditar is 0
 * and the default.
 */
namespace MileLio.Entities
{
    public enum EstadoAuditoriaAutorizacion
    {
        a_Auditar,
        Auditado,
        No_Auditar
    }
}
