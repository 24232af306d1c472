namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>What the licence server answers: whether it did it, its message and the data.</summary>
    public class LicenceApiResponse<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
