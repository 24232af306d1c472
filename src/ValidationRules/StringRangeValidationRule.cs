/*
 * Checks only presence. An active rule refuses null and any value whose ToString text is empty or
 * whitespace, with a message led by FieldName.
 */
using System.Globalization;
using System.Windows.Controls;

namespace MileLio.Commons.UI.ValidationRules
{
    /// <summary>
    /// Requires a text that is not empty nor only spaces.
    /// </summary>
    public class StringRangeValidationRule : ValidationRule, IValidationRule
    {
        public StringRangeValidationRule()
        {
            IsActive = true;
        }

        public bool IsActive { get; set; }

        public string FieldName { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!IsActive)
                return ValidationResult.ValidResult;

            // A value of any type is judged by its text, so the number 0 passes, while an object
            // whose ToString is blank fails.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                return new ValidationResult(false, FieldName + ": debe ingresar un valor.");

            return ValidationResult.ValidResult;
        }
    }
}
