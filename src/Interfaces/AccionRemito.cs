/*
 * Five-member enum numbered explicitly from 0 to 4 in declaration order.
 */
namespace MileLio.Commons.UI.Interfaces
{
    public enum AccionRemito
    {
        Editar = 0,
        Auditar = 1,
        Recibir = 2,
        Remitir = 3,
        Controlar = 4
    }
}
