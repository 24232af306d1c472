/*
 * One entry of an ArqueoCaja's Valores, with MontoTeorico and MontoReal for a currency and payment
 * method. IDValorCaja reads and writes the base ID.
 */
namespace MileLio.Entities
{
    public class ArqueoValorCaja : STEntity
    {
        public long IDValorCaja { get => ID; set => ID = value; }

        public int tTipoValorArqueo { get; set; }
        public Moneda Moneda { get; set; }
        public TipoMedioPago TipoMedioPago { get; set; }
        public string Nombre { get; set; }
        public decimal MontoTeorico { get; set; }
        public decimal MontoReal { get; set; }
    }
}
