namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The answer to a question with two choices and Cancel: Yes is the first choice, No the second.
    /// </summary>
    public enum MessageConfirmationResult
    {
        Yes,
        No,
        Cancel
    }
}
