// Stand-in for the collectors' API: answers POST /etiquetas with a shipping label address for each order it is sent, and serves those labels.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json.Nodes;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.ColectoresApi
{
    /// <summary>
    /// POST /etiquetas with {"WebOrigen": "...", "Ordenes": [{"WebOrigen": "...", "Orden": 123}]}
    /// answers {"success", "message", "data": [{"orden", "etiqueta"}]}, the label of each order at
    /// /etiquetas/{web}/{orden}.PDF of this server (the order's web, else the request's); it is
    /// refused without a web of origin or orders. GET on a label address gives a small PDF naming
    /// the order.
    /// </summary>
    public sealed class ServidorColectoresApi : ServidorHttp
    {
        public ServidorColectoresApi(int puerto)
            : base(puerto)
        {
        }

        protected override object Fallo(Exception ex)
        {
            return new { success = false, message = ex.Message };
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            if (ctx.Request.HttpMethod == "POST" && ruta == "/etiquetas")
            {
                var pedido = JsonNode.Parse(LeerCuerpo(ctx.Request)) as JsonObject;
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
    }
}
