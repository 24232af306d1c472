/*
 * A payment-method type with a name and a TipoMPago kind.
 */
namespace MileLio.Entities
{
    public class TipoMedioPago : STEntity
    {
        public string Nombre { get; set; }
        public TipoMPago TipoMPago { get; set; }
    }
}
