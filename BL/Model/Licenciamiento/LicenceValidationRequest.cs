namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>The device, product, point of sale, branch and company a licence is checked for.</summary>
    public class LicenceValidationRequest
    {
        public string DeviceId { get; set; }
        public string ProductType { get; set; }
        public long ID_POS { get; set; }
        public long ID_Sucursal_MileLio { get; set; }
        public string SucursalName { get; set; }
        public string RUT_CUIT { get; set; }
        public string CompanyName { get; set; }
        public string CompanyLegalName { get; set; }
    }
}
