/*
 * The states of a voucher: Vigente, Cancelado or Utilizado; Vigente is 0 and so the default.
 */
namespace MileLio.Entities
{
    public enum EstadoVale
    {
        Vigente,
        Cancelado,
        Utilizado
    }
}
