/*
 * A tax entity whose only own value is its rate, Tasa, held as a double.
 */
namespace MileLio.Entities
{
    public class Impuesto : STEntity
    {
        public double Tasa { get; set; }
    }
}
