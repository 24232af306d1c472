/*
 * Maps each of the ten EstadoPedido values to its resource label. The base converter finds Values
 * by reflection and pairs it with labels by index.
 */
using MileLio.Commons.Properties;

namespace MileLio.Commons.Utils
{
    public class EstadoPedidoLabelConverter : EnumLabelConverter
    {
        public static readonly EstadoPedido[] Values =
        {
            EstadoPedido.Pendiente,
            EstadoPedido.Aprobado,
            EstadoPedido.Confirmado,
            EstadoPedido.Enviado,
            EstadoPedido.Recibido,
            EstadoPedido.Dañado,
            EstadoPedido.Pagado,
            EstadoPedido.Entregado,
            EstadoPedido.Cerrado,
            EstadoPedido.Observado
        };

        /// <summary>
        /// Must list the labels in exactly the order of Values, since the label of Values[i] is
        /// labels[i]. A state added to only one array shifts every later label onto the wrong
        /// state.
        /// </summary>
        private static readonly string[] labels =
        {
            Enums.EstadoPedido_Pendiente,
            Enums.EstadoPedido_Aprobado,
            Enums.EstadoPedido_Confirmado,
            Enums.EstadoPedido_Enviado,
            Enums.EstadoPedido_Recibido,
            Enums.EstadoPedido_Dañado,
            Enums.EstadoPedido_Pagado,
            Enums.EstadoPedido_Entregado,
            Enums.EstadoPedido_Cerrado,
            Enums.EstadoPedido_Observado
        };

        public override string[] Labels => labels;
    }
}
