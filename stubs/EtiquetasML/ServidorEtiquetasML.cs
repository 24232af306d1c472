// Stand-in for MercadoLibre's label service: gives tokens for a client code (POST /token) and the labels only to holders of a token it gave.
using System;
using System.Collections.Concurrent;
using System.Net;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.EtiquetasML
{
    /// <summary>
    /// POST /token with the form grant_type=client_credentials and client_id answers
    /// {"access_token", "token_type", "expires_in"} with a new token for that client. GET
    /// /etiquetas/{envio} with "Authorization: Bearer {token}" of a token it gave answers a small
    /// PDF naming the shipment and the client; without one, 401.
    /// </summary>
    public sealed class ServidorEtiquetasML : ServidorHttp
    {
        private readonly ConcurrentDictionary<string, string> _Tokens = new ConcurrentDictionary<string, string>();

        public ServidorEtiquetasML(int puerto)
            : base(puerto)
        {
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            if (ctx.Request.HttpMethod == "POST" && ruta == "/token")
            {
                var form = System.Web.HttpUtility.ParseQueryString(LeerCuerpo(ctx.Request));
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
    }
}
