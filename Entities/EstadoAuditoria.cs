/*
 * Lists the states of an audit; Solicitado is the first member, so it is 0 and the default.
 */
namespace MileLio.Entities
{
    public enum EstadoAuditoria
    {
        Solicitado,
        SolicitadoPendienteConDiferencias,
        Auditado_EnEspera,
        Revisado
    }
}
