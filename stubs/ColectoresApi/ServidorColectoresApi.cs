// Stand-in for the collectors' API: answers POST /etiquetas with a shipping label address for each order it is sent, and serves those labels.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace MileLio.Stubs.ColectoresApi
{
    /// <summary>
    /// POST /etiquetas with {"WebOrigen": "...", "Ordenes": [{"WebOrigen": "...", "Orden": 123}]}
    /// answers {"success", "message", "data": [{"orden", "etiqueta"}]}, the label of each order at
    /// /etiquetas/{web}/{orden}.PDF of this server (the order's web, else the request's); it is
    /// refused without a web of origin or orders. GET on a label address gives a small PDF naming
    /// the order.
    /// </summary>
    public sealed class ServidorColectoresApi : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();

        public ServidorColectoresApi(int puerto)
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
                    Escribir(ctx.Response, 500, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { success = false, message = ex.Message })));
                }
            }
        }

        private void Responder(HttpListenerContext ctx)
        {
            var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            if (ctx.Request.HttpMethod == "POST" && ruta == "/etiquetas")
            {
                string cuerpo;
                using (var lector = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    cuerpo = lector.ReadToEnd();
                var pedido = JsonNode.Parse(cuerpo) as JsonObject;
                var web = (string)pedido?["WebOrigen"];
                var ordenes = pedido?["Ordenes"] as JsonArray;
                if (string.IsNullOrWhiteSpace(web) || ordenes == null || ordenes.Count == 0)
                {
                    Json(ctx.Response, 400, new { success = false, message = "Se necesita la web de origen y al menos una orden.", data = Array.Empty<object>() });
                    return;
                }
                var etiquetas = new List<object>();
                foreach (var o in ordenes)
                {
                    var orden = o?["Orden"]?.GetValue<long>();
                    if (orden == null)
                        continue;
                    var webOrden = (string)o["WebOrigen"];
                    etiquetas.Add(new { orden, etiqueta = $"{Direccion}etiquetas/{Uri.EscapeDataString(string.IsNullOrWhiteSpace(webOrden) ? web : webOrden)}/{orden}.PDF" });
                }
                Json(ctx.Response, 200, new { success = true, message = $"Se obtuvieron {etiquetas.Count} etiquetas.", data = etiquetas });
            }
            else if (ctx.Request.HttpMethod == "GET" && ruta.StartsWith("/etiquetas/") && ruta.EndsWith(".PDF", StringComparison.OrdinalIgnoreCase))
            {
                var partes = ruta.Split('/');
                var orden = partes[partes.Length - 1];
                Escribir(ctx.Response, 200, "application/pdf", Pdf($"Etiqueta de envio {Uri.UnescapeDataString(partes[partes.Length - 2])} orden {orden.Substring(0, orden.Length - 4)}"));
            }
            else
                Json(ctx.Response, 404, new { success = false, message = "No existe " + ruta });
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
            var posiciones = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posiciones.Add(pdf.Length);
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
