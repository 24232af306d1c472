using System;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class VW_Movimientos_Caja
    {
        public long ID_Movimiento_Caja { get; set; }
        public DateTime Fecha_Hora { get; set; }
        public string Descripcion { get; set; }
        public string Moneda { get; set; }
        public decimal Monto { get; set; }
        public decimal Cotizacion { get; set; }
        public TipoArqueo? TipoArqueo { get; set; }

        /// <summary>
        /// The movement's signed amount in the local currency: its amount times the exchange rate.
        /// </summary>
        public decimal MontoConSignoMonedaLocal => Monto * Cotizacion;
    }
}
