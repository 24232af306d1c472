// Stand-in for the social network's user API: keeps the users it is sent and answers Graph-style lookups of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace MileLio.Stubs.RedesSocialesApi
{
    /// <summary>
    /// POST /usuarios with {"id", "name", "liked_at"} registers a user; GET /{id}?fields=... answers
    /// {"id", "name", "picture": {"data": {"url"}}, "liked_at"} (the picture at /{id}/picture of this
    /// server), or {"error": {"message"}} with 404 for a user it does not have.
    /// </summary>
    public sealed class ServidorRedesSocialesApi : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly Dictionary<string, Usuario> _Usuarios = new Dictionary<string, Usuario>();

        public ServidorRedesSocialesApi(int puerto)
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
                    Json(ctx.Response, 500, new { error = new { message = ex.Message } });
                }
            }
        }

        private void Responder(HttpListenerContext ctx)
        {
            var partes = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
            lock (_Usuarios)
            {
                if (ctx.Request.HttpMethod == "POST" && partes.Length == 1 && partes[0] == "usuarios")
                {
                    Usuario nuevo;
                    using (var lector = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        nuevo = JsonSerializer.Deserialize<Usuario>(lector.ReadToEnd());
                    if (string.IsNullOrWhiteSpace(nuevo?.Id) || string.IsNullOrWhiteSpace(nuevo.Name))
                    {
                        Json(ctx.Response, 400, new { error = new { message = "El usuario necesita id y nombre." } });
                        return;
                    }
                    _Usuarios[nuevo.Id] = nuevo;
                    Json(ctx.Response, 200, new { id = nuevo.Id });
                    return;
                }
                var id = Uri.UnescapeDataString(partes[0]);
                if (ctx.Request.HttpMethod != "GET" || !_Usuarios.TryGetValue(id, out var usuario))
                {
                    Json(ctx.Response, 404, new { error = new { message = $"El usuario {id} no existe." } });
                    return;
                }
                if (partes.Length == 2 && partes[1] == "picture")
                {
                    var imagen = Encoding.UTF8.GetBytes($"<svg xmlns=\"http://www.w3.org/2000/svg\"><text y=\"20\">{usuario.Name}</text></svg>");
                    ctx.Response.ContentType = "image/svg+xml";
                    ctx.Response.ContentLength64 = imagen.Length;
                    ctx.Response.OutputStream.Write(imagen, 0, imagen.Length);
                    ctx.Response.Close();
                    return;
                }
                Json(ctx.Response, 200, new
                {
                    id = usuario.Id,
                    name = usuario.Name,
                    picture = new { data = new { url = $"{Direccion}{Uri.EscapeDataString(usuario.Id)}/picture" } },
                    liked_at = usuario.LikedAt
                });
            }
        }

        private static void Json(HttpListenerResponse respuesta, int estado, object cuerpo)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(cuerpo));
            respuesta.StatusCode = estado;
            respuesta.ContentType = "application/json";
            respuesta.ContentLength64 = bytes.Length;
            respuesta.OutputStream.Write(bytes, 0, bytes.Length);
            respuesta.Close();
        }

        public void Dispose()
        {
            _Listener.Stop();
            _Listener.Close();
        }

        private class Usuario
        {
            [JsonPropertyName("id")]
            public string Id { get; set; }

            [JsonPropertyName("name")]
            public string Name { get; set; }

            [JsonPropertyName("liked_at")]
            public string LikedAt { get; set; }
        }
    }
}
