/*
 * Wraps each route of the returns service in a typed method that builds the relative path and
 * query string, plus an anonymous JSON body for POSTs, and hands it to one ClienteHttpJson. That
 * helper sends the request and reads the reply as the ApiResponseRMA type the method asks for,
 * whatever the HTTP status. The client holds no other state, so its methods are independent and
 * can be called in any order. Each returns the task without awaiting it; connection and reading
 * failures arrive as BusinessException from the helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// The client of the returns (RMA) service at the address of the parameter URL_API_RMA. Every
    /// answer is an ApiResponseRMA; the routes are:
    /// GET rmas?estado&amp;desde&amp;hasta, GET rmas/resumen?desde&amp;hasta, GET/DELETE rmas/{id},
    /// POST rmas, POST rmas/remito, POST rmas/{id}/finalizar, POST rmas/{id}/factura,
    /// POST rmas/{id}/remito-baja, POST rmas/{id}/repuestos, POST rmas/{id}/garantia,
    /// POST rmas/{id}/estado, GET estados?soloFinales, POST estados.
    /// </summary>
    internal class ClienteApiRMA
    {
        /// <summary>
        /// Holds the base address; building it throws BusinessException when urlBase is blank or
        /// not absolute, so a ClienteApiRMA never exists without a usable address.
        /// </summary>
        private readonly ClienteHttpJson _Http;

        public ClienteApiRMA(string urlBase)
        {
            // "RMA" is the service name that ClienteHttpJson puts into its error messages.
            _Http = new ClienteHttpJson(urlBase, "RMA");
        }

        private static string Fecha(DateTime? fecha)
        {
            // Only the date is sent, as four-digit year, month and day in the invariant culture,
            // so the time of day is dropped and the locale never changes digits or separators.
            // Null gives an empty string, so the query still carries the key with no value, for
            // example "desde=".
            return fecha.HasValue ? Uri.EscapeDataString(fecha.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) : "";
        }

        public Task<ApiResponseRMA<List<RMASelection>>> GetRmas(long estadoMadre, DateTime? desde, DateTime? hasta)
        {
            // Either bound may be empty; estadoMadre is written as a plain decimal number.
            return _Http.Get<ApiResponseRMA<List<RMASelection>>>($"rmas?estado={estadoMadre}&desde={Fecha(desde)}&hasta={Fecha(hasta)}");
        }

        public Task<ApiResponseRMA<List<RmaResumenEstado>>> GetResumen(DateTime? desde, DateTime? hasta)
        {
            return _Http.Get<ApiResponseRMA<List<RmaResumenEstado>>>($"rmas/resumen?desde={Fecha(desde)}&hasta={Fecha(hasta)}");
        }

        public Task<ApiResponseRMA<RmaById>> GetRma(long id)
        {
            return _Http.Get<ApiResponseRMA<RmaById>>($"rmas/{id}");
        }

        public Task<ApiResponseRMA<ResponseRMA>> DeleteRma(long id)
        {
            return _Http.Delete<ApiResponseRMA<ResponseRMA>>($"rmas/{id}");
        }

        public Task<ApiResponseRMA<ResponseRMA>> NuevaDesdeRemito(object remito)
        {
            return _Http.Post<ApiResponseRMA<ResponseRMA>>("rmas/remito", remito);
        }

        public Task<ApiResponseRMA<ResponseRMA>> Nueva(object rma)
        {
            return _Http.Post<ApiResponseRMA<ResponseRMA>>("rmas", rma);
        }

        public Task<ApiResponseRMA<ResponseRMA>> AgregarRepuesto(long id, long idSkuEmpresa, double cantidad, decimal precioTotal, string monedaSimbolo)
        {
            // The anonymous object's property names become the JSON keys; the quantity goes as a
            // double and the total price as a decimal.
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/repuestos", new { IdSkuEmpresa = idSkuEmpresa, Cantidad = cantidad, PrecioTotal = precioTotal, MonedaSimbolo = monedaSimbolo });
        }

        public Task<ApiResponseRMA<ResponseRMA>> SetGarantia(long id, bool? esGarantia)
        {
            // A null esGarantia is still sent, as EsGarantia with a JSON null value under
            // Newtonsoft's default settings.
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/garantia", new { EsGarantia = esGarantia });
        }

        public Task<ApiResponseRMA<ResponseRMA>> CambiarEstado(long id, long idEstado)
        {
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/estado", new { IdEstado = idEstado });
        }

        public Task<ApiResponseRMA<ResponseRMA>> Finalizar(long id, long idEstado, string observaciones, DateTime fecha)
        {
            // Here the date goes in the body as a full DateTime serialized by Newtonsoft, so the
            // time of day is kept, unlike the query dates built by Fecha.
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/finalizar", new { IdEstado = idEstado, Observaciones = observaciones, Fecha = fecha });
        }

        public Task<ApiResponseRMA<ResponseRMA>> AsociarFactura(long id, long idFactura)
        {
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/factura", new { IdFactura = idFactura });
        }

        public Task<ApiResponseRMA<ResponseRMA>> AsociarRemitoBaja(long id, long idRemito)
        {
            return _Http.Post<ApiResponseRMA<ResponseRMA>>($"rmas/{id}/remito-baja", new { IdRemito = idRemito });
        }

        public Task<ApiResponseRMA<List<RmaEstado>>> GetEstados(bool soloFinales)
        {
            // The flag is written in lowercase by hand because bool.ToString gives "True" or
            // "False".
            return _Http.Get<ApiResponseRMA<List<RmaEstado>>>("estados?soloFinales=" + (soloFinales ? "true" : "false"));
        }

        public Task<ApiResponseRMA<ResponseRMA>> GuardarEstado(RmaEstado estado)
        {
            // The RmaEstado object itself is serialized as the body.
            return _Http.Post<ApiResponseRMA<ResponseRMA>>("estados", estado);
        }
    }
}
