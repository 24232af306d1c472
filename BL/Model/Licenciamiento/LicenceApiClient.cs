using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MileLio.Commons.Exceptions;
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
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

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
            if (string.IsNullOrWhiteSpace(UrlBase) || !Uri.TryCreate(UrlBase.Trim().TrimEnd('/') + "/", UriKind.Absolute, out var baseUri))
                throw new BusinessException("No está configurada la dirección del servidor de licencias.");
            using (var pedido = new HttpRequestMessage(metodo, new Uri(baseUri, ruta)))
            {
                if (cuerpo != null)
                    pedido.Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json");
                HttpResponseMessage respuesta;
                try
                {
                    respuesta = await Http.SendAsync(pedido).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    throw new BusinessException("No se pudo comunicar con el servidor de licencias: " + ex.Message);
                }
                using (respuesta)
                {
                    var texto = await respuesta.Content.ReadAsStringAsync().ConfigureAwait(false);
                    try
                    {
                        return JsonConvert.DeserializeObject<LicenceApiResponse<T>>(texto)
                            ?? new LicenceApiResponse<T> { Success = false, Message = "El servidor de licencias no respondió." };
                    }
                    catch (JsonException)
                    {
                        return new LicenceApiResponse<T> { Success = false, Message = $"El servidor de licencias respondió {(int)respuesta.StatusCode} sin datos válidos." };
                    }
                }
            }
        }
    }
}
