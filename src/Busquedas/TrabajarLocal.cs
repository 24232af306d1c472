/*
 * Two-member enum whose explicit values 0 and 1 keep integer casts stable.
 */
namespace MileLio.Commons.UI.Busquedas
{
    public enum TrabajarLocal
    {
        Local = 0,
        TodaLaEmpresa = 1
    }
}
