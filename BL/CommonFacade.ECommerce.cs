using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The e-commerce panel: the log of the shop's orders (LogOrdenECommerce, one entry each time
    /// an order was processed; the order's state is that of its latest entry), the invoices it
    /// works on, and the outside services of the shipping labels, whose addresses are parameters.
    /// </summary>
    public partial class CommonFacade
    {
        public const string EstadoECommerceAFacturar = "A_FACTURAR";
        public const string EstadoECommerceFacturada = "FACTURADA";
        public const string EstadoECommerceIncidencia = "INCIDENCIA";

        #region Log of the e-commerce orders

        /// <summary>
        /// The latest entry of each order whose latest entry meets each filter given (its date
        /// within the range, its state, OMS state, data area, interface and external integration;
        /// logReference is the order's number), newest first.
        /// </summary>
        public List<LogOrdenECommerce> GetLogOrdenesECommercePanel(DateTime? fechaDesde = null, DateTime? fechaHasta = null, string estado = null, string logReference = null,
            string estadoOms = null, string dataAreaId = null, string interfaz = null, string integracionExterna = null, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = FiltroLogECommerce(fechaDesde, fechaHasta, estado, logReference, estadoOms, dataAreaId, interfaz, integracionExterna);
                return LectorFilas.Leer<LogOrdenECommerce>(ctx, $@"SELECT l.IdOrden, l.IdDocumento, l.LogDate, l.Estado, l.Interfaz, l.WebOrigen, l.Alias, l.Etiqueta
                    FROM LogOrdenECommerce l WHERE {f.Where} ORDER BY l.LogDate DESC, l.IDLogOrdenECommerce DESC", f.Parametros);
            }
        }

        /// <summary>How many orders are in each state, counted by their latest entry with the filters of GetLogOrdenesECommercePanel.</summary>
        public Dictionary<string, int> GetCantidadesLogOrdenesECommercePanelPorEstado(string interfaz, DateTime? fechaDesde, DateTime? fechaHasta, string estadoOms,
            string logReference, string dataAreaId, string estado, string integracionExterna, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = FiltroLogECommerce(fechaDesde, fechaHasta, estado, logReference, estadoOms, dataAreaId, interfaz, integracionExterna);
                var cantidades = new Dictionary<string, int>();
                using (var cmd = ctx.Comando($"SELECT l.Estado, count(*) FROM LogOrdenECommerce l WHERE {f.Where} AND l.Estado IS NOT NULL GROUP BY l.Estado", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        cantidades[r.GetString(0)] = (int)r.GetInt64(1);
                return cantidades;
            }
        }

        private static FiltroSql FiltroLogECommerce(DateTime? fechaDesde, DateTime? fechaHasta, string estado, string logReference, string estadoOms,
            string dataAreaId, string interfaz, string integracionExterna)
        {
            var f = new FiltroSql();
            f.Y(@"l.IDLogOrdenECommerce = (SELECT u.IDLogOrdenECommerce FROM LogOrdenECommerce u WHERE u.IdOrden = l.IdOrden
                ORDER BY u.LogDate DESC, u.IDLogOrdenECommerce DESC LIMIT 1)");
            if (fechaDesde.HasValue)
                f.Y("l.LogDate >= " + f.Param(fechaDesde.Value));
            if (fechaHasta.HasValue)
                f.Y("l.LogDate <= " + f.Param(fechaHasta.Value));
            foreach (var filtro in new[] { Tuple.Create("Estado", estado), Tuple.Create("IdOrden", logReference), Tuple.Create("EstadoOms", estadoOms),
                Tuple.Create("DataAreaId", dataAreaId), Tuple.Create("Interfaz", interfaz), Tuple.Create("IntegracionExterna", integracionExterna) })
                if (!string.IsNullOrWhiteSpace(filtro.Item2))
                    f.Y($"upper(trim(l.{filtro.Item1})) = {f.Param(filtro.Item2.Trim().ToUpperInvariant())}");
            return f;
        }

        /// <summary>
        /// Processes the order of the entry again and logs the outcome as its newest entry: its
        /// invoice (the entry's, else that of the web order with its number) makes it FACTURADA, or
        /// A_FACTURAR while suspended; without an invoice, or with a cancelled one, it stays an
        /// INCIDENCIA. An order already invoiced is refused.
        /// </summary>
        public RespuestaReprocesoECommerce ReprocesarLogOrdenECommerce(LogOrdenECommerce logOrden, QueryHelper queryHelper = null)
        {
            if (logOrden == null || string.IsNullOrWhiteSpace(logOrden.IdOrden))
                throw new BusinessException("No hay registro de la orden para reprocesar.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                return ctx.EnTransaccion(() =>
                {
                    long idUltima;
                    string estadoActual;
                    long? idDocumento;
                    using (var cmd = ctx.Comando(@"SELECT IDLogOrdenECommerce, Estado, IdDocumento FROM LogOrdenECommerce WHERE IdOrden = @idOrden
                        ORDER BY LogDate DESC, IDLogOrdenECommerce DESC LIMIT 1", new { idOrden = logOrden.IdOrden }))
                    using (var r = cmd.ExecuteReader())
                    {
                        if (!r.Read())
                            throw new BusinessException($"No hay registro de la orden {logOrden.IdOrden}.");
                        idUltima = r.GetInt64(0);
                        estadoActual = r.IsDBNull(1) ? null : r.GetString(1);
                        idDocumento = r.IsDBNull(2) ? (long?)null : r.GetInt64(2);
                    }
                    if (estadoActual == EstadoECommerceFacturada)
                        throw new BusinessException($"La orden {logOrden.IdOrden} ya está facturada.");

                    string estadoOms = null;
                    using (var cmd = ctx.Comando("SELECT Estado, BillID FROM OrdenWeb WHERE upper(trim(NroOrdenWeb)) = @nro ORDER BY IDOrdenWeb DESC LIMIT 1",
                        new { nro = logOrden.IdOrden.Trim().ToUpperInvariant() }))
                    using (var r = cmd.ExecuteReader())
                        if (r.Read())
                        {
                            estadoOms = ((OrdenWebEstado)r.GetInt64(0)).ToString();
                            if (!ExisteFactura(ctx, idDocumento) && !r.IsDBNull(1))
                                idDocumento = r.GetInt64(1);
                        }
                    if (!ExisteFactura(ctx, idDocumento))
                        idDocumento = null;

                    string estado, mensaje;
                    if (!idDocumento.HasValue)
                    {
                        estado = EstadoECommerceIncidencia;
                        mensaje = "La orden no tiene factura.";
                    }
                    else if (Convert.ToInt64(ctx.Escalar("SELECT Anulada FROM Factura WHERE IDFactura = @id", new { id = idDocumento })) != 0)
                    {
                        estado = EstadoECommerceIncidencia;
                        mensaje = $"La factura {idDocumento} está anulada.";
                    }
                    else if (Convert.ToInt64(ctx.Escalar("SELECT Suspendida FROM Factura WHERE IDFactura = @id", new { id = idDocumento })) != 0)
                    {
                        estado = EstadoECommerceAFacturar;
                        mensaje = $"La factura {idDocumento} está pronta para facturar.";
                    }
                    else
                    {
                        estado = EstadoECommerceFacturada;
                        mensaje = $"La orden quedó facturada con la factura {idDocumento}.";
                    }

                    ctx.Ejecutar(@"INSERT INTO LogOrdenECommerce (IdOrden, IdDocumento, LogDate, Estado, EstadoOms, Interfaz, IntegracionExterna, DataAreaId, WebOrigen, Alias, Etiqueta, Mensaje)
                        SELECT IdOrden, @idDocumento, @ahora, @estado, coalesce(@estadoOms, EstadoOms), Interfaz, IntegracionExterna, DataAreaId, WebOrigen, Alias, Etiqueta, @mensaje
                        FROM LogOrdenECommerce WHERE IDLogOrdenECommerce = @idUltima",
                        new { idDocumento, ahora = DateTime.Now, estado, estadoOms, mensaje, idUltima });
                    return new RespuestaReprocesoECommerce { status = estado, mensaje = mensaje };
                });
            }
        }

        private static bool ExisteFactura(Contexto ctx, long? idFactura)
        {
            return idFactura.HasValue && Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM Factura WHERE IDFactura = @id", new { id = idFactura })) > 0;
        }

        #endregion

        #region Invoices of the panel

        /// <summary>Replaces the notes of the invoice.</summary>
        public void ModificarObservacionesFactura(EntityID<Factura> factura, string observaciones, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                if (ctx.Ejecutar("UPDATE Factura SET Observaciones = @observaciones WHERE IDFactura = @id", new { observaciones, id = factura.ID }) == 0)
                    throw new BusinessException($"No existe la factura {factura.ID}.");
        }

        /// <summary>
        /// Gives a suspended invoice the tax data of its buyer: the kind of tax number (as the
        /// company names it), the number, which is required, the company name and the address. A
        /// finished invoice keeps its data.
        /// </summary>
        public void ActualizarRUTFactura(EntityID<Factura> factura, string tipoRegistro, string numeroRegistro, string razonSocial, string direccion, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var suspendida = ctx.Escalar("SELECT Suspendida FROM Factura WHERE IDFactura = @id", new { id = factura.ID });
                if (suspendida == null)
                    throw new BusinessException($"No existe la factura {factura.ID}.");
                if (Convert.ToInt64(suspendida) == 0)
                    throw new BusinessException("No se pueden modificar los datos impositivos de una factura finalizada.");
                if (string.IsNullOrWhiteSpace(numeroRegistro))
                    throw new BusinessException($"Debe indicar el {tipoRegistro ?? "número de registro impositivo"}.");
                ctx.Ejecutar(@"UPDATE Factura SET TipoRegistroImpositivo = @tipoRegistro, NumeroRegistroImpositivo = @numero, RazonSocial = @razonSocial,
                    DireccionImpositiva = @direccion WHERE IDFactura = @id",
                    new { tipoRegistro, numero = numeroRegistro.Trim(), razonSocial = razonSocial?.Trim(), direccion = direccion?.Trim(), id = factura.ID });
            }
        }

        /// <summary>The document type of the web sales' invoices (parameter TIPO_DOCUMENTO_FACTURA_WEB).</summary>
        public EntityID<TipoDocumento> GetTipoDocumentoWeb(QueryHelper queryHelper = null)
        {
            var id = ValorParametroSesion(ParametrosCodes.TIPO_DOCUMENTO_FACTURA_WEB, "el tipo de documento de las facturas web");
            if (!long.TryParse(id.Trim(), out var idTipo) || GetEmptyObjectByID<TipoDocumento>(idTipo, queryHelper) == null)
                throw new BusinessException($"El tipo de documento de las facturas web ({id}) no existe.");
            return new EntityID<TipoDocumento>(idTipo);
        }

        #endregion

        #region Shipping labels

        /// <summary>The client code of the company before the e-commerce services (parameter WS_CLIENT_CODE).</summary>
        public string GetWSClientCode(QueryHelper queryHelper = null)
        {
            return ValorParametroSesion(ParametrosCodes.WS_CLIENT_CODE, "el código de cliente de los servicios de e-commerce");
        }

        /// <summary>The address that gives the token to download MercadoLibre's labels (parameter URL_TOKEN_ETIQUETAS_ML).</summary>
        public string GetEtiquetasMLTokenUrl(QueryHelper queryHelper = null)
        {
            return ValorParametroSesion(ParametrosCodes.URL_TOKEN_ETIQUETAS_ML, "la dirección del token de las etiquetas de MercadoLibre");
        }

        /// <summary>
        /// Asks the collectors' API (parameter URL_API_COLECTORES) for the shipping labels of the
        /// orders (each one an object with its WebOrigen and Orden, the invoice), for the web of
        /// origin. The labels it gives are kept on the invoices' shipment and their log entries;
        /// Data holds their addresses (one per line). A refusal or a failure to reach it comes back
        /// unsuccessful with its message.
        /// </summary>
        public async Task<ApiResponseRMA<ResponseRMA>> ObtenerEtiquetasDesdeLaApiDeColectoresAsync(IEnumerable<object> listadoOrdenes, string webOrigen, QueryHelper queryHelper = null)
        {
            var url = ValorParametroSesion(ParametrosCodes.URL_API_COLECTORES, "la dirección de la API de colectores").Trim().TrimEnd('/') + "/etiquetas";
            var pedido = JsonConvert.SerializeObject(new { WebOrigen = webOrigen, Ordenes = listadoOrdenes ?? Enumerable.Empty<object>() });
            JObject respuesta;
            try
            {
                using (var cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                using (var contenido = new StringContent(pedido, Encoding.UTF8, "application/json"))
                using (var http = await cliente.PostAsync(url, contenido).ConfigureAwait(false))
                {
                    var texto = await http.Content.ReadAsStringAsync().ConfigureAwait(false);
                    respuesta = ParsearRespuesta(texto);
                    if (!http.IsSuccessStatusCode)
                        return new ApiResponseRMA<ResponseRMA>
                        {
                            Success = false,
                            Message = $"La API de colectores respondió {(int)http.StatusCode}: {(string)respuesta?["message"] ?? texto}",
                        };
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                return new ApiResponseRMA<ResponseRMA> { Success = false, Message = "No se pudo conectar con la API de colectores: " + ex.Message };
            }
            if (respuesta == null)
                return new ApiResponseRMA<ResponseRMA> { Success = false, Message = "La API de colectores no dio una respuesta válida." };

            var etiquetas = ((respuesta["data"] as JArray) ?? new JArray()).OfType<JObject>()
                .Select(x => Tuple.Create((long?)x["orden"], (string)x["etiqueta"]))
                .Where(x => x.Item1.HasValue && !string.IsNullOrWhiteSpace(x.Item2)).ToList();
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    foreach (var e in etiquetas)
                    {
                        ctx.Ejecutar("UPDATE LogOrdenECommerce SET Etiqueta = @etiqueta WHERE IdDocumento = @id", new { etiqueta = e.Item2, id = e.Item1 });
                        if (ExisteFactura(ctx, e.Item1) && ctx.Ejecutar("UPDATE EnvioVenta SET Etiquetas = @etiqueta WHERE IDFactura = @id", new { etiqueta = e.Item2, id = e.Item1 }) == 0)
                            ctx.Ejecutar("INSERT INTO EnvioVenta (IDFactura, Etiquetas) VALUES (@id, @etiqueta)", new { etiqueta = e.Item2, id = e.Item1 });
                    }
                });
            return new ApiResponseRMA<ResponseRMA>
            {
                Success = (bool?)respuesta["success"] ?? false,
                Message = (string)respuesta["message"],
                Data = new ResponseRMA { Resultado = string.Join(Environment.NewLine, etiquetas.Select(x => x.Item2)) },
            };
        }

        private static JObject ParsearRespuesta(string texto)
        {
            try
            {
                return JsonConvert.DeserializeObject(texto) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>The value of the parameter for the session's branch (or company); a BusinessException naming it when it is not set.</summary>
        private string ValorParametroSesion(string codigo, string descripcion)
        {
            var valor = ValorParametroSesion(codigo);
            if (string.IsNullOrWhiteSpace(valor))
                throw new BusinessException($"No está configurado {descripcion} (parámetro {codigo}).");
            return valor;
        }

        #endregion
    }
}
