/*
 * A grid row for one counted value of a cash count: its kind, currency, payment method, name, and
 * the MontoTeorico amount beside the MontoReal one.
 */
namespace MileLio.Entities
{
    public class ArqueoCajaValorSelectionData : EntitySelectionData
    {
        public TipoValorArqueo TipoValorArqueo { get; set; }
        public string Moneda { get; set; }
        public string TipoMedioPago { get; set; }
        public TipoMPago TipoMedioPagoTipo { get; set; }
        public string Nombre { get; set; }
        public decimal MontoTeorico { get; set; }
        public decimal MontoReal { get; set; }
    }
}
