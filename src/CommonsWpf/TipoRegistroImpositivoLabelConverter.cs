/*
 * Gives the three tax registration types their display labels. The base converter matches a value
 * to the label at the same index; for example, CUIT at index 1 shows the second label.
 */
using MileLio.Commons.Properties;
using MileLio.Entities;

namespace MileLio.Commons.Utils
{
    public class TipoRegistroImpositivoLabelConverter : EnumLabelConverter
    {
        public static readonly TipoRegistroImpositivo[] Values =
        {
            TipoRegistroImpositivo.RUT,
            TipoRegistroImpositivo.CUIT,
            TipoRegistroImpositivo.RUT_PY
        };

        private static readonly string[] labels =
        {
            Enums.TipoRegistroImpositivo_RUT,
            Enums.TipoRegistroImpositivo_CUIT,
            Enums.TipoRegistroImpositivo_RUT_PY
        };

        public override string[] Labels => labels;
    }
}
