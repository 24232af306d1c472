/*
 * The body that ActivateLicenceAsync posts to licences/activate on the licence server.
 */
namespace MileLio.Common.BL.Model.Licenciamiento
{
    public class ActivateLicenceRequest
    {
        public string Uuid { get; set; }
        public string ProductType { get; set; }
        public string LicenceType { get; set; }
    }
}
