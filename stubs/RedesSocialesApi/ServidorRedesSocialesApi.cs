// Stand-in for the social network's user API: keeps the users it is sent and answers Graph-style lookups of them.
using System;
using BigGustave;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.RedesSocialesApi
{
    /// <summary>
    /// POST /usuarios with {"id", "name", "liked_at"} registers a user; GET /{id}?fields=... answers
    /// {"id", "name", "picture": {"data": {"url"}}, "liked_at"} (the picture at /{id}/picture of this
    /// server, a PNG of one colour taken from the name), or {"error": {"message"}} with 404 for a
    /// user it does not have.
    /// </summary>
    public sealed class ServidorRedesSocialesApi : ServidorHttp
    {
        private readonly Dictionary<string, Usuario> _Usuarios = new Dictionary<string, Usuario>();

        public ServidorRedesSocialesApi(int puerto)
            : base(puerto)
        {
        }

        protected override object Fallo(Exception ex)
        {
            return new { error = new { message = ex.Message } };
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            var partes = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
            lock (_Usuarios)
            {
                if (ctx.Request.HttpMethod == "POST" && partes.Length == 1 && partes[0] == "usuarios")
                {
                    var nuevo = JsonSerializer.Deserialize<Usuario>(LeerCuerpo(ctx.Request));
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
                    Escribir(ctx.Response, 200, "image/png", Png(usuario.Name));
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

        /// <summary>A 32-pixel square PNG of one colour, taken from the text.</summary>
        private static byte[] Png(string texto)
        {
            const int lado = 32;
            uint color = 17;
            foreach (var b in Encoding.UTF8.GetBytes(texto))
                color = color * 31 + b;
            var png = PngBuilder.Create(lado, lado, false);
            for (int x = 0; x < lado; x++)
                for (int y = 0; y < lado; y++)
                    png.SetPixel((byte)color, (byte)(color >> 8), (byte)(color >> 16), x, y);
            return png.Save();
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
