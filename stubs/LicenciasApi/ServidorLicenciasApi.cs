// Stand-in for the licence server: it refuses every request it is sent (no company, no licence, no activation, never valid).
using System.Net;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.LicenciasApi
{
    /// <summary>
    /// Answers every route ({"Success": false, "Message", "Data"}) with a refusal: the company is
    /// unknown, there are no licences, no trial or licence is activated and no device is valid.
    /// Nothing it is sent (device, date, product, key) changes that.
    /// </summary>
    public sealed class ServidorLicenciasApi : ServidorHttp
    {
        public ServidorLicenciasApi(int puerto)
            : base(puerto)
        {
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            LeerCuerpo(ctx.Request);
            var ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            object datos = ruta.EndsWith("/validate") ? new { IsValid = false } : (ruta.EndsWith("/trial") || ruta.EndsWith("/activate") ? (object)0 : null);
            Json(ctx.Response, 403, new { Success = false, Message = "Licencia rechazada por el servidor de licencias.", Data = datos });
        }
    }
}
