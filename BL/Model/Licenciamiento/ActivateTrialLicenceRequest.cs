/*
 * The body that ActivateTrialLicenceAsync posts to licences/trial on the licence server.
 */
namespace MileLio.Common.BL.Model.Licenciamiento
{
    public class ActivateTrialLicenceRequest
    {
        public string Uuid { get; set; }
        public string ProductType { get; set; }
        public string InvoiceNumber { get; set; }
    }
}
