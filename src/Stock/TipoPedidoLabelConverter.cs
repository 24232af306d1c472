/*
 * Gives the shared enum label converter the display text for the four order types, as a value
 * array and a label array kept in the same order.
 */
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Stock
{
    public class TipoPedidoLabelConverter : EnumLabelConverter
    {
        /// <summary>
        /// Each label sits at the same index as its value; when a type is added, add its label at
        /// the matching position.
        /// </summary>
        public static readonly TipoPedido[] Values = new TipoPedido[]
        {
            TipoPedido.INTERNO,
            TipoPedido.ENTRE_EMPRESAS,
            TipoPedido.A_CLIENTE,
            TipoPedido.CONSIGNACION
        };

        private static readonly string[] labels = new[]
        {
            Enums.TipoPedido_INTERNO,
            Enums.TipoPedido_ENTRE_EMPRESAS,
            Enums.TipoPedido_A_CLIENTE,
            Enums.TipoPedido_CONSIGNACION
        };

        public TipoPedidoLabelConverter()
        {
        }
        
        public override string[] Labels => labels;
    }
}
