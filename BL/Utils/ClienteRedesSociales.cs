/*
 * Looks up a user on the social network through ClienteHttpJson and returns the user's name, an
 * absolute picture address and an optional like date, blocking the caller until the reply arrives.
 * The JSON reply is read into private nested classes that mirror its keys. An error object, or a
 * missing or relative picture URL, ends in a BusinessException instead of a result.
 */
using System;
using System.Globalization;
using MileLio.Commons.Exceptions;
using Newtonsoft.Json;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// The client of the social network's user API (Graph API style): GET {base}/{id}?fields=...
    /// answers the user's name, picture and the date it liked the company's page, or an error.
    /// </summary>
    internal class ClienteRedesSociales
    {
        private readonly ClienteHttpJson _Http;

        public ClienteRedesSociales(string urlBase)
        {
            _Http = new ClienteHttpJson(urlBase, "redes sociales");
        }

        public Tuple<string, Uri, DateTime?> GetUsuario(string idUsuario)
        {
            // The ID is escaped so characters such as '/' or '?' stay inside one path segment.
            // GetResult blocks and rethrows the original exception rather than an
            // AggregateException.
            var usuario = _Http.Get<UsuarioRedSocial>(Uri.EscapeDataString(idUsuario) + "?fields=name,picture,liked_at").GetAwaiter().GetResult();
            if (usuario.Error != null)
                throw new BusinessException(usuario.Error.Message ?? "El usuario no existe.");
            // A picture is required; a URL that is null or not absolute is refused.
            if (usuario.Picture?.Data?.Url == null || !Uri.TryCreate(usuario.Picture.Data.Url, UriKind.Absolute, out var imagen))
                throw new BusinessException($"El usuario {idUsuario} no tiene imagen.");
            DateTime? liked = null;
            if (!string.IsNullOrWhiteSpace(usuario.LikedAt))
                liked = DateTime.Parse(usuario.LikedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // The name is passed on as received and may be null.
            return Tuple.Create(usuario.Name, imagen, liked);
        }

        private class UsuarioRedSocial
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("picture")]
            public Imagen Picture { get; set; }

            [JsonProperty("liked_at")]
            public string LikedAt { get; set; }

            [JsonProperty("error")]
            public ErrorRedSocial Error { get; set; }
        }

        private class Imagen
        {
            [JsonProperty("data")]
            public DatosImagen Data { get; set; }
        }

        private class DatosImagen
        {
            [JsonProperty("url")]
            public string Url { get; set; }
        }

        private class ErrorRedSocial
        {
            [JsonProperty("message")]
            public string Message { get; set; }
        }
    }
}
