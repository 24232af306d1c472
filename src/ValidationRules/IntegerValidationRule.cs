/*
 * Validates a whole number in the same order as FloatValidationRule, except that a blank value is
 * always refused. Values are read as long, so a number beyond int but within long parses and is
 * then refused by the range check with the range message. A string beyond long fails parsing
 * instead.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MileLio.Commons.UI.ValidationRules
{
    /// <summary>
    /// Accepts a whole number between Minimum and Maximum, both included.
    /// </summary>
    public class IntegerValidationRule : ValidationRule, IValidationRule
    {
        public IntegerValidationRule()
        {
            IsActive = true;
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
        }

        public bool IsActive { get; set; }

        public string FieldName { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!IsActive)
                return ValidationResult.ValidResult;

            if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
                return new ValidationResult(false, FieldName + ": debe ingresar un valor.");

            long number;
            if (value is string)
            {
                // NumberStyles.Integer allows only a sign and surrounding spaces, so "1.000" and
                // "2.5" both fail as not whole.
                if (!long.TryParse((string)value, NumberStyles.Integer, cultureInfo ?? CultureInfo.CurrentCulture, out number))
                    return new ValidationResult(false, FieldName + ": debe ser un número entero.");
            }
            else
            {
                decimal d;
                try
                {
                    // Other values go to decimal first, so a double 3.0 passes as 3.
                    d = Convert.ToDecimal(value, cultureInfo ?? CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return new ValidationResult(false, FieldName + ": debe ser un número entero.");
                }
                // Truncate keeps the whole part: 3.5 truncates to 3, which differs, so 3.5 is
                // refused. The long bounds keep the cast below from throwing OverflowException.
                if (d != decimal.Truncate(d) || d < long.MinValue || d > long.MaxValue)
                    return new ValidationResult(false, FieldName + ": debe ser un número entero.");
                number = (long)d;
            }

            // Comparing as long lets 3000000000 reach the range message instead of overflowing
            // int.
            if (number < Minimum || number > Maximum)
                return new ValidationResult(false, string.Format("{0}: debe estar entre {1} y {2}.", FieldName, Minimum, Maximum));

            return ValidationResult.ValidResult;
        }
    }
}
