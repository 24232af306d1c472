namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Outcome of checking a tax or identity number; Message says what is wrong when not valid.
    /// </summary>
    public class NumRegImpositivoResult
    {
        public NumRegImpositivoResult(bool isValid, string message)
        {
            IsValid = isValid;
            Message = message;
        }

        public bool IsValid { get; }

        public string Message { get; }
    }
}
