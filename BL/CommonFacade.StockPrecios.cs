using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Server.BL.Model.ReportsDTO;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Prices, costs, exchange rates and sales for the stock screens. A price list gives each SKU a
    /// price from a date on (the latest one that started is the current one); when the list's
    /// prices include VAT the price without it is taken off with the rate of the product's tax
    /// (a percentage). Costs are the prices of the cost lists (TipoListaPrecios.PRECIO_COSTO).
    /// </summary>
    public partial class CommonFacade
    {
        /// <summary>Which sales GetVentasPorArticulo reports.</summary>
        public enum TipoReporteVentas
        {
            /// <summary>The units sold in the period, by SKU and branch.</summary>
            SoloPeriodo,
            /// <summary>Every sale up to the end of the period, by SKU, branch, saldo, sale price and cost.</summary>
            Historico,
            /// <summary>As SoloPeriodo, leaving out the invoices with a delivery plan.</summary>
            TodosSinPlanDeEntrega,
        }

        /// <summary>
        /// The price lists whose code or name holds the text (all when it is null), and whose name
        /// holds the name; the inactive ones too with incluirInactivas.
        /// </summary>
        public List<ListaPrecioSelectionData> GetListasPreciosByFilters(string codigo = null, string nombre = null, bool incluirInactivas = false, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            if (!string.IsNullOrWhiteSpace(codigo))
            {
                var c = f.Contiene(codigo);
                f.Y($"Codigo LIKE {c} ESCAPE '\\' OR Nombre LIKE {c} ESCAPE '\\'");
            }
            LectorFilas.YContiene(f, "Nombre", nombre);
            f.YSi(!incluirInactivas, "Activa = 1");
            return GetObjects<ListaPrecio>(f.Where, f.Parametros, queryHelper, false, true)
                .Select(x => (ListaPrecioSelectionData)new ListaPrecioSelectionData().CreateSelectionDataFromEntity(x))
                .ToList();
        }

        /// <summary>
        /// The first of the branch's current price lists (assigned to it from a date that started
        /// and not ended, and active), in their order; null when it has none.
        /// </summary>
        public ListaPrecioSucursal GetPrimeraListaPrecioSucursalVigente(EntityID<Sucursal> sucursal, QueryHelper queryHelper = null)
        {
            return ListasSucursalVigentes(sucursal.ID, queryHelper).FirstOrDefault();
        }

        /// <summary>
        /// The current price of each SKU in each list (0 when the list has none for it); when no
        /// list is given, one row per SKU with no price, so that the rows still carry the SKUs.
        /// </summary>
        public List<SKUPrecioEdit> GetPreciosSKU(List<SKUEmpresaSelectionData> skus, List<EntityID<ListaPrecio>> listasPrecio, QueryHelper queryHelper = null)
        {
            skus = skus ?? new List<SKUEmpresaSelectionData>();
            if (listasPrecio == null || listasPrecio.Count == 0)
                return skus.Select(x => new SKUPrecioEdit { IDSKUEmpresa = x.ID, SKU = x }).ToList();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var listas = ctx.PorIDs(typeof(ListaPrecio), listasPrecio.Select(x => x.ID)).Values.Cast<ListaPrecio>().ToList();
                ctx.Incluir(listas, new[] { new[] { "Moneda" } }, false);
                var precios = PreciosVigentes(ctx, skus.Select(x => x.ID).ToList(), listas);
                return skus.SelectMany(s => listas.Select(l =>
                {
                    var precio = precios.GetValue(Tuple.Create(s.ID, l.ID)) ?? Tuple.Create(0m, 0m);
                    return new SKUPrecioEdit
                    {
                        IDSKUEmpresa = s.ID,
                        IDListaPrecio = l.ID,
                        ListaPrecio = l.Nombre,
                        SimboloMoneda = l.Moneda?.Simbolo,
                        Precio = precio.Item1,
                        PrecioIVAInc = precio.Item2,
                        SKU = s,
                    };
                })).ToList();
            }
        }

        /// <summary>The current price of each SKU in each of the branch's current lists.</summary>
        public List<SKUPrecioEdit> GetPreciosSKU(List<SKUEmpresaSelectionData> skus, long idSucursal, QueryHelper QHelper = null)
        {
            var listas = ListasSucursalVigentes(idSucursal, QHelper).Where(x => x.ListaPrecio != null).Select(x => x.ListaPrecio.GetEntityID()).ToList();
            return listas.Count == 0 ? new List<SKUPrecioEdit>() : GetPreciosSKU(skus, listas, QHelper);
        }

        /// <summary>
        /// The current cost of each SKU that has one (the latest of the company's cost lists), with
        /// the currency's symbol; with enMonedaLocal converted to the local currency.
        /// </summary>
        public Dictionary<long, Tuple<EntityID<SKUEmpresa>, decimal, string>> GetCostosSKUs(IEnumerable<long> idsSKUsEmpresa, bool enMonedaLocal, QueryHelper queryHelper = null)
        {
            var resultado = new Dictionary<long, Tuple<EntityID<SKUEmpresa>, decimal, string>>();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var ids = (idsSKUsEmpresa ?? Enumerable.Empty<long>()).ToList();
                f.Y($"p.IDSKUEmpresa IN ({f.Lista(ids)})");
                f.Y("l.TipoListaPrecios = " + f.Param(TipoListaPrecios.PRECIO_COSTO)).Y("l.Activa = 1");
                f.Y("p.FechaDesde IS NULL OR p.FechaDesde <= " + f.Param(DateTime.Now));
                var costos = new Dictionary<long, Tuple<decimal, long?>>();
                using (var cmd = ctx.Comando($@"SELECT p.IDSKUEmpresa, p.Precio, l.IDMoneda FROM PrecioSKU p JOIN ListaPrecio l ON l.IDListaPrecio = p.IDListaPrecio
                    WHERE {f.Where} ORDER BY p.IDSKUEmpresa, coalesce(p.FechaDesde, ''), p.IDPrecioSKU", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        costos[r.GetInt64(0)] = Tuple.Create((decimal)r.GetDouble(1), r.IsDBNull(2) ? (long?)null : r.GetInt64(2));
                var local = enMonedaLocal ? GetMonedaLocal(queryHelper) : null;
                var monedas = ctx.PorIDs(typeof(Moneda), costos.Values.Where(x => x.Item2.HasValue).Select(x => x.Item2.Value));
                foreach (var c in costos)
                {
                    var costo = c.Value.Item1;
                    var moneda = c.Value.Item2.HasValue ? (Moneda)monedas.GetValue(c.Value.Item2.Value) : null;
                    if (local != null && moneda != null)
                    {
                        costo = Convertir(ctx, costo, moneda.ID, local.ID);
                        moneda = local;
                    }
                    resultado[c.Key] = Tuple.Create(new EntityID<SKUEmpresa>(c.Key), costo, moneda?.Simbolo);
                }
            }
            return resultado;
        }

        /// <summary>
        /// Converts each amount (amount, its currency, the target currency) at the interbank rate
        /// of today, by the same key.
        /// </summary>
        public Dictionary<string, decimal> ConvertListPrecioCotizInterbancaria(Dictionary<string, Tuple<decimal, long, long>> montos, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return (montos ?? new Dictionary<string, Tuple<decimal, long, long>>())
                    .ToDictionary(x => x.Key, x => Convertir(ctx, x.Value.Item1, x.Value.Item2, x.Value.Item3));
        }

        /// <summary>The amount in the currency <paramref name="monedaOrigen"/> converted to <paramref name="monedaDestino"/> at today's interbank rate.</summary>
        public decimal GetPrecioCotizacionInterbancaria(decimal monto, EntityID<Moneda> monedaOrigen, EntityID<Moneda> monedaDestino, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return Convertir(ctx, monto, monedaOrigen.ID, monedaDestino.ID);
        }

        /// <summary>
        /// The units of the SKUs (of all, when null) sold in the branches (sales less returns of
        /// the invoices not cancelled), as the kind of report asks; a date left empty does not limit
        /// the period.
        /// </summary>
        public List<RptVentasPorArticulo> GetVentasPorArticulo(List<SKUEmpresaSelectionData> skus, List<long> idsSucursales, DateTime? fechaDesde, DateTime? fechaHasta,
            TipoReporteVentas tipo, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                f.Y("f.Anulada = 0");
                f.Y($"f.IDSucursal IN ({f.Lista(idsSucursales ?? new List<long>())})");
                if (skus != null)
                    f.Y($"fl.IDSKUEmpresa IN ({f.Lista(skus.Select(x => x.ID))})");
                if (tipo != TipoReporteVentas.Historico && fechaDesde.HasValue)
                    f.Y("f.Fecha >= " + f.Param(fechaDesde.Value));
                if (fechaHasta.HasValue)
                    f.Y("f.Fecha <= " + f.Param(fechaHasta.Value));
                f.YSi(tipo == TipoReporteVentas.TodosSinPlanDeEntrega, "f.ConPlanDeEntrega = 0");
                var historico = tipo == TipoReporteVentas.Historico;
                var grupo = historico ? "fl.IDSKUEmpresa, f.IDSucursal, se.EsSaldo, fl.PrecioUnitario, fl.Costo, m.Simbolo" : "fl.IDSKUEmpresa, f.IDSucursal, m.Simbolo";
                var precio = historico ? "fl.PrecioUnitario" : "CASE WHEN sum(fl.Cantidad) = 0 THEN 0 ELSE sum(fl.PrecioUnitario * fl.Cantidad) / sum(fl.Cantidad) END";
                var costo = historico ? "fl.Costo" : "NULL";
                var saldo = historico ? "se.EsSaldo" : "max(se.EsSaldo)";
                var sql = $@"SELECT fl.IDSKUEmpresa, f.IDSucursal, sum(fl.Cantidad), {saldo}, {precio}, {costo}, max(f.Fecha), m.Simbolo
                    FROM FacturaLinea fl JOIN Factura f ON f.IDFactura = fl.IDFactura JOIN SKUEmpresa se ON se.IDSKUEmpresa = fl.IDSKUEmpresa
                    LEFT JOIN Moneda m ON m.IDMoneda = f.IDMoneda
                    WHERE {f.Where} GROUP BY {grupo} ORDER BY fl.IDSKUEmpresa, f.IDSucursal";
                var ventas = new List<RptVentasPorArticulo>();
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        ventas.Add(new RptVentasPorArticulo
                        {
                            IDSkuEmpresa = r.GetInt64(0),
                            IDSucursal = r.GetInt64(1),
                            Unidades = r.GetDouble(2),
                            EsSaldoVenta = !r.IsDBNull(3) && r.GetInt64(3) != 0,
                            PrecioVenta = r.IsDBNull(4) ? 0 : (decimal)r.GetDouble(4),
                            CostoVenta = r.IsDBNull(5) ? (decimal?)null : (decimal)r.GetDouble(5),
                            UltimaVenta = (DateTime?)ConversorValores.Leer(r.GetValue(6), typeof(DateTime?)),
                            MonedaSimbolo = r.IsDBNull(7) ? null : r.GetString(7),
                            SKUEmpresaData = skus?.FirstOrDefault(x => x.ID == r.GetInt64(0)),
                        });
                return ventas;
            }
        }

        private List<ListaPrecioSucursal> ListasSucursalVigentes(long idSucursal, QueryHelper queryHelper)
        {
            var ahora = DateTime.Now;
            return GetObjects<ListaPrecioSucursal>(
                @"IDSucursal = @idSucursal AND (FechaDesde IS NULL OR FechaDesde <= @ahora) AND (FechaHasta IS NULL OR FechaHasta >= @ahora)
                  AND IDListaPrecio IN (SELECT IDListaPrecio FROM ListaPrecio WHERE Activa = 1)",
                new { idSucursal, ahora }, queryHelper, false, false, x => x.ListaPrecio.Moneda)
                .OrderBy(x => x.Orden).ThenBy(x => x.ID).ToList();
        }

        /// <summary>(price without VAT, price with VAT) of each (SKU, list) that has a current price.</summary>
        private static Dictionary<Tuple<long, long>, Tuple<decimal, decimal>> PreciosVigentes(Contexto ctx, List<long> idsSKU, List<ListaPrecio> listas)
        {
            var f = new FiltroSql();
            f.Y($"p.IDSKUEmpresa IN ({f.Lista(idsSKU)})").Y($"p.IDListaPrecio IN ({f.Lista(listas.Select(x => x.ID))})");
            f.Y("p.FechaDesde IS NULL OR p.FechaDesde <= " + f.Param(DateTime.Now));
            var precios = new Dictionary<Tuple<long, long>, Tuple<decimal, decimal>>();
            var sql = $@"SELECT p.IDSKUEmpresa, p.IDListaPrecio, p.Precio, l.PreciosIncluyenIVA, coalesce(i.Tasa, 0)
                FROM PrecioSKU p JOIN ListaPrecio l ON l.IDListaPrecio = p.IDListaPrecio
                JOIN SKUEmpresa se ON se.IDSKUEmpresa = p.IDSKUEmpresa JOIN ProductoEmpresa pe ON pe.IDProductoEmpresa = se.IDProductoEmpresa
                LEFT JOIN Impuesto i ON i.IDImpuesto = pe.IDImpuesto
                WHERE {f.Where} ORDER BY p.IDSKUEmpresa, p.IDListaPrecio, coalesce(p.FechaDesde, ''), p.IDPrecioSKU";
            using (var cmd = ctx.Comando(sql, f.Parametros))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var precio = (decimal)r.GetDouble(2);
                    var factor = 1 + (decimal)r.GetDouble(4) / 100;
                    var conIVA = r.GetInt64(3) != 0;
                    precios[Tuple.Create(r.GetInt64(0), r.GetInt64(1))] = conIVA
                        ? Tuple.Create(Math.Round(precio / factor, 2), precio)
                        : Tuple.Create(precio, Math.Round(precio * factor, 2));
                }
            return precios;
        }

        /// <summary>Puts in the rows their current price in the list (null when it has none).</summary>
        private static void PonerPrecios(Contexto ctx, List<SKUEmpresaSelectionData> filas, long idListaPrecio)
        {
            var lista = ctx.PorIDs(typeof(ListaPrecio), new[] { idListaPrecio }).Values.Cast<ListaPrecio>().FirstOrDefault();
            if (lista == null)
                throw new BusinessException($"No existe la lista de precios {idListaPrecio}.");
            var precios = PreciosVigentes(ctx, filas.Select(x => x.ID).ToList(), new List<ListaPrecio> { lista });
            foreach (var fila in filas)
            {
                var precio = precios.GetValue(Tuple.Create(fila.ID, idListaPrecio));
                fila.Precio = precio?.Item1;
                fila.PrecioIVAInc = precio?.Item2 ?? 0;
            }
        }

        private decimal Convertir(Contexto ctx, decimal monto, long idMonedaOrigen, long idMonedaDestino)
        {
            if (idMonedaOrigen == idMonedaDestino || monto == 0)
                return monto;
            return monto * Cotizacion(ctx, idMonedaOrigen) / Cotizacion(ctx, idMonedaDestino);
        }

        /// <summary>What one unit of the currency is worth in the local currency today.</summary>
        private decimal Cotizacion(Contexto ctx, long idMoneda)
        {
            var idLocal = Empresa == null ? null : ctx.Escalar("SELECT IDMonedaLocal FROM Empresa WHERE IDEmpresa = @id", new { id = Empresa.ID });
            if (idLocal != null && Convert.ToInt64(idLocal) == idMoneda)
                return 1;
            var valor = ctx.Escalar("SELECT Cotizacion FROM CotizacionInterbancaria WHERE IDMoneda = @idMoneda AND Fecha <= @ahora ORDER BY Fecha DESC, IDCotizacionInterbancaria DESC LIMIT 1",
                new { idMoneda, ahora = DateTime.Now });
            if (valor == null)
                throw new BusinessException($"No hay cotización interbancaria de la moneda {idMoneda}.");
            return (decimal)Convert.ToDouble(valor);
        }
    }
}
