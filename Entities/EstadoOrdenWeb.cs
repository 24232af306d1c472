/*
 * A state of a web order with one member, ParaRetirar, which is 0 and also the default.
 */
namespace MileLio.Entities
{
    public enum EstadoOrdenWeb
    {
        ParaRetirar
    }
}
