// Stand-in for the blob store of attached files: keeps in memory the blobs it is sent, by container and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.AlmacenamientoArchivos
{
    /// <summary>
    /// PUT /{container}/{path} stores the body, GET gives it back (404 when missing), DELETE
    /// removes it; GET /{container}?restype=container answers 200.
    /// </summary>
    public sealed class ServidorAlmacenamientoArchivos : ServidorHttp
    {
        private readonly Dictionary<string, byte[]> _Blobs = new Dictionary<string, byte[]>();

        public ServidorAlmacenamientoArchivos(int puerto)
            : base(puerto)
        {
        }

        /// <summary>How many blobs it keeps now.</summary>
        public int Cantidad
        {
            get
            {
                lock (_Blobs)
                    return _Blobs.Count;
            }
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            var clave = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.Trim('/'));
            int estado;
            byte[] cuerpo = Array.Empty<byte>();
            lock (_Blobs)
            {
                if (ctx.Request.HttpMethod == "GET" && ctx.Request.QueryString["restype"] == "container" && !clave.Contains("/"))
                    estado = 200;
                else if (ctx.Request.HttpMethod == "PUT" && clave.Contains("/"))
                {
                    using (var copia = new MemoryStream())
                    {
                        ctx.Request.InputStream.CopyTo(copia);
                        _Blobs[clave] = copia.ToArray();
                    }
                    estado = 201;
                }
                else if (ctx.Request.HttpMethod == "GET" && _Blobs.TryGetValue(clave, out var blob))
                {
                    cuerpo = blob;
                    estado = 200;
                }
                else if (ctx.Request.HttpMethod == "DELETE" && _Blobs.Remove(clave))
                    estado = 202;
                else
                    estado = 404;
            }
            Escribir(ctx.Response, estado, "application/octet-stream", cuerpo);
        }
    }
}
