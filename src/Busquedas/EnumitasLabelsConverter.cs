/*
 * Supplies WPF value converters for order screens: one maps two TipoFiltroPedido values to
 * resource labels, one decides from an order's EstadoPedido whether an action applies, and three
 * turn an order type or state into colour strings for backgrounds and foregrounds. The
 * IValueConverter classes also derive from MarkupExtension and return themselves from
 * ProvideValue, so XAML can use them inline without declaring a resource. Every converter works
 * one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.Properties;
using System.Windows.Markup;


namespace MileLio.Commons.UI.Busquedas
{
    public class TipoFiltroPedidoLabelConverter : EnumLabelConverter
    {
        /// <summary>
        /// Values and labels list the same two members in the same order, Enviados first and
        /// Recibidos second, so keep them aligned entry for entry when adding a member.
        /// </summary>
        public static readonly TipoFiltroPedido[] Values = { TipoFiltroPedido.Enviados, TipoFiltroPedido.Recibidos };
        private static readonly string[] labels = { Properties.Labels.TipoFiltroPedido_Enviados, Properties.Labels.TipoFiltroPedido_Recibidos };

        public override string[] Labels => TipoFiltroPedidoLabelConverter.labels;
    }

    public class PedidoSelectionAceptarCambiarEstadoConverter : MarkupExtension, IValueConverter
    {
        public PedidoSelectionAceptarCambiarEstadoConverter()
        { }

        /// <summary>
        /// Returns a bool for the binding, or null when the value, the parameter or the value's
        /// type is unusable.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (parameter == null)
                return null;
            var pedidoSelection = value as Entities.PedidoSelectionData;
            if (pedidoSelection == null)
                return null;

            // Only the exact string "Confirmar" picks the first rule, and any other non-null
            // parameter takes the second. A Pendiente order gives true for "Confirmar" and false
            // otherwise, while an Aprobado order gives true either way.
            if (parameter.Equals("Confirmar"))
                return pedidoSelection.EstadoPedido == EstadoPedido.Pendiente || pedidoSelection.EstadoPedido == EstadoPedido.Aprobado;
            else
                return pedidoSelection.EstadoPedido == EstadoPedido.Aprobado || pedidoSelection.EstadoPedido == EstadoPedido.Confirmado;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use these converters must be one-way, because writing back throws.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance itself lets each XAML use build its own converter, with no
            // state shared between uses.
            return this;
        }
    }

    public class TipoPedidoColorConverter : MarkupExtension, IValueConverter
    {
        public TipoPedidoColorConverter()
        { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // A non-string value becomes null here and takes the default branch. "Sucursal" and
            // unknown types return the same string, so only "Cliente" gets a different result.
            switch (value as string)
            {
                case "Cliente":
                    return "#FFA500";
                case "Sucursal":
                    return "#00FFFFFF";
                default:
                    return "#00FFFFFF";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class EstadoPedidoColorConverter : MarkupExtension, IValueConverter
    {
        public EstadoPedidoColorConverter()
        { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // Parsing ignores case, so "aprobado" matches Aprobado. A name that is not a member
            // throws, while a numeric string parses even if no member has that number and then
            // reaches the default branch.
            var estadoPedido = (EstadoPedido)Enum.Parse(typeof(EstadoPedido), value.ToString(), true);

            // The converter returns strings rather than brushes, so the binding target must accept
            // or convert colour text. Recibido and Dañado share one value.
            switch (estadoPedido)
            {
                case EstadoPedido.Pendiente:
                    return "#00FFFFFF";
                case EstadoPedido.Recibido:
                    return "#BCBCBC";
                case EstadoPedido.Dañado:
                    return "#BCBCBC";
                case EstadoPedido.Aprobado:
                    return "#88C37F";
                case EstadoPedido.Confirmado:
                    return "#0F7A00";
                case EstadoPedido.Enviado:
                    return "#8A8A8A";
                case EstadoPedido.Pagado:
                    return "#FFD966";
                case EstadoPedido.Entregado:
                    return "#FFC9DE";
                default:
                    return "#00FFFFFF";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class ForegroundEstadoPedidoColorConverter : MarkupExtension, IValueConverter
    {
        public ForegroundEstadoPedidoColorConverter()
        { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            // Parses the same way as the background converter. Confirmado and Enviado share one
            // value, and Pendiente gives the same value as any state without its own case.
            var estadoPedido = (EstadoPedido)Enum.Parse(typeof(EstadoPedido), value.ToString(), true);

            switch (estadoPedido)
            {
                case EstadoPedido.Pendiente:
                    return "Black";
                case EstadoPedido.Confirmado:
                case EstadoPedido.Enviado:
                    return "White";
                case EstadoPedido.Aprobado:
                    return "#224400";
                case EstadoPedido.Entregado:
                    return "#6A3449";
                case EstadoPedido.Recibido:
                case EstadoPedido.Dañado:
                    return "#515147";
                case EstadoPedido.Pagado:
                    return "#665628";
                default:
                    return "Black";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
