/*
 * Answers stock questions and records stock changes for warehouses. Stock totals come from
 * LeerStock, which runs one grouped SQL query per kind of quantity (units moved, reserved, in
 * transit, under audit, ordered). It collects them by (SKU, warehouse) into StockDeposito
 * accumulators. Fila then turns them into ConsultaStock rows, and the branch queries first fold
 * warehouses into their branch through the map that DepositosDe builds. The change methods (packs,
 * inventory regularisation, partial purchase deliveries) check their preconditions before opening
 * ctx.EnTransaccion. Inside it they write MovimientoStock rows through RegistrarMovimiento,
 * together with any update that marks the document as done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Stock: every change is a row of MovimientoStock (units of a SKU in a warehouse and
    /// location, negative when they leave), so the units in a warehouse at a date are the sum of
    /// its moves up to then. Beside them a query reports the units that pending delivery notes
    /// reserve in their origin, those on their way to their destination (notes confirmed, prepared
    /// or sent), those under audit (reception differences not resolved) and those that open orders
    /// ask for their destination.
    /// </summary>
    public partial class CommonFacade
    {
        /// <summary>
        /// Accumulator for the five quantities of one SKU in one warehouse, or in one branch once
        /// summed. A new instance is all zeros, which the queries use as the stock of a SKU with no
        /// rows.
        /// </summary>
        private class StockDeposito
        {
            public double Deposito;
            public double Reservado;
            public double Transito;
            public double Auditoria;
            public double Pedido;

            /// <summary>
            /// Adds another accumulator field by field; the branch totals are built by summing each
            /// of the branch's warehouses into one fresh instance.
            /// </summary>
            public void Sumar(StockDeposito otro)
            {
                Deposito += otro.Deposito;
                Reservado += otro.Reservado;
                Transito += otro.Transito;
                Auditoria += otro.Auditoria;
                Pedido += otro.Pedido;
            }
        }

        #region Stock queries

        /// <summary>
        /// The stock of the SKUs in the warehouse (of every SKU with something there when skus is
        /// null); without incluirReservado nothing counts as reserved. With withIncompletos every
        /// SKU asked gets a row, else only those with some quantity. Each row carries the SKU's row
        /// that was passed in.
        /// </summary>
        public List<ConsultaStock> GetConsultaStockSKUEmpresaEnDeposito(List<SKUEmpresaSelectionData> skus, long idDeposito, bool incluirReservado, bool withIncompletos = true, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // The warehouse is loaded first so an unknown ID fails with a business error
                // before any stock query runs; its IDSucursal is what fills the rows' branch.
                var deposito = ctx.PorIDs(typeof(Deposito), new[] { idDeposito }).Values.Cast<Deposito>().FirstOrDefault()
                    ?? throw new BusinessException($"No existe el depósito {idDeposito}.");
                // Date is null and soloDeposito is false, so every kind of quantity is read, up to
                // the present.
                var stock = LeerStock(ctx, skus?.Select(x => x.ID).ToList(), new List<long> { idDeposito }, null, false);
                var filas = new List<ConsultaStock>();
                // With a SKU list the rows follow its order with duplicates dropped; with none,
                // the SKUs found in the stock keys are used in ascending ID order.
                foreach (var id in IDsConsultados(skus, stock.Keys.Select(k => k.Item1)))
                {
                    // s stays null when none of LeerStock's queries returned a row for this SKU
                    // and warehouse.
                    stock.TryGetValue(Tuple.Create(id, idDeposito), out var s);
                    // A SKU with no rows at all is skipped unless withIncompletos; with it the SKU
                    // gets a row of zeros.
                    if (s == null && !withIncompletos)
                        continue;
                    // Transit is never added here, so the theoretical stock is the units in the
                    // warehouse less the reserved ones (or just the units, when reserved is left
                    // out).
                    filas.Add(Fila(id, skus, deposito.IDSucursal, null, idDeposito, deposito, s ?? new StockDeposito(), incluirReservado, false));
                }
                return filas;
            }
        }

        /// <summary>The stock of one SKU in the warehouse (zeros when it has none there).</summary>
        public ConsultaStock GetConsultaStockSKUEmpresaEnDeposito(SKUEmpresa sku, long idDeposito, bool incluirReservado, QueryHelper queryHelper = null)
        {
            // Single holds because the list has one SKU and withIncompletos is true, so exactly
            // one row comes back even when the warehouse has nothing of it.
            var fila = GetConsultaStockSKUEmpresaEnDeposito(new List<SKUEmpresaSelectionData> { DatoSKU(sku) }, idDeposito, incluirReservado, true, queryHelper).Single();
            return fila;
        }

        /// <summary>
        /// The stock of the SKUs (of every SKU with something there when skus is null) in each
        /// branch: the sum of its warehouses (only those given, when idsDepositos is set). With
        /// incluirTransito the units on their way count in the theoretical stock. With aFecha only
        /// the units at that date are reported; soloConStock leaves out the rows that are all zero.
        /// </summary>
        public List<ConsultaStock> GetConsultaStockSKUsEmpresa(List<SKUEmpresaSelectionData> skus, List<long> idsSucursales, bool incluirTransito = true,
            List<long> idsDepositos = null, DateTime? fecha = null, bool soloConStock = false, bool aFecha = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Maps each warehouse of the branches to its branch; only these warehouses are
                // read, so every stock key below has an entry here.
                var depositos = DepositosDe(ctx, idsSucursales, idsDepositos);
                // With aFecha the date defaults to now and soloDeposito is set, so only the units
                // from moves up to that date are read and the reserved, transit, audit and order
                // quantities stay zero.
                var stock = LeerStock(ctx, skus?.Select(x => x.ID).ToList(), depositos.Keys.ToList(), aFecha ? fecha ?? DateTime.Now : (DateTime?)null, aFecha);
                // Branch entities for the rows; a null branch list gives no branches and so no
                // rows.
                var sucursales = ctx.PorIDs(typeof(Sucursal), idsSucursales ?? new List<long>());
                var filas = new List<ConsultaStock>();
                // Distinct keeps a branch given twice from producing duplicate rows.
                foreach (var idSucursal in (idsSucursales ?? new List<long>()).Distinct())
                {
                    // Keeps the stock entries whose warehouse belongs to this branch and sums them
                    // per SKU. For example, a SKU with 4 units in one warehouse and 6 in another
                    // gives 10 in the branch.
                    var deSucursal = stock.Where(x => depositos[x.Key.Item2] == idSucursal).GroupBy(x => x.Key.Item1)
                        .ToDictionary(g => g.Key, g =>
                        {
                            var total = new StockDeposito();
                            foreach (var s in g)
                                total.Sumar(s.Value);
                            return total;
                        });
                    // When SKUs were given each of them gets a row even with no stock in the
                    // branch; otherwise only those with entries in this branch do.
                    foreach (var id in IDsConsultados(skus, deSucursal.Keys))
                    {
                        // Reserved is always included here. With transit, 10 units, 3 reserved and
                        // 4 in transit give a theoretical 10 − 3 + 4 = 11; without transit, 7.
                        var fila = Fila(id, skus, idSucursal, (Sucursal)sucursales.GetValue(idSucursal), null, null, deSucursal.GetValue(id) ?? new StockDeposito(), true, incluirTransito);
                        // AreAllZero decides which rows soloConStock drops.
                        if (!soloConStock || !fila.AreAllZero())
                            filas.Add(fila);
                    }
                }
                return filas;
            }
        }

        /// <summary>The stock in each branch of every SKU of the products.</summary>
        public List<ConsultaStock> GetConsultaStockSKUsEmpresa(List<long> idsProductos, List<long> idsSucursales, bool incluirTransito, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                // Finds the company SKUs of the products by joining through SKU; a null product
                // list is turned into an empty one.
                var ids = IDsDe(ctx, $"SELECT se.IDSKUEmpresa FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU WHERE s.IDProducto IN ({f.Lista(idsProductos ?? new List<long>())})", f.Parametros);
                // The selection data built here hold only the ID, which is all the branch query
                // needs to pick the SKUs.
                var skus = ids.Select(id => new SKUEmpresaSelectionData { ID = id }).ToList();
                var filas = GetConsultaStockSKUsEmpresa(skus, idsSucursales, incluirTransito, queryHelper: queryHelper);
                // Those rows point at the ID-only selection data, so the reference is cleared
                // rather than handed back half filled.
                filas.ForEach(x => x.SKUEmpresaData = null);
                return filas;
            }
        }

        /// <summary>
        /// The stock of one SKU in the branch, or in one of its warehouses; with incluirReservado
        /// the units that pending notes reserve are reported and taken from the theoretical stock.
        /// </summary>
        public ConsultaStock GetConsultaStockSKUEmpresa(SKUEmpresa sku, long idSucursal, bool incluirTransito, long? idDeposito, bool incluirReservado = false)
        {
            // Converts the entity to selection data and delegates to the overload below.
            return GetConsultaStockSKUEmpresa(DatoSKU(sku), idSucursal, incluirTransito, idDeposito, incluirReservado);
        }

        public ConsultaStock GetConsultaStockSKUEmpresa(SKUEmpresaSelectionData sku, long idSucursal, bool incluirTransito, long? idDeposito, bool incluirReservado = false)
        {
            // One SKU and one branch give exactly one row, so Single holds. A given warehouse
            // narrows the branch's warehouses to that one; it is applied together with the branch
            // filter, so a warehouse of another branch leaves no warehouses.
            var fila = GetConsultaStockSKUsEmpresa(new List<SKUEmpresaSelectionData> { sku }, new List<long> { idSucursal }, incluirTransito,
                idDeposito.HasValue ? new List<long> { idDeposito.Value } : null).Single();
            // The branch query always takes reserved units off the theoretical stock, so without
            // incluirReservado they are added back. For example, 10 units with 3 reserved give 7,
            // and this restores 10 with 0 reserved.
            if (!incluirReservado)
            {
                fila.CantDisponibleTeorica += fila.CantReservada;
                fila.CantReservada = 0;
            }
            return fila;
        }

        /// <summary>The units of the SKUs (of every SKU that had some, when skus is null) in the warehouse at the date.</summary>
        public List<ConsultaStock> GetStockRealAFecha(List<SKUEmpresaSelectionData> skus, EntityID<Deposito> deposito, DateTime fecha, bool soloConStock, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Fails with a business error when the warehouse does not exist, before any stock
                // is read.
                var dep = ctx.PorIDs(typeof(Deposito), new[] { deposito.ID }).Values.Cast<Deposito>().FirstOrDefault()
                    ?? throw new BusinessException($"No existe el depósito {deposito.ID}.");
                // Only the units from moves dated up to fecha are read; the other quantities stay
                // zero.
                var stock = LeerStock(ctx, skus?.Select(x => x.ID).ToList(), new List<long> { dep.ID }, fecha, true);
                // Reserved and transit are both off, so each row's theoretical stock equals its
                // units at the date; soloConStock keeps only rows whose units are not zero.
                return IDsConsultados(skus, stock.Keys.Select(k => k.Item1))
                    .Select(id => Fila(id, skus, dep.IDSucursal, null, dep.ID, dep, stock.GetValue(Tuple.Create(id, dep.ID)) ?? new StockDeposito(), false, false))
                    .Where(x => !soloConStock || x.CantDeposito != 0)
                    .ToList();
            }
        }

        /// <summary>
        /// The stock in each of the branches (all but the session's when none are given) of every
        /// SKU of the products, by SKU. With publicados only products enabled for sale count; with
        /// disponiblesParaVenta only the warehouses that are not logical (those hold no stock for sale).
        /// </summary>
        public Dictionary<long, StockSKUSucursales> GetFotoStockOtrasSucursales(List<EntityID<Producto>> productos, List<long> idsSucursales, bool publicados = false, bool disponiblesParaVenta = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // With no branches given, the branches of the session's company other than the
                // session's own branch are used.
                if (idsSucursales == null)
                {
                    var f0 = new FiltroSql();
                    // The string argument is built before YSi decides, so the NULL fallback avoids
                    // reading the ID of a missing company; the condition itself is added only when
                    // there is one.
                    f0.YSi(Empresa != null, "IDEmpresa = " + (Empresa == null ? "NULL" : f0.Param(Empresa.ID)));
                    f0.YSi(Sucursal != null, "IDSucursal <> " + (Sucursal == null ? "NULL" : f0.Param(Sucursal.ID)));
                    idsSucursales = IDsDe(ctx, "SELECT IDSucursal FROM Sucursal WHERE " + f0.Where, f0.Parametros);
                }
                var f = new FiltroSql();
                // A null product list is turned into an empty one.
                f.Y($"s.IDProducto IN ({f.Lista((productos ?? new List<EntityID<Producto>>()).Select(x => x.ID))})");
                // The join to ProductoEmpresa lets publicados restrict to products enabled for
                // sale.
                f.YSi(publicados, "pe.HabilitadoVenta = 1");
                var idsSKU = IDsDe(ctx, $"SELECT se.IDSKUEmpresa FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU JOIN ProductoEmpresa pe ON pe.IDProductoEmpresa = se.IDProductoEmpresa WHERE {f.Where}", f.Parametros);
                var depositos = DepositosDe(ctx, idsSucursales, null);
                if (disponiblesParaVenta)
                {
                    // Logical warehouses are taken out of the warehouse-to-branch map, so their
                    // stock is never read.
                    var logicos = new HashSet<long>(IDsDe(ctx, "SELECT IDDeposito FROM Deposito WHERE EsLogico = 1", null));
                    depositos = depositos.Where(x => !logicos.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);
                }
                // All quantities are read at the present; the ordered quantity is read too but not
                // passed on below.
                var stock = LeerStock(ctx, idsSKU, depositos.Keys.ToList(), null, false);
                var resultado = new Dictionary<long, StockSKUSucursales>();
                // Groups the (SKU, warehouse) entries by SKU and the warehouse's branch, so each
                // group sums one SKU's stock over the warehouses of one branch.
                foreach (var grupo in stock.GroupBy(x => Tuple.Create(x.Key.Item1, depositos[x.Key.Item2])))
                {
                    var total = new StockDeposito();
                    foreach (var s in grupo)
                        total.Sumar(s.Value);
                    // Creates the SKU's entry on its first branch; the following branches of the
                    // same SKU add to it.
                    if (!resultado.TryGetValue(grupo.Key.Item1, out var foto))
                        resultado[grupo.Key.Item1] = foto = new StockSKUSucursales { IDSkuEmpresa = grupo.Key.Item1 };
                    foto.SetStockSucursal(grupo.Key.Item2, total.Deposito, total.Transito, total.Reservado, total.Auditoria);
                }
                // SKU data are loaded only for SKUs that have an entry; SKUs of the products with
                // no stock rows in the chosen warehouses are not in the result.
                var datos = DatosSKUs(ctx, CargarSKUsEmpresa(resultado.Keys.ToList(), queryHelper, false), false, false).ToDictionary(x => x.ID);
                foreach (var foto in resultado.Values)
                    foto.SKUData = datos.GetValue(foto.IDSkuEmpresa);
                return resultado;
            }
        }

        /// <summary>
        /// The units that sent delivery notes (with soloEnviados; else also confirmed and prepared
        /// ones) bring to the branch (or warehouse) and are not received yet, by SKU and branch.
        /// </summary>
        public List<SKUsARecibirSelectionData> GetSKUsPendientesRecibir(List<long> idsSKUsEmpresa, long? idSucursal, long? idDeposito, bool soloEnviados, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                // Without soloEnviados every in-transit state counts, which includes the confirmed
                // ones.
                var estados = soloEnviados ? new[] { EstadoRemito.ENVIADO } : EstadosEnCamino;
                // Notes are filtered by state, SKU, and the branch or warehouse of their
                // destination.
                f.Y($"r.EstadoRemito IN ({f.Lista(estados)})");
                if (idsSKUsEmpresa != null)
                    f.Y($"rl.IDSKUEmpresa IN ({f.Lista(idsSKUsEmpresa)})");
                if (idSucursal.HasValue)
                    f.Y("d.IDSucursal = " + f.Param(idSucursal.Value));
                if (idDeposito.HasValue)
                    f.Y("d.IDDeposito = " + f.Param(idDeposito.Value));
                var pendientes = new List<Tuple<long, string, double>>();
                // Confirmed notes count the units still to send, and later states count the units
                // actually sent. Sums are grouped by SKU and destination branch and ordered by
                // branch name, then SKU.
                var sql = $@"SELECT rl.IDSKUEmpresa, s.Nombre, sum(CASE WHEN r.EstadoRemito IN ({f.Lista(EstadosConfirmados)}) THEN rl.CantidadEnviar ELSE rl.CantidadEnviada END)
                    FROM RemitoLinea rl JOIN Remito r ON r.IDRemito = rl.IDRemito JOIN Deposito d ON d.IDDeposito = r.IDDepositoDestino
                    LEFT JOIN Sucursal s ON s.IDSucursal = d.IDSucursal
                    WHERE {f.Where} GROUP BY rl.IDSKUEmpresa, d.IDSucursal, s.Nombre ORDER BY s.Nombre, rl.IDSKUEmpresa";
                // The branch name is null when the destination warehouse has no matching branch,
                // through the LEFT JOIN.
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        pendientes.Add(Tuple.Create(r.GetInt64(0), r.IsDBNull(1) ? null : r.GetString(1), r.GetDouble(2)));
                // SKU data are loaded for every SKU read, including those whose sum is zero.
                var datos = DatosSKUs(ctx, CargarSKUsEmpresa(pendientes.Select(x => x.Item1).Distinct().ToList(), queryHelper, true), true, false).ToDictionary(x => x.ID);
                // Groups whose pending quantity sums to zero are dropped here rather than in SQL.
                return pendientes.Where(x => x.Item3 != 0).Select(x => new SKUsARecibirSelectionData
                {
                    ID = x.Item1,
                    Sucursal = x.Item2,
                    SKUEmpresa = datos.GetValue(x.Item1),
                    Cantidad = x.Item3,
                }).ToList();
            }
        }

        /// <summary>
        /// The active locations of the warehouse; each holds in SKUsEmpresa the units of the given
        /// SKUs that its moves leave there (those with units come first).
        /// </summary>
        public List<DepositoUbicacion> GetAllDepositoUbicacionesActivas(long idDeposito, List<long> idsSKUsEmpresa, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Only the warehouse's active locations are read; their direct navigations are
                // loaded before they are returned.
                var ubicaciones = ctx.Leer<DepositoUbicacion>("IDDeposito = @idDeposito AND Activa = 1", new { idDeposito });
                ctx.CargarNavegacionesDirectas(ubicaciones);
                var f = new FiltroSql();
                // Moves with no location are left out, so units held outside any location are not
                // counted.
                f.Y("IDDeposito = " + f.Param(idDeposito)).Y("IDDepositoUbicacion IS NOT NULL");
                f.Y($"IDSKUEmpresa IN ({f.Lista(idsSKUsEmpresa ?? new List<long>())})");
                var cantidades = new List<Tuple<long, long, double>>();
                // HAVING drops (location, SKU) pairs whose moves cancel out to zero.
                using (var cmd = ctx.Comando($"SELECT IDDepositoUbicacion, IDSKUEmpresa, sum(Cantidad) FROM MovimientoStock WHERE {f.Where} GROUP BY IDDepositoUbicacion, IDSKUEmpresa HAVING sum(Cantidad) <> 0", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        cantidades.Add(Tuple.Create(r.GetInt64(0), r.GetInt64(1), r.GetDouble(2)));
                // Each location's collection is replaced with the summed quantities, converted to
                // decimal.
                foreach (var u in ubicaciones)
                {
                    u.SKUsEmpresa = new TrackableCollection<SKUEmpresaUbicacion>();
                    foreach (var c in cantidades.Where(x => x.Item1 == u.ID))
                        u.SKUsEmpresa.Add(new SKUEmpresaUbicacion { IDSKUEmpresa = c.Item2, Cantidad = (decimal)c.Item3, Ubicacion = u });
                }
                // Locations holding some positive quantity come first. OrderByDescending is
                // stable, so each group keeps the order the locations were read in, and locations
                // with only negative quantities fall into the second group.
                return ubicaciones.OrderByDescending(u => u.SKUsEmpresa.Any(x => x.Cantidad > 0)).ToList();
            }
        }

        /// <summary>
        /// The stock moves of a warehouse (or of the warehouses of a branch), between the dates,
        /// of a SKU or of a delivery note when given, oldest first; with soloAjustes only the
        /// adjustments (inventories, reception differences, packs). With incluirDatosSKU each move
        /// carries the SKU's code, size, quality and category values.
        /// </summary>
        public List<MovimientoStockSelectionData> GetAllMovimientosDeStock(EntityID<SKUEmpresa> sku, bool soloAjustes, EntityID<Sucursal> sucursal, EntityID<Deposito> deposito,
            DateTime? fechaDesde, DateTime? fechaHasta, EntityID<Remito> remito, bool incluirDatosSKU, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                // Each given filter narrows the moves further; with none set, every move is read.
                if (sku != null)
                    f.Y("m.IDSKUEmpresa = " + f.Param(sku.ID));
                // Adjustments here are the four types listed: inventory, note difference, pack
                // opening and pack making.
                if (soloAjustes)
                    f.Y($"m.TipoMovimiento IN ({f.Lista(new[] { TipoMovimientoStock.AjusteInventario, TipoMovimientoStock.AjusteDiferenciaRemito, TipoMovimientoStock.AperturaPack, TipoMovimientoStock.ArmadoPack })})");
                if (sucursal != null)
                    f.Y("d.IDSucursal = " + f.Param(sucursal.ID));
                if (deposito != null)
                    f.Y("m.IDDeposito = " + f.Param(deposito.ID));
                if (fechaDesde.HasValue)
                    f.Y("m.Fecha >= " + f.Param(fechaDesde.Value));
                if (fechaHasta.HasValue)
                    f.Y("m.Fecha <= " + f.Param(fechaHasta.Value));
                if (remito != null)
                    f.Y("m.IDRemito = " + f.Param(remito.ID));
                var movimientos = new List<MovimientoStockSelectionData>();
                // Ordering by date and then by ID keeps moves with the same timestamp in insertion
                // order when IDs grow.
                var sql = $@"SELECT m.IDMovimientoStock, m.IDSKUEmpresa, m.Fecha, m.Cantidad, m.TipoMovimiento, d.Nombre, m.IDRemito, m.IDInventario, m.IDOrdenEntregaParcial, m.Comentarios,
                        r.SerieInterna, r.NumeroInterno
                    FROM MovimientoStock m JOIN Deposito d ON d.IDDeposito = m.IDDeposito LEFT JOIN Remito r ON r.IDRemito = m.IDRemito
                    WHERE {f.Where} ORDER BY m.Fecha, m.IDMovimientoStock";
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        movimientos.Add(new MovimientoStockSelectionData
                        {
                            ID = r.GetInt64(0),
                            IDSKUEmpresa = r.GetInt64(1),
                            Fecha = (DateTime)ConversorValores.Leer(r.GetValue(2), typeof(DateTime)),
                            Cantidad = r.GetDouble(3),
                            TipoMovimiento = ((TipoMovimientoStock)r.GetInt64(4)).ToString(),
                            Deposito = r.IsDBNull(5) ? null : r.GetString(5),
                            Documento = !r.IsDBNull(6) ? $"Remito {NumeroDocumento(r.IsDBNull(10) ? null : r.GetString(10), r.GetInt64(11))}"
                                : !r.IsDBNull(7) ? $"Inventario {r.GetInt64(7)}"
                                : !r.IsDBNull(8) ? $"Entrega {r.GetInt64(8)}" : null,
                            Comentarios = r.IsDBNull(9) ? null : r.GetString(9),
                        });
                if (incluirDatosSKU)
                {
                    // SKU data are loaded once for the distinct SKUs of the moves.
                    var datos = DatosSKUs(ctx, CargarSKUsEmpresa(movimientos.Select(x => x.IDSKUEmpresa).Distinct().ToList(), queryHelper, true), true, false).ToDictionary(x => x.ID);
                    foreach (var m in movimientos)
                    {
                        var d = datos.GetValue(m.IDSKUEmpresa);
                        // Moves whose SKU data were not found keep their SKU fields empty.
                        if (d == null)
                            continue;
                        m.SKU = d.CodigoInterno;
                        m.Talle = d.Talle;
                        m.CalidadSKU = d.Calidad;
                        m.EsSaldoSKU = d.EsSaldo;
                        m.ValoresCategorias = d.ValoresCategorias;
                    }
                }
                return movimientos;
            }
        }

        #endregion

        #region Stock changes

        /// <summary>
        /// Opens packs (abrir: the packs leave the warehouse, their components come in) or makes
        /// them (the components leave, the packs come in), in the warehouse's default location. A
        /// shortfall of stock does not stop it (the screen warns about it).
        /// </summary>
        public void Abrir_CrearPack(EntityID<SKUEmpresa> pack, decimal cantidad, bool abrir, EntityID<Deposito> deposito, string observaciones, QueryHelper queryHelper = null)
        {
            // Zero or negative pack counts are rejected before anything is read.
            if (cantidad <= 0)
                throw new BusinessException("La cantidad de packs a mover debe ser mayor a cero.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                var componentes = new List<Tuple<long, double>>();
                using (var cmd = ctx.Comando("SELECT IDComponente, Cantidad FROM SKUEmpresaComponente WHERE IDSKUEmpresa = @id", new { id = pack.ID }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        componentes.Add(Tuple.Create(r.GetInt64(0), r.GetDouble(1)));
                // A SKU with no component rows is not a pack and cannot be opened or made.
                if (componentes.Count == 0)
                    throw new BusinessException("El artículo no es un pack: no tiene componentes.");
                // The default location is looked up before any write, so an unknown warehouse
                // fails with nothing recorded; it may be null.
                var ubicacion = UbicacionDefault(ctx, deposito.ID);
                var tipo = abrir ? TipoMovimientoStock.AperturaPack : TipoMovimientoStock.ArmadoPack;
                // Opening moves the pack out and its components in, and making does the reverse.
                // Opening 2 packs made of 3 units of a component writes −2 for the pack and +6 for
                // the component; making them writes +2 and −6.
                var signo = abrir ? 1 : -1;
                ctx.EnTransaccion(() =>
                {
                    // The pack and all its components are written within one EnTransaccion call.
                    RegistrarMovimiento(ctx, pack.ID, deposito.ID, ubicacion, -signo * (double)cantidad, tipo, comentarios: observaciones);
                    foreach (var c in componentes)
                        RegistrarMovimiento(ctx, c.Item1, deposito.ID, ubicacion, signo * c.Item2 * (double)cantidad, tipo, comentarios: observaciones);
                });
            }
        }

        /// <summary>
        /// Regularises a counted inventory: for each line, the counted units less the expected ones
        /// enter (or leave) its warehouse, with the comments; the inventory is marked regularised,
        /// which can be done only once.
        /// </summary>
        public void RegularizarInventario(EntityID<Inventario> inventario, List<InventarioSKUSelectionData> diferencias, string comentarios, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Warehouse and regularisation state come from the inventory row itself, not from
                // the caller.
                long idDeposito = 0;
                var regularizado = false;
                using (var cmd = ctx.Comando("SELECT IDDeposito, FechaRegularizacion FROM Inventario WHERE IDInventario = @id", new { id = inventario.ID }))
                using (var r = cmd.ExecuteReader())
                {
                    // An unknown inventory fails with a business error.
                    if (!r.Read())
                        throw new BusinessException($"No existe el inventario {inventario.ID}.");
                    idDeposito = r.GetInt64(0);
                    // An inventory counts as regularised once FechaRegularizacion is set, which is
                    // what the UPDATE below stamps.
                    regularizado = !r.IsDBNull(1);
                }
                if (regularizado)
                    throw new BusinessException("El inventario ya fue regularizado.");
                var ubicacion = UbicacionDefault(ctx, idDeposito);
                ctx.EnTransaccion(() =>
                {
                    // Only lines whose count differs from the expected quantity write a move; a
                    // null list writes none but still marks the inventory. Counting 8 where 10
                    // were expected writes −2, and counting 12 writes +2.
                    foreach (var d in (diferencias ?? new List<InventarioSKUSelectionData>()).Where(x => x.CantidadContada != x.CantidadTeorica))
                        RegistrarMovimiento(ctx, d.IDSKUEmpresa, idDeposito, ubicacion, (double)(d.CantidadContada - d.CantidadTeorica), TipoMovimientoStock.AjusteInventario,
                            idInventario: inventario.ID, comentarios: comentarios);
                    // The inventory is stamped in the same transaction as its moves, so the check
                    // above rejects a second run.
                    ctx.Ejecutar("UPDATE Inventario SET FechaRegularizacion = @fecha, ComentariosRegularizacion = @comentarios WHERE IDInventario = @id",
                        new { fecha = DateTime.Now, comentarios, id = inventario.ID });
                });
            }
        }

        /// <summary>
        /// Receives a partial delivery of a purchase order: saves it and puts the delivered units in
        /// its receiving location. A delivery is received once; it needs a receiving location.
        /// </summary>
        public void SaveOrdenEntregaParcial(OrdenEntregaParcial entrega, QueryHelper queryHelper = null)
        {
            // The receiving location is required because its warehouse is where the delivered
            // units go.
            if (entrega.DepositoUbicacionIngreso == null)
                throw new BusinessException("Debe indicar la ubicación de ingreso de la entrega.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                // A delivery already saved counts as received when FechaRecepcion has a value; a
                // new delivery (ID 0) skips the check.
                if (entrega.ID != 0 && ctx.Escalar("SELECT FechaRecepcion FROM OrdenEntregaParcial WHERE IDOrdenEntregaParcial = @id", new { id = entrega.ID }) != null)
                    throw new BusinessException("La entrega ya fue recepcionada.");
                // The warehouse is taken from the receiving location, not from the delivery.
                var idDeposito = ctx.Escalar("SELECT IDDeposito FROM DepositoUbicacion WHERE IDDepositoUbicacion = @id", new { id = entrega.DepositoUbicacionIngreso.ID });
                if (idDeposito == null)
                    throw new BusinessException("La ubicación de ingreso no pertenece a ningún depósito.");
                ctx.EnTransaccion(() =>
                {
                    // Saving comes first because the moves and the UPDATE below use entrega.ID.
                    ctx.Guardar(entrega);
                    // Lines with nothing delivered write no move; a null collection writes none
                    // but the delivery is still stamped as received.
                    foreach (var l in (entrega.SKUs ?? new TrackableCollection<OrdenEntregaParcialSKU>()).Where(x => x.CantEntregada != 0))
                        RegistrarMovimiento(ctx, l.IDSKUEmpresa, (long)idDeposito, entrega.DepositoUbicacionIngreso.ID, (double)l.CantEntregada, TipoMovimientoStock.IngresoOrdenCompra,
                            idOrdenEntregaParcial: entrega.ID);
                    ctx.Ejecutar("UPDATE OrdenEntregaParcial SET FechaRecepcion = @fecha WHERE IDOrdenEntregaParcial = @id", new { fecha = DateTime.Now, id = entrega.ID });
                });
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Appends one move stamped with the current time and the context's user (null when there
        /// is none). Moves with a quantity of zero are never written, so callers can pass zero
        /// differences without checking.
        /// </summary>
        internal void RegistrarMovimiento(Contexto ctx, long idSKUEmpresa, long idDeposito, long? idUbicacion, double cantidad, TipoMovimientoStock tipo,
            long? idRemito = null, long? idInventario = null, long? idOrdenEntregaParcial = null, string comentarios = null)
        {
            if (cantidad == 0)
                return;
            ctx.Ejecutar(@"INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, IDDepositoUbicacion, Cantidad, TipoMovimiento, IDRemito, IDInventario, IDOrdenEntregaParcial, IDUsuario, Comentarios)
                VALUES (@fecha, @idSKUEmpresa, @idDeposito, @idUbicacion, @cantidad, @tipo, @idRemito, @idInventario, @idOrdenEntregaParcial, @idUsuario, @comentarios)",
                new { fecha = DateTime.Now, idSKUEmpresa, idDeposito, idUbicacion, cantidad, tipo, idRemito, idInventario, idOrdenEntregaParcial, idUsuario = ctx.Usuario?.ID, comentarios });
        }

        /// <summary>
        /// Fails with a business error for an unknown warehouse; otherwise returns its default
        /// location, or null when it has none.
        /// </summary>
        internal static long? UbicacionDefault(Contexto ctx, long idDeposito)
        {
            // Existence is checked apart from the default, because both a missing warehouse and a
            // missing default could otherwise come back as no value.
            var existe = ctx.Escalar("SELECT count(*) FROM Deposito WHERE IDDeposito = @idDeposito", new { idDeposito });
            if (Convert.ToInt64(existe) == 0)
                throw new BusinessException($"No existe el depósito {idDeposito}.");
            var valor = ctx.Escalar("SELECT IDUbicacionDefault FROM Deposito WHERE IDDeposito = @idDeposito", new { idDeposito });
            return valor == null ? (long?)null : Convert.ToInt64(valor);
        }

        /// <summary>The warehouses (only those given, when idsDepositos is set) of the branches, with the branch of each.</summary>
        private static Dictionary<long, long> DepositosDe(Contexto ctx, List<long> idsSucursales, List<long> idsDepositos)
        {
            // A null branch list is turned into an empty one, so only the listed branches are
            // read.
            var f = new FiltroSql();
            f.Y($"IDSucursal IN ({f.Lista(idsSucursales ?? new List<long>())})");
            if (idsDepositos != null)
                f.Y($"IDDeposito IN ({f.Lista(idsDepositos)})");
            var depositos = new Dictionary<long, long>();
            using (var cmd = ctx.Comando("SELECT IDDeposito, IDSucursal FROM Deposito WHERE " + f.Where, f.Parametros))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    depositos[r.GetInt64(0)] = r.GetInt64(1);
            return depositos;
        }

        /// <summary>
        /// The stock of the SKUs (all of them when null) in the warehouses, by (SKU, warehouse):
        /// the units there (up to the date, when given) and, unless soloDeposito, what is reserved,
        /// on its way, under audit and asked by orders.
        /// </summary>
        private static Dictionary<Tuple<long, long>, StockDeposito> LeerStock(Contexto ctx, ICollection<long> idsSKU, ICollection<long> idsDepositos, DateTime? fecha, bool soloDeposito)
        {
            // Shared by every query below; an entry is created the first time any query returns a
            // row for a (SKU, warehouse) pair.
            var stock = new Dictionary<Tuple<long, long>, StockDeposito>();
            // Runs one grouped query whose first two columns are the SKU and warehouse, and hands
            // the third column to asignar; a NULL sum becomes 0.
            void Sumar(string select, string columnaDeposito, string columnaSKU, string from, Action<FiltroSql> condiciones, Action<StockDeposito, double> asignar)
            {
                var f = new FiltroSql();
                f.Y($"{columnaDeposito} IN ({f.Lista(idsDepositos)})");
                if (idsSKU != null)
                    f.Y($"{columnaSKU} IN ({f.Lista(idsSKU)})");
                condiciones(f);
                // Every query is limited to the given warehouses, and to the given SKUs when there
                // is a list.
                var sql = $"SELECT {columnaSKU}, {columnaDeposito}, {select} FROM {from} WHERE {f.Where} GROUP BY {columnaSKU}, {columnaDeposito}";
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var clave = Tuple.Create(r.GetInt64(0), r.GetInt64(1));
                        if (!stock.TryGetValue(clave, out var s))
                            stock[clave] = s = new StockDeposito();
                        asignar(s, r.IsDBNull(2) ? 0 : r.GetDouble(2));
                    }
            }

            // The units in the warehouse are the sum of all its moves, up to the date when one is
            // given.
            Sumar("sum(m.Cantidad)", "m.IDDeposito", "m.IDSKUEmpresa", "MovimientoStock m",
                f => { if (fecha.HasValue) f.Y("m.Fecha <= " + f.Param(fecha.Value)); }, (s, v) => s.Deposito = v);
            // With soloDeposito only the units are read, so the other fields stay zero.
            if (soloDeposito)
                return stock;
            const string lineas = "RemitoLinea rl JOIN Remito r ON r.IDRemito = rl.IDRemito";
            // Reserved units are counted at the origin warehouse of pending notes.
            Sumar("sum(rl.CantidadEnviar)", "r.IDDepositoOrigen", "rl.IDSKUEmpresa", lineas,
                f => f.Y($"r.EstadoRemito IN ({f.Lista(EstadosPendientes)})"), (s, v) => s.Reservado = v);
            // Transit takes two queries and so uses +=. Confirmed notes count what is to be sent,
            // and later in-transit states count what was sent; 5 to send on one note and 3 sent on
            // another give 8.
            Sumar("sum(rl.CantidadEnviar)", "r.IDDepositoDestino", "rl.IDSKUEmpresa", lineas,
                f => f.Y($"r.EstadoRemito IN ({f.Lista(EstadosConfirmados)})"), (s, v) => s.Transito += v);
            Sumar("sum(rl.CantidadEnviada)", "r.IDDepositoDestino", "rl.IDSKUEmpresa", lineas,
                f => f.Y($"r.EstadoRemito IN ({f.Lista(EstadosEnCamino.Except(EstadosConfirmados))})"), (s, v) => s.Transito += v);
            // Under audit is what was sent but not received, on notes in the differences state,
            // counted at their destination.
            Sumar("sum(rl.CantidadEnviada - rl.CantidadRecibida)", "r.IDDepositoDestino", "rl.IDSKUEmpresa", lineas,
                f => f.Y("r.EstadoRemito = " + f.Param(EstadoRemito.DIFERENCIAS)), (s, v) => s.Auditoria = v);
            // Ordered units are the unserved remainder of lines of orders not closed; lines
            // already fully served are left out.
            Sumar("sum(ps.Cantidad - ps.CantidadServida)", "p.IDDepositoDestino", "ps.IDSKUEmpresa", "PedidoSKU ps JOIN Pedido p ON p.IDPedido = ps.IDPedido",
                f => f.Y("p.EstadoPedido <> " + f.Param(EstadoPedido.Cerrado)).Y("ps.Cantidad > ps.CantidadServida"), (s, v) => s.Pedido = v);
            return stock;
        }

        /// <summary>
        /// Given SKUs keep their own order with duplicates removed; without them the IDs with stock
        /// are used in ascending order.
        /// </summary>
        private static IEnumerable<long> IDsConsultados(List<SKUEmpresaSelectionData> skus, IEnumerable<long> conStock)
        {
            return skus != null ? skus.Select(x => x.ID).Distinct() : conStock.Distinct().OrderBy(x => x);
        }

        /// <summary>
        /// Builds one result row from an accumulator. Reserved counts only with incluirReservado
        /// and transit only with incluirTransito, and the theoretical stock follows from both.
        /// </summary>
        private static ConsultaStock Fila(long idSKU, List<SKUEmpresaSelectionData> skus, long idSucursal, Sucursal sucursal, long? idDeposito, Deposito deposito,
            StockDeposito s, bool incluirReservado, bool incluirTransito)
        {
            var reservado = incluirReservado ? s.Reservado : 0;
            return new ConsultaStock
            {
                IDSkuEmpresa = idSKU,
                SKUEmpresaData = skus?.FirstOrDefault(x => x.ID == idSKU),
                IDSucursal = idSucursal,
                Sucursal = sucursal ?? deposito?.Sucursal,
                IDDeposito = idDeposito,
                Deposito = deposito,
                CantDeposito = s.Deposito,
                CantReservada = reservado,
                CantEnTransitoRecibir = s.Transito,
                CantEnAuditoria = s.Auditoria,
                CantPedido = s.Pedido,
                CantDisponibleTeorica = s.Deposito - reservado + (incluirTransito ? s.Transito : 0),
            };
        }

        private static SKUEmpresaSelectionData DatoSKU(SKUEmpresa sku)
        {
            // Builds the selection data that the list-based queries take from a single SKU entity.
            return (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(sku);
        }

        private static string NumeroDocumento(string serie, long numero)
        {
            // Without a series only the number is shown: series A and number 12 give A-12, and no
            // series gives 12.
            return string.IsNullOrEmpty(serie) ? numero.ToString() : serie + "-" + numero;
        }

        #endregion
    }
}
