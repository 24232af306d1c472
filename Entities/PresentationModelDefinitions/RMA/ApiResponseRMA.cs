/*
 * Wraps a reply of the returns service: a success flag, a message and a typed data payload.
 */
namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class ApiResponseRMA<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
