using System;

namespace MileLio.Commons.Exceptions
{
    /// <summary>
    /// The entity asked for by its ID no longer exists (e.g. deleted by another user).
    /// </summary>
    public class EntityNotFoundException : BusinessException
    {
        public EntityNotFoundException(Type entityType, long id)
            : base(string.Format("No se encontró {0} con ID {1}.", entityType.Name, id), ExceptionType.Warning)
        {
        }
    }
}
