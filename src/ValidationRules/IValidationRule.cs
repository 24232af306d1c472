/*
 * Contract exposing a settable IsActive flag and a FieldName string.
 */
namespace MileLio.Commons.UI.ValidationRules
{
    public interface IValidationRule
    {
        bool IsActive { get; set; }

        string FieldName { get; set; }
    }
}
