/*
 * Gives the two TipoArqueo values, Apertura and Cierre, their resource labels; the base converter
 * pairs Values and labels by position.
 */
using MileLio.Commons.Properties;

namespace MileLio.Commons.Utils
{
    public class TipoArqueoLabelConverter : EnumLabelConverter
    {
        public static readonly TipoArqueo[] Values = { TipoArqueo.Apertura, TipoArqueo.Cierre };

        private static readonly string[] labels = { Enums.TipoArqueo_Apertura, Enums.TipoArqueo_Cierre };

        public override string[] Labels => labels;
    }
}
