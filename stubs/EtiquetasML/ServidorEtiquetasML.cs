// Stand-in for MercadoLibre's label service: gives tokens for a client code (POST /token) and the labels only to holders of a token it gave.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace MileLio.Stubs.EtiquetasML
{
    /// <summary>
    /// POST /token with the form grant_type=client_credentials and client_id answers
    /// {"access_token", "token_type", "expires_in"} with a new token for that client. GET
    /// /etiquetas/{envio} with "Authorization: Bearer {token}" of a token it gave answers a small
    /// PDF naming the shipment and the client; without one, 401.
    /// </summary>
    public sealed class ServidorEtiquetasML : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _Tokens = new ConcurrentDictionary<string, string>();

        public ServidorEtiquetasML(int puerto)
        {
            Direccion = $"http://localhost:{puerto}/";
            _Listener.Prefixes.Add(Direccion);
            _Listener.Start();
            Task.Run(Atender);
        }

        public string Direccion { get; }

        /// <summary>A port of localhost that no one listens on now.</summary>
        public static int PuertoLibre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        private async Task Atender()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _Listener.GetContextAsync();
                }
                catch (Exception) when (!_Listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                try
                {
                    Responder(ctx);
                }
                catch (Exception ex)
                {
                    Json(ctx.Response, 500, new { error = ex.Message });
                }
            }
        }

        private void Responder(HttpListenerContext ctx)
        {
            var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            if (ctx.Request.HttpMethod == "POST" && ruta == "/token")
            {
                string cuerpo;
                using (var lector = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    cuerpo = lector.ReadToEnd();
                var form = System.Web.HttpUtility.ParseQueryString(cuerpo);
                if (form["grant_type"] != "client_credentials" || string.IsNullOrWhiteSpace(form["client_id"]))
                {
                    Json(ctx.Response, 400, new { error = "invalid_request", message = "Se necesita grant_type=client_credentials y client_id." });
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                _Tokens[token] = form["client_id"];
                Json(ctx.Response, 200, new { access_token = token, token_type = "bearer", expires_in = 21600 });
            }
            else if (ctx.Request.HttpMethod == "GET" && ruta.StartsWith("/etiquetas/"))
            {
                var autorizacion = ctx.Request.Headers["Authorization"] ?? "";
                var token = autorizacion.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? autorizacion.Substring(7).Trim() : null;
                if (token == null || !_Tokens.TryGetValue(token, out var cliente))
                {
                    Json(ctx.Response, 401, new { error = "unauthorized", message = "Token inválido." });
                    return;
                }
                var envio = Uri.UnescapeDataString(ruta.Substring("/etiquetas/".Length));
                Escribir(ctx.Response, 200, "application/pdf", Pdf($"Envio {envio} cliente {cliente}"));
            }
            else
                Json(ctx.Response, 404, new { error = "not_found", message = "No existe " + ruta });
        }

        /// <summary>A one-page PDF that shows the text.</summary>
        public static byte[] Pdf(string texto)
        {
            var contenido = $"BT /F1 12 Tf 20 100 Td ({texto.Replace("(", "").Replace(")", "")}) Tj ET";
            var objetos = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 288 432] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {contenido.Length} >>\nstream\n{contenido}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var posiciones = new int[objetos.Length];
            for (int i = 0; i < objetos.Length; i++)
            {
                posiciones[i] = pdf.Length;
                pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
            foreach (var p in posiciones)
                pdf.Append($"{p:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        private static void Json(HttpListenerResponse respuesta, int estado, object cuerpo)
        {
            Escribir(respuesta, estado, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(cuerpo)));
        }

        private static void Escribir(HttpListenerResponse respuesta, int estado, string tipo, byte[] cuerpo)
        {
            respuesta.StatusCode = estado;
            respuesta.ContentType = tipo;
            respuesta.ContentLength64 = cuerpo.Length;
            respuesta.OutputStream.Write(cuerpo, 0, cuerpo.Length);
            respuesta.Close();
        }

        public void Dispose()
        {
            _Listener.Stop();
            _Listener.Close();
        }
    }
}
