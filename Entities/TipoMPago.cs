/*
 * Payment-method kind used by TipoMedioPago, where None is the default value of zero.
 */
namespace MileLio.Entities
{
    public enum TipoMPago
    {
        None,
        EnEspecie,
        Ley
    }
}
