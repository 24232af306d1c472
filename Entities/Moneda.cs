/*
 * A currency with its name, symbol and code.
 */
namespace MileLio.Entities
{
    public class Moneda : STEntity
    {
        /// <summary>
        /// Reads and writes the inherited ID, so the two can never differ.
        /// </summary>
        public long IDMoneda { get => ID; set => ID = value; }

        public string Nombre { get; set; }
        public string Simbolo { get; set; }
        public string Codigo { get; set; }
    }
}
