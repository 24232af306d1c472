using System;
using System.Net.Http;
using System.Threading.Tasks;
using MileLio.Common.BL.Utils;
using Newtonsoft.Json;

namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>
    /// The client of the licence server at the address that the program sets from its settings
    /// (UrlBase). It only carries the requests and answers: whether a device holds a valid
    /// licence is what the server says, and nothing here answers in its stead.
    /// </summary>
    public static class LicenceApiClient
    {
        /// <summary>The licence server's address (from the program's settings).</summary>
        public static string UrlBase { get; set; }

        public static Task<LicenceApiResponse<LicenceCompanyData>> GetCompanyByRUTAsync(string rut)
        {
            return Enviar<LicenceCompanyData>(HttpMethod.Get, "companies/by-rut/" + Uri.EscapeDataString(rut ?? ""), null);
        }

        public static Task<LicenceApiResponse<LicenceSummaryData>> GetLicenceSummaryByCompanyAsync(LicenceSummaryByCompanyRequest request)
        {
            return Enviar<LicenceSummaryData>(HttpMethod.Post, "licences/summary", request);
        }

        public static Task<LicenceApiResponse<long>> ActivateTrialLicenceAsync(ActivateTrialLicenceRequest request)
        {
            return Enviar<long>(HttpMethod.Post, "licences/trial", request);
        }

        public static Task<LicenceApiResponse<long>> ActivateLicenceAsync(ActivateLicenceRequest request)
        {
            return Enviar<long>(HttpMethod.Post, "licences/activate", request);
        }

        public static Task<LicenceApiResponse<LicenceValidationData>> ValidateLicenceAsync(LicenceValidationRequest request)
        {
            return Enviar<LicenceValidationData>(HttpMethod.Post, "licences/validate", request);
        }

        private static async Task<LicenceApiResponse<T>> Enviar<T>(HttpMethod metodo, string ruta, object cuerpo)
        {
            var respuesta = await new ClienteHttpJson(UrlBase, "licencias").EnviarTexto(metodo, ruta, cuerpo).ConfigureAwait(false);
            try
            {
                return JsonConvert.DeserializeObject<LicenceApiResponse<T>>(respuesta.Item2)
                    ?? new LicenceApiResponse<T> { Success = false, Message = "El servidor de licencias no respondió." };
            }
            catch (JsonException)
            {
                return new LicenceApiResponse<T> { Success = false, Message = $"El servidor de licencias respondió {(int)respuesta.Item1} sin datos válidos." };
            }
        }
    }
}
