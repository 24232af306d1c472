namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>A company as the licence server knows it.</summary>
    public class LicenceCompanyData
    {
        public long ID_Company { get; set; }
    }
}
