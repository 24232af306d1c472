/*
 * The states of a web order: EnProgreso, DevueltaPorOps, Despachada or Cancelada; EnProgreso is 0
 * and the default.
 */
namespace MileLio.Entities
{
    public enum OrdenWebEstado
    {
        EnProgreso,
        DevueltaPorOps,
        Despachada,
        Cancelada
    }
}
