// Shared part of the stand-in servers: listens on localhost, hands each request to the server that derives from it and writes its answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace MileLio.Stubs.Comun
{
    /// <summary>
    /// Listens on http://localhost:{puerto}/ and answers each request with <see cref="Responder"/>;
    /// when that throws, answers 500 with the JSON of <see cref="Fallo"/>.
    /// </summary>
    public abstract class ServidorHttp : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();

        protected ServidorHttp(int puerto)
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

        protected abstract void Responder(HttpListenerContext ctx);

        /// <summary>The JSON answered with 500 when <see cref="Responder"/> throws.</summary>
        protected virtual object Fallo(Exception ex)
        {
            return new { error = ex.Message };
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
                    Json(ctx.Response, 500, Fallo(ex));
                }
            }
        }

        protected static string LeerCuerpo(HttpListenerRequest pedido)
        {
            using (var lector = new StreamReader(pedido.InputStream, Encoding.UTF8))
                return lector.ReadToEnd();
        }

        protected static void Json(HttpListenerResponse respuesta, int estado, object cuerpo)
        {
            Escribir(respuesta, estado, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(cuerpo)));
        }

        protected static void Escribir(HttpListenerResponse respuesta, int estado, string tipo, byte[] cuerpo)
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
