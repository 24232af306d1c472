/*
 * How loaned goods are settled: Prestamo, Facturar or Devolver; Prestamo is 0 and the default.
 */
namespace MileLio.Entities
{
    public enum ModoPrestamo
    {
        Prestamo,
        Facturar,
        Devolver
    }
}
