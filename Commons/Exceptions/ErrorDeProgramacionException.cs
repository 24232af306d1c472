using System;

namespace MileLio.Commons.Exceptions
{
    /// <summary>
    /// A state the code should never reach (a bug, not a user error).
    /// </summary>
    public class ErrorDeProgramacionException : Exception
    {
        public ErrorDeProgramacionException(string message)
            : base(message)
        {
        }
    }
}
