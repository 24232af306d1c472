/*
 * The body GetLicenceSummaryByCompanyAsync posts to licences/summary, naming one company.
 */
namespace MileLio.Common.BL.Model.Licenciamiento
{
    public class LicenceSummaryByCompanyRequest
    {
        public long id_Company { get; set; }
    }
}
