namespace MileLio.Commons.Exceptions.Validation
{
    /// <summary>
    /// A property of the entity being entered has no valid value.
    /// </summary>
    public class InvalidPropertyValueException : BusinessException
    {
        public InvalidPropertyValueException(object entity, string propertyName)
            : base(string.Format("{0}: el valor de {1} no es válido.", entity.GetType().Name, propertyName), ExceptionType.InvalidInputException)
        {
        }
    }
}
