// Stand-in for the social network's user API: keeps the users it is sent and answers Graph-style lookups of them.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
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
            var filas = new byte[lado * (1 + 3 * lado)];
            for (int i = 0; i < filas.Length; i++)
            {
                int columna = i % (1 + 3 * lado);
                filas[i] = columna == 0 ? (byte)0 : (byte)(color >> (8 * ((columna - 1) % 3)));
            }
            var cabecera = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(cabecera, lado);
            BinaryPrimitives.WriteInt32BigEndian(cabecera.AsSpan(4), lado);
            cabecera[8] = 8;
            cabecera[9] = 2;
            var comprimido = new MemoryStream();
            using (var zlib = new ZLibStream(comprimido, CompressionLevel.Optimal, true))
                zlib.Write(filas);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Bloque(png, "IHDR", cabecera);
            Bloque(png, "IDAT", comprimido.ToArray());
            Bloque(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Writes a PNG chunk: length, type and data, and the CRC-32 of type and data.</summary>
        private static void Bloque(Stream png, string tipo, byte[] datos)
        {
            var bloque = new byte[4 + datos.Length];
            Encoding.ASCII.GetBytes(tipo, 0, 4, bloque, 0);
            datos.CopyTo(bloque, 4);
            var numero = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(numero, datos.Length);
            png.Write(numero);
            png.Write(bloque);
            uint crc = 0xFFFFFFFF;
            foreach (var b in bloque)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(numero, ~crc);
            png.Write(numero);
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
