/*
 * Sends one HTTP request to a route under a fixed base address and turns the reply into an object
 * of the caller's type. Get, Post and Delete all go through Enviar, which awaits EnviarTexto for
 * the status and body text and then deserializes that text with Newtonsoft, whatever the status.
 * EnviarTexto can also be called directly to get the raw pair. Transport failures, timeouts and
 * replies that are not valid JSON become BusinessException naming the service, and all instances
 * share one static HttpClient.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MileLio.Commons.Exceptions;
using Newtonsoft.Json;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// Calls an outside service that speaks JSON over HTTP, at the base address of a setting
    /// (parameter); what it answers is read as T whatever the HTTP status, so that the
    /// service's own error messages reach the caller.
    /// </summary>
    internal class ClienteHttpJson
    {
        /// <summary>
        /// One client for the whole process, so its 30-second timeout applies to every request of
        /// every instance; a timeout surfaces as TaskCanceledException and is caught in
        /// EnviarTexto.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Uri _Base;
        private readonly string _Servicio;

        public ClienteHttpJson(string urlBase, string servicio)
        {
            _Servicio = servicio;
            // The trailing slash is normalized so routes resolve under the base path. With a base
            // ending in "/api", the route "rmas" would otherwise resolve to "/rmas"; with "/api/"
            // it resolves to "/api/rmas".
            if (string.IsNullOrWhiteSpace(urlBase) || !Uri.TryCreate(urlBase.Trim().TrimEnd('/') + "/", UriKind.Absolute, out _Base))
                throw new BusinessException($"No está configurada la dirección del servicio de {servicio}.");
        }

        public Task<T> Get<T>(string ruta)
        {
            return Enviar<T>(HttpMethod.Get, ruta, null);
        }

        public Task<T> Post<T>(string ruta, object cuerpo)
        {
            return Enviar<T>(HttpMethod.Post, ruta, cuerpo);
        }

        public Task<T> Delete<T>(string ruta)
        {
            return Enviar<T>(HttpMethod.Delete, ruta, null);
        }

        private async Task<T> Enviar<T>(HttpMethod metodo, string ruta, object cuerpo)
        {
            var respuesta = await EnviarTexto(metodo, ruta, cuerpo).ConfigureAwait(false);
            try
            {
                var valor = JsonConvert.DeserializeObject<T>(respuesta.Item2);
                // Newtonsoft returns null for an empty body or the literal null, which is raised
                // as a JsonException so it takes the same error path as malformed JSON.
                if (valor == null)
                    throw new JsonException("respuesta vacía");
                return valor;
            }
            catch (JsonException)
            {
                // The message shows the HTTP status as a number, for example 500.
                throw new BusinessException($"El servicio de {_Servicio} respondió {(int)respuesta.Item1} sin datos válidos.");
            }
        }

        /// <summary>The HTTP status and the text of what the service answers.</summary>
        public async Task<Tuple<HttpStatusCode, string>> EnviarTexto(HttpMethod metodo, string ruta, object cuerpo)
        {
            using (var pedido = new HttpRequestMessage(metodo, new Uri(_Base, ruta)))
            {
                // A body is attached only when cuerpo is not null, so GET and DELETE send none.
                if (cuerpo != null)
                    pedido.Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json");
                HttpResponseMessage respuesta;
                try
                {
                    respuesta = await Http.SendAsync(pedido).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    throw new BusinessException($"No se pudo comunicar con el servicio de {_Servicio}: {ex.Message}");
                }
                // The status is taken before the body is awaited, and the response is disposed
                // once its text has been read.
                using (respuesta)
                    return Tuple.Create(respuesta.StatusCode, await respuesta.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
