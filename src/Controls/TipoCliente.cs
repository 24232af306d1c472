/*
 * Three-member enum with explicit values 0, 1 and 2.
 */
namespace MileLio.Commons.UI.Controls
{
    public enum TipoCliente
    {
        Retail = 0,
        Empleado = 1,
        Mayorista = 2
    }
}
