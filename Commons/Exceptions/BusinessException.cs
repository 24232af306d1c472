using System;

namespace MileLio.Commons.Exceptions
{
    /// <summary>
    /// A rule of the business stops the operation; its message is meant for the user.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string message, ExceptionType tipo = ExceptionType.Default)
            : base(message)
        {
            Tipo = tipo;
        }

        public ExceptionType Tipo { get; }
    }
}
