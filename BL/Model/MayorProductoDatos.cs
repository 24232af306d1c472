using System.Collections.Generic;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// The ledger of a SKU from a date on: the stock at that date and the moves since, each with
    /// the stock before and after it.
    /// </summary>
    public class MayorProductoDatos
    {
        public double StockAnterior { get; set; }

        public List<LineaMayorProducto> Movimientos { get; set; }
    }
}
