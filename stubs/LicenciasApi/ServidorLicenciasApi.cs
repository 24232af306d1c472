// Stand-in for the licence server: it refuses every request it is sent (no company, no licence, no activation, never valid).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace MileLio.Stubs.LicenciasApi
{
    /// <summary>
    /// Answers every route ({"Success": false, "Message", "Data"}) with a refusal: the company is
    /// unknown, there are no licences, no trial or licence is activated and no device is valid.
    /// Nothing it is sent (device, date, product, key) changes that.
    /// </summary>
    public sealed class ServidorLicenciasApi : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();

        public ServidorLicenciasApi(int puerto)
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
                using (var lector = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    lector.ReadToEnd();
                var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                object datos = ruta.EndsWith("/validate") ? new { IsValid = false } : (ruta.EndsWith("/trial") || ruta.EndsWith("/activate") ? (object)0 : null);
                var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Success = false, Message = "Licencia rechazada por el servidor de licencias.", Data = datos }));
                ctx.Response.StatusCode = 403;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            _Listener.Stop();
            _Listener.Close();
        }
    }
}
