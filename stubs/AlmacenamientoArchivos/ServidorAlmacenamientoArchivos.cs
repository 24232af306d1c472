// Stand-in for the blob store of attached files: keeps in memory the blobs it is sent, by container and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace MileLio.Stubs.AlmacenamientoArchivos
{
    /// <summary>
    /// PUT /{container}/{path} stores the body, GET gives it back (404 when missing), DELETE
    /// removes it; GET /{container}?restype=container answers 200.
    /// </summary>
    public sealed class ServidorAlmacenamientoArchivos : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly Dictionary<string, byte[]> _Blobs = new Dictionary<string, byte[]>();

        public ServidorAlmacenamientoArchivos(int puerto)
        {
            Direccion = $"http://localhost:{puerto}/";
            _Listener.Prefixes.Add(Direccion);
            _Listener.Start();
            Task.Run(Atender);
        }

        public string Direccion { get; }

        /// <summary>How many blobs it keeps now.</summary>
        public int Cantidad
        {
            get
            {
                lock (_Blobs)
                    return _Blobs.Count;
            }
        }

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
                var clave = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.Trim('/'));
                var respuesta = ctx.Response;
                byte[] cuerpo = Array.Empty<byte>();
                lock (_Blobs)
                {
                    if (ctx.Request.HttpMethod == "GET" && ctx.Request.QueryString["restype"] == "container" && !clave.Contains("/"))
                        respuesta.StatusCode = 200;
                    else if (ctx.Request.HttpMethod == "PUT" && clave.Contains("/"))
                    {
                        using (var copia = new MemoryStream())
                        {
                            ctx.Request.InputStream.CopyTo(copia);
                            _Blobs[clave] = copia.ToArray();
                        }
                        respuesta.StatusCode = 201;
                    }
                    else if (ctx.Request.HttpMethod == "GET" && _Blobs.TryGetValue(clave, out var blob))
                    {
                        cuerpo = blob;
                        respuesta.StatusCode = 200;
                    }
                    else if (ctx.Request.HttpMethod == "DELETE" && _Blobs.Remove(clave))
                        respuesta.StatusCode = 202;
                    else
                        respuesta.StatusCode = 404;
                }
                respuesta.ContentType = "application/octet-stream";
                respuesta.ContentLength64 = cuerpo.Length;
                respuesta.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                respuesta.Close();
            }
        }

        public void Dispose()
        {
            _Listener.Stop();
            _Listener.Close();
        }
    }
}
