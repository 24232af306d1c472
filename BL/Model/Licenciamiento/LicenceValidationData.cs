namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>The licence server's verdict on a device.</summary>
    public class LicenceValidationData
    {
        public bool IsValid { get; set; }
    }
}
