/*
 * Gives the two CondicionIVA values their resource labels; the base converter pairs Values and
 * labels by position.
 */
using MileLio.Commons.Properties;

namespace MileLio.Commons.Utils
{
    public class CondicionIVALabelConverter : EnumLabelConverter
    {
        public static readonly CondicionIVA[] Values = { CondicionIVA.Inscripto, CondicionIVA.RespInscripto };

        private static readonly string[] labels = { Enums.CondicionIVA_Inscripto, Enums.CondicionIVA_RespInscripto };

        public override string[] Labels => labels;
    }
}
