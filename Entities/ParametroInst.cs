using System.Globalization;

namespace MileLio.Entities
{
    /// <summary>
    /// A value given to a parameter (CodigoParametro, one of ParametrosCodes) everywhere
    /// (TipoAmbito null) or for the entity of type TipoAmbito with ID IDAmbito. The value is
    /// text; a null Valor means the parameter is not set.
    /// </summary>
    public class ParametroInst : STEntity
    {
        public string CodigoParametro { get; set; }

        public string TipoAmbito { get; set; }

        public long? IDAmbito { get; set; }

        public string Valor { get; set; }

        /// <summary>True for 1, true, S, Si or Y (any case); false otherwise and when not set.</summary>
        public bool GetBoolean()
        {
            var valor = Valor?.Trim().ToUpperInvariant();
            return valor == "1" || valor == "TRUE" || valor == "S" || valor == "SI" || valor == "SÍ" || valor == "Y";
        }

        /// <summary>The value as an integer; 0 when not set or not a number.</summary>
        public int GetInt()
        {
            return int.TryParse(Valor?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;
        }

        /// <summary>The value as the ID of an entity; null when not set or not a number.</summary>
        public long? GetIDEntidad()
        {
            return long.TryParse(Valor?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : (long?)null;
        }
    }
}
