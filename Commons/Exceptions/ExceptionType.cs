namespace MileLio.Commons.Exceptions
{
    /// <summary>
    /// How a BusinessException is shown: Information and Warning as notices, Ignored not at all,
    /// the rest as errors.
    /// </summary>
    public enum ExceptionType
    {
        Default,
        Error,
        Warning,
        Information,
        INFORMATION,
        Ignored,
        BusinessException,
        BusinessRule,
        InvalidInputException,
        OperationCanceledException,
        UsuarioNoExiste,
        Guardar,
        Administrator
    }
}
