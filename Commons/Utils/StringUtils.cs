using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MileLio.Commons.Utils
{
    public static class StringUtils
    {
        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format ?? string.Empty, args);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The value's text, or "" for null.
        /// </summary>
        public static string ToStringOrEmpty(this object value)
        {
            return value == null ? string.Empty : value.ToString() ?? string.Empty;
        }

        public static bool EqualsIgnoreCase(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares ignoring case and surrounding blanks; null counts as "".
        /// </summary>
        public static bool EqualsIgnoreCaseTrimmed(this string a, string b)
        {
            return EqualsIgnoreCase((a ?? string.Empty).Trim(), (b ?? string.Empty).Trim());
        }

        /// <summary>
        /// Removes blanks, dots and dashes: "1.234.567-8" gives "12345678".
        /// </summary>
        public static string QuitSpaces_Dots_Dash(this string value)
        {
            if (value == null)
                return null;
            return new string(value.Where(c => c != ' ' && c != '.' && c != '-').ToArray());
        }

        /// <summary>
        /// Like QuitSpaces_Dots_Dash, also removing slashes.
        /// </summary>
        public static string QuitSpaces_Dots_Dash_Slash(this string value)
        {
            return value == null ? null : QuitSpaces_Dots_Dash(value).Replace("/", string.Empty);
        }

        /// <summary>
        /// Removes control characters such as new lines and tabs.
        /// </summary>
        public static string RemoveEscapeCharacters(this string value)
        {
            return value == null ? null : new string(value.Where(c => !char.IsControl(c)).ToArray());
        }

        /// <summary>
        /// Replaces accented letters by their plain letter: "Camión Ñandú" gives "Camion Nandu".
        /// </summary>
        public static string ToUniversalCharacters(this string value)
        {
            if (value == null)
                return null;
            var sb = new StringBuilder(value.Length);
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string TrimOrEmpty(this string value)
        {
            return value == null ? string.Empty : value.Trim();
        }

        public static string RemoveAllWhiteSpace(this string value)
        {
            if (value == null)
                return null;
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// True when the text has at least one character and all are the digits 0-9.
        /// </summary>
        public static bool IsDigitsOnly(this string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(c => c >= '0' && c <= '9');
        }

        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            return Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Joins the values with the separator; null values are skipped and a null list gives "".
        /// </summary>
        public static string Flatten<T>(this IEnumerable<T> values, string separator)
        {
            if (values == null)
                return string.Empty;
            return string.Join(separator, values.Where(x => x != null));
        }

        /// <summary>
        /// Numeric edit mask with thousands separator and up to the given decimals, shown only when
        /// not zero: 2 gives "#,##0.##", 0 gives "#,##0".
        /// </summary>
        public static string GetShortDecimalMask(int decimales)
        {
            return decimales > 0 ? "#,##0." + new string('#', decimales) : "#,##0";
        }

        /// <summary>
        /// The amount in words as written on a cheque, cents as a fraction:
        /// 1234.5 gives "MIL DOSCIENTOS TREINTA Y CUATRO CON 50/100".
        /// </summary>
        public static string FromDecimalToText(decimal monto)
        {
            monto = Math.Round(Math.Abs(monto), 2);
            decimal entero = Math.Truncate(monto);
            int centavos = (int)((monto - entero) * 100);
            string texto = entero == 0 ? "CERO" : NumeroEnLetras((long)entero);
            return string.Format(CultureInfo.InvariantCulture, "{0} CON {1:00}/100", texto, centavos);
        }

        private static readonly string[] Unidades =
        {
            "", "UNO", "DOS", "TRES", "CUATRO", "CINCO", "SEIS", "SIETE", "OCHO", "NUEVE", "DIEZ",
            "ONCE", "DOCE", "TRECE", "CATORCE", "QUINCE", "DIECISEIS", "DIECISIETE", "DIECIOCHO", "DIECINUEVE", "VEINTE",
            "VEINTIUNO", "VEINTIDOS", "VEINTITRES", "VEINTICUATRO", "VEINTICINCO", "VEINTISEIS", "VEINTISIETE", "VEINTIOCHO", "VEINTINUEVE"
        };

        private static readonly string[] Decenas = { "", "", "", "TREINTA", "CUARENTA", "CINCUENTA", "SESENTA", "SETENTA", "OCHENTA", "NOVENTA" };

        private static readonly string[] Centenas =
        {
            "", "CIENTO", "DOSCIENTOS", "TRESCIENTOS", "CUATROCIENTOS", "QUINIENTOS", "SEISCIENTOS", "SETECIENTOS", "OCHOCIENTOS", "NOVECIENTOS"
        };

        private static string NumeroEnLetras(long n)
        {
            if (n >= 1000000)
            {
                long millones = n / 1000000;
                string prefijo = millones == 1 ? "UN MILLON" : Apocopar(NumeroEnLetras(millones)) + " MILLONES";
                return (prefijo + " " + NumeroEnLetras(n % 1000000)).Trim();
            }
            if (n >= 1000)
            {
                long miles = n / 1000;
                string prefijo = miles == 1 ? "MIL" : Apocopar(MenorQueMil((int)miles)) + " MIL";
                return (prefijo + " " + MenorQueMil((int)(n % 1000))).Trim();
            }
            return MenorQueMil((int)n);
        }

        /// <summary>
        /// "UNO" before MIL or MILLONES is said "UN": VEINTIUN MIL, TREINTA Y UN MILLONES.
        /// </summary>
        private static string Apocopar(string palabras)
        {
            return palabras.EndsWith("UNO") ? palabras.Substring(0, palabras.Length - 1) : palabras;
        }

        private static string MenorQueMil(int n)
        {
            if (n == 0)
                return string.Empty;
            if (n == 100)
                return "CIEN";
            string centenas = Centenas[n / 100];
            int resto = n % 100;
            string decenas;
            if (resto < 30)
                decenas = Unidades[resto];
            else
                decenas = Decenas[resto / 10] + (resto % 10 > 0 ? " Y " + Unidades[resto % 10] : string.Empty);
            return (centenas + " " + decenas).Trim();
        }

        /// <summary>
        /// An XML element as indented "Name: value" lines, one per leaf element, for showing
        /// structured text (e.g. an invoice addendum) to the user.
        /// </summary>
        public static string FormatXmlLikeText(XElement element, string indent)
        {
            if (element == null)
                return string.Empty;
            var sb = new StringBuilder();
            if (element.HasElements)
            {
                sb.Append(indent).Append(element.Name.LocalName).AppendLine(":");
                foreach (var child in element.Elements())
                    sb.Append(FormatXmlLikeText(child, indent + "    "));
            }
            else
            {
                sb.Append(indent).Append(element.Name.LocalName).Append(": ").AppendLine(element.Value.Trim());
            }
            return sb.ToString();
        }

        /// <summary>
        /// HTML-like text as plain text: line-break and paragraph tags become new lines, other tags
        /// are dropped and entities decoded.
        /// </summary>
        public static string FormatHtmlLikeText(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            string texto = Regex.Replace(input, @"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|tr)\s*>", Environment.NewLine, RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"<[^>]+>", string.Empty);
            texto = WebUtility.HtmlDecode(texto);
            var lineas = texto.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Select(l => l.Trim()).Where(l => l.Length > 0);
            return string.Join(Environment.NewLine, lineas);
        }
    }
}
