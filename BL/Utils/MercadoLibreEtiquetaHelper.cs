/*
 * Fetches a shipping label in two blocking HTTP steps on one short-lived HttpClient: a
 * client-credentials token request, then a GET of the label with that token as the bearer.
 * PrintMLEtiquetas writes the bytes to a temporary file and asks the shell to print it with the
 * "print" verb of the program registered for the file's extension. Missing inputs, failed
 * connections and non-success replies become BusinessException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using MileLio.Commons.Exceptions;
using Newtonsoft.Json.Linq;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// MercadoLibre's shipping labels: the label is downloaded with a token that the token address
    /// gives for the company's client code (OAuth client credentials), and printed by the system.
    /// </summary>
    public static class MercadoLibreEtiquetaHelper
    {
        /// <summary>Downloads the label of the invoice and sends it to the system's printer.</summary>
        public static void PrintMLEtiquetas(string urlEtiqueta, string idDocumento, string tokenUrl, string wsClientCode)
        {
            var etiqueta = ObtenerEtiqueta(urlEtiqueta, tokenUrl, wsClientCode);
            // The extension is taken from the URL's path, not its query. A path ending in
            // "label.PDF" gives ".PDF", later lowercased to ".pdf", and a path with no extension
            // gives "", which falls back to ".pdf".
            var extension = Path.GetExtension(new Uri(urlEtiqueta).AbsolutePath);
            // The file name depends only on idDocumento, so printing the same document again
            // overwrites the earlier file.
            var archivo = Path.Combine(Path.GetTempPath(), $"etiqueta-ml-{idDocumento}{(string.IsNullOrEmpty(extension) ? ".pdf" : extension.ToLowerInvariant())}");
            File.WriteAllBytes(archivo, etiqueta);
            // The Process handle is disposed right away; disposing it does not stop the print, and
            // this method does not wait for the job.
            using (Process.Start(new ProcessStartInfo(archivo) { Verb = "print", UseShellExecute = true, CreateNoWindow = true }))
            {
            }
        }

        /// <summary>The label at the address, downloaded with a token asked for the client code.</summary>
        public static byte[] ObtenerEtiqueta(string urlEtiqueta, string tokenUrl, string wsClientCode)
        {
            // The inputs are checked before any network call.
            if (string.IsNullOrWhiteSpace(urlEtiqueta))
                throw new BusinessException("La factura no tiene etiqueta de envío.");
            if (string.IsNullOrWhiteSpace(tokenUrl) || string.IsNullOrWhiteSpace(wsClientCode))
                throw new BusinessException("Falta la dirección del token o el código de cliente para las etiquetas de MercadoLibre.");
            // Each of the two requests gets up to 60 seconds.
            using (var cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                string token;
                // Only grant_type and client_id are sent, form-urlencoded, with no secret.
                using (var pedido = new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "client_credentials" }, { "client_id", wsClientCode } }))
                using (var respuesta = Enviar(() => cliente.PostAsync(tokenUrl, pedido)))
                {
                    // The body is read before the status check so the service's error text can go
                    // into the message.
                    var texto = respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!respuesta.IsSuccessStatusCode)
                        throw new BusinessException($"No se obtuvo el token de las etiquetas de MercadoLibre ({(int)respuesta.StatusCode}): {texto}");
                    // A reply without access_token gives null, which the next check turns into a
                    // BusinessException.
                    token = (string)JObject.Parse(texto)["access_token"];
                    if (string.IsNullOrEmpty(token))
                        throw new BusinessException("El servicio de MercadoLibre no dio un token.");
                }
                using (var pedido = new HttpRequestMessage(HttpMethod.Get, urlEtiqueta))
                {
                    pedido.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    using (var respuesta = Enviar(() => cliente.SendAsync(pedido)))
                    {
                        if (!respuesta.IsSuccessStatusCode)
                            throw new BusinessException($"No se pudo descargar la etiqueta de MercadoLibre ({(int)respuesta.StatusCode}).");
                        // The whole label is returned as bytes, whatever its format.
                        return respuesta.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    }
                }
            }
        }

        private static HttpResponseMessage Enviar(Func<System.Threading.Tasks.Task<HttpResponseMessage>> envio)
        {
            try
            {
                // GetResult unwraps the task, so an HttpRequestException reaches the catch
                // directly rather than inside an AggregateException.
                return envio().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (HttpRequestException ex)
            {
                throw new BusinessException("No se pudo conectar con el servicio de etiquetas de MercadoLibre: " + ex.Message);
            }
        }
    }
}
