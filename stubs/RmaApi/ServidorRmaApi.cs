// Stand-in for the returns (RMA) service: keeps in memory the return orders and states that it is sent and answers from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json;
using MileLio.Stubs.Comun;

namespace MileLio.Stubs.RmaApi
{
    /// <summary>
    /// Every answer is {"Success", "Message", "Data"}. Routes: GET /rmas?estado&amp;desde&amp;hasta
    /// (estado: the stage, -1 all), GET /rmas/resumen?desde&amp;hasta, GET and DELETE /rmas/{id},
    /// POST /rmas (one order opened by hand), POST /rmas/remito (one order per line of the delivery
    /// note sent; one set of orders per note), POST /rmas/{id}/finalizar, /factura, /remito-baja,
    /// /repuestos, /garantia and /estado (a state that is not final; what the repair screen
    /// records), GET /estados?soloFinales, POST /estados (IdEstado -1 creates).
    /// A new order takes the first state of stage 0, or "Ingresado" when there is none.
    /// </summary>
    public sealed class ServidorRmaApi : ServidorHttp
    {
        private static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly object _Bloqueo = new object();
        private readonly List<Estado> _Estados = new List<Estado>();
        private readonly List<Rma> _Rmas = new List<Rma>();
        private long _UltimoEstado;
        private long _UltimoRma;

        public ServidorRmaApi(int puerto)
            : base(puerto)
        {
        }

        protected override object Fallo(Exception ex)
        {
            return Error(ex.Message);
        }

        protected override void Responder(HttpListenerContext ctx)
        {
            object respuesta;
            lock (_Bloqueo)
                respuesta = Respuesta(ctx.Request);
            Json(ctx.Response, 200, respuesta);
        }

        private object Respuesta(HttpListenerRequest pedido)
        {
            var partes = pedido.Url.AbsolutePath.Trim('/').Split('/');
            var metodo = pedido.HttpMethod;
            if (partes[0] == "estados" && partes.Length == 1)
                return metodo == "GET" ? Ok(_Estados.Where(e => pedido.QueryString["soloFinales"] != "true" || e.EsFinal).OrderBy(e => e.EstadoMadre).ThenBy(e => e.Nombre).ToList())
                    : metodo == "POST" ? GuardarEstado(Leer<Estado>(pedido)) : Error("Método no admitido.");
            if (partes[0] != "rmas")
                return Error("No existe " + pedido.Url.AbsolutePath);
            if (partes.Length == 1 && metodo == "GET")
            {
                var estado = long.Parse(pedido.QueryString["estado"] ?? "-1", CultureInfo.InvariantCulture);
                return Ok(DelPeriodo(pedido).Where(r => estado < 0 || r.EstadoMadre == estado).Select(r => new
                {
                    Id = r.IdRma, r.FechaRma, Cliente = r.ClienteNombre ?? r.SucursalOrigen, Producto = r.ProdutoNombre, r.Cantidad, r.Estado
                }).ToList());
            }
            if (partes.Length == 1 && metodo == "POST")
                return Nueva(Leer<Rma>(pedido));
            if (partes.Length == 2 && partes[1] == "resumen" && metodo == "GET")
                return Ok(DelPeriodo(pedido).GroupBy(r => r.EstadoMadre).OrderBy(g => g.Key).Select(g => new { EstadoMadre = g.Key, Cantidad = g.Count() }).ToList());
            if (partes.Length == 2 && partes[1] == "remito" && metodo == "POST")
                return NuevasDesdeRemito(Leer<RemitoRecibido>(pedido));
            if (partes.Length < 2 || !long.TryParse(partes[1], out var id))
                return Error("No existe " + pedido.Url.AbsolutePath);
            var rma = _Rmas.FirstOrDefault(r => r.IdRma == id);
            if (rma == null)
                return Error($"No existe el RMA {id}.");
            if (partes.Length == 2)
            {
                if (metodo == "GET")
                    return Ok(rma);
                if (metodo == "DELETE")
                {
                    if (rma.FechaFinalizacion.HasValue)
                        return Error($"El RMA {id} está finalizado: no se elimina.");
                    _Rmas.Remove(rma);
                    return Ok(new { Resultado = id.ToString(CultureInfo.InvariantCulture) });
                }
            }
            if (partes.Length == 3 && metodo == "POST")
                switch (partes[2])
                {
                    case "finalizar":
                        return Finalizar(rma, Leer<Finalizacion>(pedido));
                    case "factura":
                        rma.IdFactura = Leer<Asociacion>(pedido).IdFactura;
                        return Ok(new { Resultado = rma.IdFactura?.ToString(CultureInfo.InvariantCulture) });
                    case "remito-baja":
                        if (rma.IdRemitoBaja.HasValue)
                            return Error($"El RMA {id} ya tiene su remito de baja {rma.IdRemitoBaja}.");
                        rma.IdRemitoBaja = Leer<Asociacion>(pedido).IdRemito;
                        return Ok(new { Resultado = rma.IdRemitoBaja?.ToString(CultureInfo.InvariantCulture) });
                    case "repuestos":
                        var repuesto = Leer<Repuesto>(pedido);
                        if (repuesto.IdSkuEmpresa <= 0 || repuesto.Cantidad <= 0)
                            return Error("El repuesto necesita artículo y cantidad.");
                        rma.RmaSkuRepuesto.Add(repuesto);
                        rma.PresupuestoImporte = rma.RmaSkuRepuesto.Sum(x => x.PrecioTotal);
                        rma.PresupuestoMonedaSimbolo = repuesto.MonedaSimbolo;
                        return Ok(new { Resultado = rma.RmaSkuRepuesto.Count.ToString(CultureInfo.InvariantCulture) });
                    case "garantia":
                        rma.EsGarantia = Leer<Garantia>(pedido).EsGarantia;
                        return Ok(new { Resultado = rma.EsGarantia?.ToString() });
                    case "estado":
                        return CambiarEstado(rma, Leer<CambioEstado>(pedido));
                }
            return Error("No existe " + pedido.Url.AbsolutePath);
        }

        private IEnumerable<Rma> DelPeriodo(HttpListenerRequest pedido)
        {
            var desde = Fecha(pedido.QueryString["desde"]) ?? DateTime.MinValue;
            var hasta = Fecha(pedido.QueryString["hasta"]) ?? DateTime.MaxValue.Date;
            return _Rmas.Where(r => r.FechaRma.Date >= desde && r.FechaRma.Date <= hasta).OrderBy(r => r.IdRma);
        }

        private static DateTime? Fecha(string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? (DateTime?)null : DateTime.ParseExact(texto, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private object GuardarEstado(Estado estado)
        {
            if (string.IsNullOrWhiteSpace(estado.Nombre))
                return Error("El estado necesita nombre.");
            if (_Estados.Any(e => e.IdEstado != estado.IdEstado && string.Equals(e.Nombre, estado.Nombre, StringComparison.OrdinalIgnoreCase)))
                return Error($"Ya existe el estado {estado.Nombre}.");
            if (estado.IdEstado <= 0)
            {
                estado.IdEstado = estado.Id = ++_UltimoEstado;
                _Estados.Add(estado);
            }
            else
            {
                var actual = _Estados.FirstOrDefault(e => e.IdEstado == estado.IdEstado);
                if (actual == null)
                    return Error($"No existe el estado {estado.IdEstado}.");
                actual.Nombre = estado.Nombre;
                actual.Color = estado.Color;
                actual.EstadoMadre = estado.EstadoMadre;
                actual.PtajeProceso = estado.PtajeProceso;
                actual.EsFinal = estado.EsFinal;
                foreach (var r in _Rmas.Where(r => r.IdEstado == actual.IdEstado))
                {
                    r.Estado = actual.Nombre;
                    r.EstadoMadre = actual.EstadoMadre;
                }
            }
            return Ok(new { Resultado = estado.IdEstado.ToString(CultureInfo.InvariantCulture) });
        }

        private object NuevasDesdeRemito(RemitoRecibido remito)
        {
            if (remito.Lineas == null || remito.Lineas.Count == 0)
                return Error("El remito no tiene artículos.");
            if (_Rmas.Any(r => r.IdRemito == remito.IdRemito))
                return Error($"El remito {remito.IdRemito} ya tiene RMA.");
            var inicial = _Estados.Where(e => e.EstadoMadre == 0 && !e.EsFinal).OrderBy(e => e.IdEstado).FirstOrDefault();
            var ids = new List<long>();
            foreach (var linea in remito.Lineas)
            {
                var rma = new Rma
                {
                    IdRma = ++_UltimoRma, FechaRma = remito.Fecha, IdRemito = remito.IdRemito, IdCliente = remito.IdCliente,
                    ClienteNombre = remito.ClienteNombre, ClienteCedula = remito.ClienteCedula, ClienteTelefono = remito.ClienteTelefono, ClienteCelular = remito.ClienteCelular,
                    ClienteEmail = remito.ClienteEmail, SucursalOrigen = remito.SucursalOrigen, SucursalOrigenCodigo = remito.SucursalOrigenCodigo,
                    IdSkuEmpresa = linea.IdSkuEmpresa, ProdutoNombre = linea.ProductoNombre, ProductoCodigo = linea.ProductoCodigo, Presentacion = linea.Presentacion,
                    Cantidad = linea.Cantidad, IdEstado = inicial?.IdEstado, Estado = inicial?.Nombre ?? "Ingresado", EstadoMadre = 0
                };
                _Rmas.Add(rma);
                ids.Add(rma.IdRma);
            }
            return Ok(new { Resultado = string.Join(",", ids) });
        }

        private object Nueva(Rma rma)
        {
            if (rma.IdSkuEmpresa <= 0 || rma.Cantidad <= 0)
                return Error("El RMA necesita artículo y cantidad.");
            if (!rma.IdCliente.HasValue && string.IsNullOrWhiteSpace(rma.SucursalOrigen))
                return Error("El RMA necesita cliente o sucursal de origen.");
            var inicial = _Estados.Where(e => e.EstadoMadre == 0 && !e.EsFinal).OrderBy(e => e.IdEstado).FirstOrDefault();
            rma.IdRma = ++_UltimoRma;
            rma.IdRemito = 0;
            rma.IdEstado = inicial?.IdEstado;
            rma.Estado = inicial?.Nombre ?? "Ingresado";
            rma.EstadoMadre = 0;
            rma.RmaSkuRepuesto = new List<Repuesto>();
            rma.PresupuestoImporte = null;
            rma.IdFactura = null;
            rma.IdRemitoBaja = null;
            rma.FechaFinalizacion = null;
            rma.ObservacionesFinalizacion = null;
            _Rmas.Add(rma);
            return Ok(new { Resultado = rma.IdRma.ToString(CultureInfo.InvariantCulture) });
        }

        private object CambiarEstado(Rma rma, CambioEstado cambio)
        {
            if (rma.FechaFinalizacion.HasValue)
                return Error($"El RMA {rma.IdRma} está finalizado.");
            var estado = _Estados.FirstOrDefault(e => e.IdEstado == cambio.IdEstado);
            if (estado == null)
                return Error($"No existe el estado {cambio.IdEstado}.");
            if (estado.EsFinal)
                return Error("Un estado final se da al finalizar el RMA.");
            rma.IdEstado = estado.IdEstado;
            rma.Estado = estado.Nombre;
            rma.EstadoMadre = estado.EstadoMadre;
            return Ok(new { Resultado = estado.IdEstado.ToString(CultureInfo.InvariantCulture) });
        }

        private object Finalizar(Rma rma, Finalizacion fin)
        {
            if (rma.FechaFinalizacion.HasValue)
                return Error($"El RMA {rma.IdRma} ya está finalizado.");
            var estado = _Estados.FirstOrDefault(e => e.IdEstado == fin.IdEstado);
            if (estado == null || !estado.EsFinal)
                return Error("El estado no es final.");
            rma.IdEstado = estado.IdEstado;
            rma.Estado = estado.Nombre;
            rma.EstadoMadre = estado.EstadoMadre;
            rma.FechaFinalizacion = fin.Fecha;
            rma.ObservacionesFinalizacion = fin.Observaciones;
            return Ok(new { Resultado = rma.IdRma.ToString(CultureInfo.InvariantCulture) });
        }

        private static T Leer<T>(HttpListenerRequest pedido)
        {
            return JsonSerializer.Deserialize<T>(LeerCuerpo(pedido), Opciones);
        }

        private static object Ok(object datos)
        {
            return new { Success = true, Message = "", Data = datos };
        }

        private static object Error(string mensaje)
        {
            return new { Success = false, Message = mensaje, Data = (object)null };
        }

        private class Estado
        {
            public long IdEstado { get; set; }
            public long Id { get; set; }
            public string Nombre { get; set; }
            public string Color { get; set; }
            public int EstadoMadre { get; set; }
            public int PtajeProceso { get; set; }
            public bool EsFinal { get; set; }
        }

        private class Repuesto
        {
            public long IdSkuEmpresa { get; set; }
            public double Cantidad { get; set; }
            public decimal PrecioTotal { get; set; }
            public string MonedaSimbolo { get; set; }
        }

        private class Rma
        {
            public long IdRma { get; set; }
            public DateTime FechaRma { get; set; }
            public long IdRemito { get; set; }
            public long? IdCliente { get; set; }
            public bool? EsGarantia { get; set; }
            public string ClienteCedula { get; set; }
            public string ClienteNombre { get; set; }
            public string ClienteTelefono { get; set; }
            public string ClienteCelular { get; set; }
            public string ClienteEmail { get; set; }
            public string SucursalOrigen { get; set; }
            public string SucursalOrigenCodigo { get; set; }
            public string SucursalTelefono { get; set; }
            public long IdSkuEmpresa { get; set; }
            public string ProdutoNombre { get; set; }
            public string ProductoCodigo { get; set; }
            public string Presentacion { get; set; }
            public string NotaFalla { get; set; }
            public int Cantidad { get; set; }
            public decimal? PresupuestoImporte { get; set; }
            public string PresupuestoMonedaSimbolo { get; set; }
            public long? IdEstado { get; set; }
            public string Estado { get; set; }
            public int EstadoMadre { get; set; }
            public List<Repuesto> RmaSkuRepuesto { get; set; } = new List<Repuesto>();
            public long? IdFactura { get; set; }
            public long? IdRemitoBaja { get; set; }
            public DateTime? FechaFinalizacion { get; set; }
            public string ObservacionesFinalizacion { get; set; }
        }

        private class LineaRemito
        {
            public long IdSkuEmpresa { get; set; }
            public string ProductoNombre { get; set; }
            public string ProductoCodigo { get; set; }
            public string Presentacion { get; set; }
            public int Cantidad { get; set; }
        }

        private class RemitoRecibido
        {
            public long IdRemito { get; set; }
            public DateTime Fecha { get; set; }
            public long? IdCliente { get; set; }
            public string ClienteNombre { get; set; }
            public string ClienteCedula { get; set; }
            public string ClienteTelefono { get; set; }
            public string ClienteCelular { get; set; }
            public string ClienteEmail { get; set; }
            public string SucursalOrigen { get; set; }
            public string SucursalOrigenCodigo { get; set; }
            public List<LineaRemito> Lineas { get; set; }
        }

        private class Finalizacion
        {
            public long IdEstado { get; set; }
            public string Observaciones { get; set; }
            public DateTime Fecha { get; set; }
        }

        private class Asociacion
        {
            public long? IdFactura { get; set; }
            public long? IdRemito { get; set; }
        }

        private class Garantia
        {
            public bool? EsGarantia { get; set; }
        }

        private class CambioEstado
        {
            public long IdEstado { get; set; }
        }
    }
}
