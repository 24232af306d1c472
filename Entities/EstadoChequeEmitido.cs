/*
 * An enum for the state of an issued cheque that declares no members, so no name matches its
 * default value 0.
 */
namespace MileLio.Entities
{
    public enum EstadoChequeEmitido
    {
    }
}
