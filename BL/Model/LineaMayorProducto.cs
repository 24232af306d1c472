using MileLio.Entities;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// A stock move in the ledger of a SKU, with the stock before and after it.
    /// </summary>
    public class LineaMayorProducto : MovimientoStockSelectionData
    {
        public double StockAnterior { get; set; }

        public double Stock { get; set; }
    }
}
