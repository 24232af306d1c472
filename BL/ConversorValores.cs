/*
 * Maps SQLite cell values to entity property types when reading, and property values to storable
 * values when writing. Leer reverses Escribir for enums (stored as Int64) and bools (stored as
 * 1/0). Decimals are stored as double and read back through Convert.ChangeType.
 */
using System;
using System.Globalization;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Converts between the values SQLite returns (long, double, string, byte[]) and the property
    /// types of the entities; enums and bools are stored as integers, dates as ISO text.
    /// </summary>
    internal static class ConversorValores
    {
        public static object Leer(object valor, Type tipo)
        {
            var subyacente = Nullable.GetUnderlyingType(tipo);
            // A null or DBNull gives null for reference and nullable types, and the default for
            // other value types, e.g. 0 for int. A value already of the target type is returned
            // unchanged.
            if (valor == null || valor is DBNull)
                return subyacente != null || !tipo.IsValueType ? null : Activator.CreateInstance(tipo);
            var t = subyacente ?? tipo;
            if (t.IsInstanceOfType(valor))
                return valor;
            if (t.IsEnum)
                return valor is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt64(valor, CultureInfo.InvariantCulture));
            if (t == typeof(bool))
                return valor is string b ? (b == "1" || bool.Parse(b)) : Convert.ToInt64(valor, CultureInfo.InvariantCulture) != 0;
            // A date that is not text is taken as a tick count.
            if (t == typeof(DateTime))
                return valor is string d ? DateTime.Parse(d, CultureInfo.InvariantCulture) : new DateTime(Convert.ToInt64(valor));
            if (t == typeof(string))
                return Convert.ToString(valor, CultureInfo.InvariantCulture);
            return Convert.ChangeType(valor, t, CultureInfo.InvariantCulture);
        }

        public static object Escribir(object valor)
        {
            if (valor == null)
                return DBNull.Value;
            if (valor is Enum)
                return Convert.ToInt64(valor, CultureInfo.InvariantCulture);
            if (valor is bool b)
                return b ? 1L : 0L;
            if (valor is decimal m)
                return (double)m;
            return valor;
        }
    }
}
