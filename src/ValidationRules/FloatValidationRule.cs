/*
 * A WPF validation rule for a decimal field. An inactive rule accepts anything, and a null or
 * blank value is settled by AllowNullValues alone. Strings are parsed with the binding's culture
 * (or the current one), other values are converted, and the number must lie in the inclusive
 * Minimum–Maximum range. Every failure message starts with FieldName.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace MileLio.Commons.UI.ValidationRules
{
    /// <summary>
    /// Accepts a number between Minimum and Maximum, both included; an empty value passes only
    /// with AllowNullValues.
    /// </summary>
    public class FloatValidationRule : ValidationRule, IValidationRule
    {
        public FloatValidationRule()
        {
            // By default the rule is active and the range is the whole decimal span, so only
            // emptiness and form are checked.
            IsActive = true;
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
        }

        public bool IsActive { get; set; }

        public string FieldName { get; set; }

        public decimal Minimum { get; set; }

        public decimal Maximum { get; set; }

        public bool AllowNullValues { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!IsActive)
                return ValidationResult.ValidResult;

            if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
                return AllowNullValues ? ValidationResult.ValidResult : new ValidationResult(false, FieldName + ": debe ingresar un valor.");

            decimal number;
            if (value is string)
            {
                // NumberStyles.Number allows a sign, thousands and decimal separators and
                // surrounding spaces, but no exponent, so "1e3" fails here.
                if (!decimal.TryParse((string)value, NumberStyles.Number, cultureInfo ?? CultureInfo.CurrentCulture, out number))
                    return new ValidationResult(false, FieldName + ": debe ser un número.");
            }
            else
            {
                try
                {
                    // Non-string values such as int or double go through Convert. A double beyond
                    // the decimal range, such as 1e30, throws OverflowException and is reported as
                    // not a number.
                    number = Convert.ToDecimal(value, cultureInfo ?? CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return new ValidationResult(false, FieldName + ": debe ser un número.");
                }
            }

            // Both ends are included: with Minimum 0 and Maximum 100, the value 100 passes and
            // 100.01 fails.
            if (number < Minimum || number > Maximum)
                return new ValidationResult(false, string.Format("{0}: debe estar entre {1} y {2}.", FieldName, Minimum, Maximum));

            return ValidationResult.ValidResult;
        }
    }
}
