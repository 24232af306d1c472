using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Web orders (OMS). An order (OrdenWeb) is picked up at a branch (its own, else the parameter
    /// SUCURSAL_RETIRO_DEFAULT of Parametros_OMS); each of its lines is supplied by a branch (its
    /// own, else SUCURSAL_ABASTECIMIENTO). The lines of other branches travel to the pickup branch
    /// on delivery notes of the order (Remito.IDOrdenWeb; EsFinalOrdenWeb marks the one that
    /// hands it over); those of the pickup branch are reserved there. A legacy order has no lines:
    /// its notes and its invoice tell its articles. Orders are EnProgreso until all their notes
    /// left (Despachada: ready to be picked up) or they are cancelled.
    /// </summary>
    public partial class CommonFacade
    {
        private const string ParametroOMSRetiro = "SUCURSAL_RETIRO_DEFAULT";
        private const string ParametroOMSAbastecimiento = "SUCURSAL_ABASTECIMIENTO";

        #region Orders

        /// <summary>
        /// The web orders that meet each filter given, by ID (newest first with masRecientesPrimero).
        /// The customer's name is a part of its name and surname; the order number is the shop's;
        /// sucursal limits them to the orders that branch takes part in (picks them up, or supplies
        /// a line or a note), or only to those it picks up with soloComoSucursalRetiro. Without
        /// incluirFinalizadas the dispatched and cancelled ones are left out.
        /// </summary>
        public List<OrdenWebSelectionData> GetOrdenesWebByFilter(EntityID<OrdenWeb> ordenWeb, DateTime? fechaDesde, DateTime? fechaHasta, OrdenWebEstado? estado,
            OrdenWebTipoPickup? tipoPickup, string nombreCliente, string nroOrden, EntityID<Cliente> cliente, EntityID<Sucursal> sucursal, bool soloComoSucursalRetiro,
            string despachante = null, bool incluirFinalizadas = true, bool masRecientesPrimero = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var retiro = $"coalesce(o.IDPickupBranch, {f.Param(IDParametroOMS(ctx, ParametroOMSRetiro))})";
                if (ordenWeb != null)
                    f.Y("o.IDOrdenWeb = " + f.Param(ordenWeb.ID));
                if (fechaDesde.HasValue)
                    f.Y("o.Fecha >= " + f.Param(fechaDesde.Value));
                if (fechaHasta.HasValue)
                    f.Y("o.Fecha <= " + f.Param(fechaHasta.Value));
                if (estado.HasValue)
                    f.Y("o.Estado = " + f.Param(estado.Value));
                if (tipoPickup.HasValue)
                    f.Y("o.Type = " + f.Param((long)tipoPickup.Value));
                if (!string.IsNullOrWhiteSpace(nombreCliente))
                {
                    var nombre = f.Contiene(nombreCliente);
                    f.Y($"c.Nombre LIKE {nombre} ESCAPE '\\' OR c.Apellido LIKE {nombre} ESCAPE '\\' OR (c.Nombre || ' ' || coalesce(c.Apellido, '')) LIKE {nombre} ESCAPE '\\'");
                }
                if (!string.IsNullOrWhiteSpace(nroOrden))
                    f.Y("upper(trim(o.NroOrdenWeb)) = " + f.Param(nroOrden.Trim().ToUpperInvariant()));
                if (cliente != null)
                    f.Y("o.IDClient = " + f.Param(cliente.ID));
                if (sucursal != null)
                {
                    var s = f.Param(sucursal.ID);
                    if (soloComoSucursalRetiro)
                        f.Y($"{retiro} = {s}");
                    else
                        f.Y($@"{retiro} = {s} OR o.IDBranch = {s}
                            OR EXISTS (SELECT 1 FROM OrdenWebLinea l WHERE l.IDOrdenWeb = o.IDOrdenWeb AND coalesce(l.IDSucursalOrigen, {f.Param(IDParametroOMS(ctx, ParametroOMSAbastecimiento))}) = {s})
                            OR EXISTS (SELECT 1 FROM Remito r JOIN Deposito d ON d.IDDeposito = r.IDDepositoOrigen WHERE r.IDOrdenWeb = o.IDOrdenWeb AND d.IDSucursal = {s})");
                }
                LectorFilas.YContiene(f, "o.Despachante", despachante);
                if (!incluirFinalizadas)
                    f.Y($"o.Estado NOT IN ({f.Lista(new[] { OrdenWebEstado.Despachada, OrdenWebEstado.Cancelada })})");

                var sql = $@"SELECT o.IDOrdenWeb, o.BillID, o.Estado, {retiro}
                    FROM OrdenWeb o LEFT JOIN Cliente c ON c.IDCliente = o.IDClient
                    WHERE {f.Where} ORDER BY o.IDOrdenWeb {(masRecientesPrimero ? "DESC" : "")}";
                var filas = new List<OrdenWebSelectionData>();
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        filas.Add(new OrdenWebSelectionData
                        {
                            ID = r.GetInt64(0),
                            IDOrdenWeb = r.GetInt64(0),
                            IDFactura = !r.IsDBNull(1) && r.GetInt64(1) > 0 ? r.GetInt64(1) : (long?)null,
                            Estado = (OrdenWebEstado)r.GetInt64(2),
                            IDSucursalRetiro = r.IsDBNull(3) ? (long?)null : r.GetInt64(3),
                        });
                return filas;
            }
        }

        /// <summary>Whether the order is a legacy one: it has no lines, only its notes and invoice tell its articles.</summary>
        public bool CheckLegacyWebOrder(EntityID<OrdenWeb> ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ExigirOrdenWeb(ctx, ordenWeb.ID);
                return Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM OrdenWebLinea WHERE IDOrdenWeb = @id", new { id = ordenWeb.ID })) == 0;
            }
        }

        /// <summary>
        /// The lines of the order, with the article (its barcodes among its data), the units and the
        /// branch that supplies each, nothing selected or scanned yet.
        /// </summary>
        public List<OrdenWebLineaSelectionData> GetOrdenWebLineas(EntityID<OrdenWeb> ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ExigirOrdenWeb(ctx, ordenWeb.ID);
                var lineas = new List<Tuple<long, long, int, long?, string>>();
                using (var cmd = ctx.Comando(@"SELECT l.IDOrdenWebLinea, l.IDSKUEmpresa, l.Cantidad, s.IDSucursal, s.Nombre
                    FROM OrdenWebLinea l LEFT JOIN Sucursal s ON s.IDSucursal = coalesce(l.IDSucursalOrigen, @abastecimiento)
                    WHERE l.IDOrdenWeb = @id ORDER BY l.IDOrdenWebLinea",
                    new { id = ordenWeb.ID, abastecimiento = IDParametroOMS(ctx, ParametroOMSAbastecimiento) }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        lineas.Add(Tuple.Create(r.GetInt64(0), r.GetInt64(1), (int)r.GetInt64(2), r.IsDBNull(3) ? (long?)null : r.GetInt64(3), r.IsDBNull(4) ? null : r.GetString(4)));
                var ids = lineas.Select(x => x.Item2).Distinct().ToList();
                var skus = ids.Count == 0 ? new Dictionary<long, SKUEmpresaSelectionData>()
                    : GetSKUsEmpresaByFilter(new ProductoFilterParam(ids) { IncluirInactivos = true }, QHelper: queryHelper).ToDictionary(x => x.ID);
                return lineas.Select(l => new OrdenWebLineaSelectionData
                {
                    ID = l.Item1,
                    SKUEmpresa = skus.GetValue(l.Item2) ?? new SKUEmpresaSelectionData { ID = l.Item2 },
                    Cantidad = l.Item3,
                    SucursalOrigen = l.Item4.HasValue ? new SucursalSelectionData { ID = l.Item4.Value, Nombre = l.Item5 } : null,
                }).ToList();
            }
        }

        /// <summary>
        /// The delivery notes of each order (its final one aside), by the order's ID: the branch
        /// each leaves from, its state and ID. Every order asked for has an entry.
        /// </summary>
        public Dictionary<long, List<OrdenWebEstadoLineasDTO>> GetOrdenWebEstados(List<EntityID<OrdenWeb>> ordenesWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var ids = (ordenesWeb ?? new List<EntityID<OrdenWeb>>()).Select(x => x.ID).Distinct().ToList();
                var resultado = ids.ToDictionary(x => x, x => new List<OrdenWebEstadoLineasDTO>());
                var f = new FiltroSql();
                using (var cmd = ctx.Comando($@"SELECT r.IDOrdenWeb, d.IDSucursal, r.EstadoRemito, r.IDRemito
                    FROM Remito r JOIN Deposito d ON d.IDDeposito = r.IDDepositoOrigen
                    WHERE r.IDOrdenWeb IN ({f.Lista(ids)}) AND r.EsFinalOrdenWeb = 0 ORDER BY r.IDRemito", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        resultado[r.GetInt64(0)].Add(new OrdenWebEstadoLineasDTO
                        {
                            IDSucursalOrigen = r.IsDBNull(1) ? 0 : r.GetInt64(1),
                            EstadoRemito = (EstadoRemito)r.GetInt64(2),
                            IDRemito = r.GetInt64(3),
                        });
                return resultado;
            }
        }

        /// <summary>
        /// The state of each line of the order: the branch that supplies it and the note that
        /// carries it, with the note's state (NODEFINIDO and note 0 while it travels on none).
        /// </summary>
        public List<OrdenWebEstadoLineasDTO> GetEstadoLineasOrdenWeb(EntityID<OrdenWeb> ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ExigirOrdenWeb(ctx, ordenWeb.ID);
                return LectorFilas.Leer<OrdenWebEstadoLineasDTO>(ctx, @"SELECT coalesce(l.IDSucursalOrigen, @abastecimiento) AS IDSucursalOrigen, r.IDRemito, r.EstadoRemito
                    FROM OrdenWebLinea l LEFT JOIN Remito r ON r.IDRemito = l.IDRemito
                    WHERE l.IDOrdenWeb = @id ORDER BY l.IDOrdenWebLinea",
                    new { id = ordenWeb.ID, abastecimiento = IDParametroOMS(ctx, ParametroOMSAbastecimiento) });
            }
        }

        /// <summary>
        /// For each order (by its ID), whether articles are still to be reserved at its pickup
        /// branch: a line of that branch neither reserved nor on a note or, for a legacy order, no
        /// final note yet. Never for a cancelled order.
        /// </summary>
        public Dictionary<long, bool> SucursalDestinoLineasSinReservarOrdenWeb(List<EntityID<OrdenWeb>> ordenesWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var retiro = IDParametroOMS(ctx, ParametroOMSRetiro);
                var abastecimiento = IDParametroOMS(ctx, ParametroOMSAbastecimiento);
                var resultado = new Dictionary<long, bool>();
                foreach (var id in (ordenesWeb ?? new List<EntityID<OrdenWeb>>()).Select(x => x.ID).Distinct())
                {
                    var estado = (OrdenWebEstado)ExigirOrdenWeb(ctx, id);
                    var lineas = Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM OrdenWebLinea WHERE IDOrdenWeb = @id", new { id }));
                    var sinReservar = lineas == 0
                        ? ctx.Escalar("SELECT count(*) FROM Remito WHERE IDOrdenWeb = @id AND EsFinalOrdenWeb = 1", new { id })
                        : ctx.Escalar(@"SELECT count(*) FROM OrdenWebLinea l JOIN OrdenWeb o ON o.IDOrdenWeb = l.IDOrdenWeb
                            WHERE l.IDOrdenWeb = @id AND l.Reservado = 0 AND l.IDRemito IS NULL
                            AND (coalesce(l.IDSucursalOrigen, @abastecimiento) IS NULL OR coalesce(l.IDSucursalOrigen, @abastecimiento) = coalesce(o.IDPickupBranch, @retiro))",
                            new { id, abastecimiento, retiro });
                    resultado[id] = estado != OrdenWebEstado.Cancelada && (lineas == 0 ? Convert.ToInt64(sinReservar) == 0 : Convert.ToInt64(sinReservar) > 0);
                }
                return resultado;
            }
        }

        /// <summary>
        /// Cancels the order: its notes still pending (pre-notes, which hold its units reserved)
        /// are deleted with their lines, the reservations of its lines are released, and the reason
        /// and date are kept. Notes already confirmed or sent stay. An order cancelled already is
        /// refused.
        /// </summary>
        public void CancelarOrdenWeb(EntityID<OrdenWeb> ordenWeb, string motivo = null, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                if ((OrdenWebEstado)ExigirOrdenWeb(ctx, ordenWeb.ID) == OrdenWebEstado.Cancelada)
                    throw new BusinessException("La orden ya está cancelada.");
                ctx.EnTransaccion(() =>
                {
                    var f = new FiltroSql();
                    var pendientes = $"SELECT IDRemito FROM Remito WHERE IDOrdenWeb = {f.Param(ordenWeb.ID)} AND EstadoRemito IN ({f.Lista(EstadosPendientes)})";
                    ctx.Ejecutar($"UPDATE OrdenWebLinea SET IDRemito = NULL WHERE IDRemito IN ({pendientes})", f.Parametros);
                    ctx.Ejecutar("UPDATE OrdenWebLinea SET Reservado = 0 WHERE IDOrdenWeb = @id", new { id = ordenWeb.ID });
                    ctx.Ejecutar($"DELETE FROM RemitoLinea WHERE IDRemito IN ({pendientes})", f.Parametros);
                    ctx.Ejecutar($"DELETE FROM Remito WHERE IDRemito IN ({pendientes})", f.Parametros);
                    ctx.Ejecutar("UPDATE OrdenWeb SET Estado = @estado, MotivoCancelacion = @motivo, FechaCancelacion = @ahora WHERE IDOrdenWeb = @id",
                        new { estado = OrdenWebEstado.Cancelada, motivo, ahora = DateTime.Now, id = ordenWeb.ID });
                });
            }
        }

        /// <summary>The state of the order; a BusinessException when there is no such order.</summary>
        private static long ExigirOrdenWeb(Contexto ctx, long id)
        {
            var estado = ctx.Escalar("SELECT Estado FROM OrdenWeb WHERE IDOrdenWeb = @id", new { id });
            if (estado == null)
                throw new BusinessException($"No existe la orden web {id}.");
            return Convert.ToInt64(estado);
        }

        #endregion

        #region Order editing

        /// <summary>
        /// By SKU, the units of the order (Item1) and those of them already assigned (Item2): on a
        /// note or reserved at the pickup branch. A legacy order counts its invoice's units and
        /// those of its notes (its final one aside).
        /// </summary>
        public Dictionary<long, Tuple<int, long>> GetTotalAmountsForWebOrderEditing(EntityID<OrdenWeb> ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ExigirOrdenWeb(ctx, ordenWeb.ID);
                var lineas = Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM OrdenWebLinea WHERE IDOrdenWeb = @id", new { id = ordenWeb.ID }));
                var sql = lineas > 0
                    ? @"SELECT IDSKUEmpresa, sum(Cantidad), sum(CASE WHEN Reservado = 1 OR IDRemito IS NOT NULL THEN Cantidad ELSE 0 END)
                        FROM OrdenWebLinea WHERE IDOrdenWeb = @id GROUP BY IDSKUEmpresa"
                    : @"SELECT fl.IDSKUEmpresa, sum(fl.Cantidad),
                        (SELECT coalesce(sum(rl.CantidadEnviar), 0) FROM RemitoLinea rl JOIN Remito r ON r.IDRemito = rl.IDRemito
                         WHERE r.IDOrdenWeb = @id AND r.EsFinalOrdenWeb = 0 AND rl.IDSKUEmpresa = fl.IDSKUEmpresa)
                        FROM FacturaLinea fl JOIN OrdenWeb o ON o.BillID = fl.IDFactura WHERE o.IDOrdenWeb = @id GROUP BY fl.IDSKUEmpresa";
                var totales = new Dictionary<long, Tuple<int, long>>();
                using (var cmd = ctx.Comando(sql, new { id = ordenWeb.ID }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        totales[r.GetInt64(0)] = Tuple.Create((int)Math.Round(r.GetDouble(1)), (long)Math.Round(r.GetDouble(2)));
                return totales;
            }
        }

        /// <summary>The main image of the product of each SKU that has one (its thumbnail and address, not the full image), by SKU.</summary>
        public Dictionary<long, Imagen> GetImagenesSKUForWebOrderEditing(List<long> skusEmpresa, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var imagenes = new Dictionary<long, Imagen>();
                using (var cmd = ctx.Comando($@"SELECT se.IDSKUEmpresa, i.IDImagen, i.Thumbnail, i.ImageURL
                    FROM SKUEmpresa se JOIN ProductoEmpresa pe ON pe.IDProductoEmpresa = se.IDProductoEmpresa
                    JOIN Producto p ON p.IDProducto = pe.IDProducto JOIN Imagen i ON i.IDImagen = p.IDImagenPrincipal
                    WHERE se.IDSKUEmpresa IN ({f.Lista(skusEmpresa ?? new List<long>())})", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        imagenes[r.GetInt64(0)] = new Imagen
                        {
                            IDImagen = r.GetInt64(1),
                            Thumbnail = r.IsDBNull(2) ? null : (byte[])r.GetValue(2),
                            ImageURL = r.IsDBNull(3) ? null : r.GetString(3),
                        };
                return imagenes;
            }
        }

        /// <summary>Where each branch (not deleted) is: its latitude and longitude, null when not known.</summary>
        public Dictionary<long, Tuple<decimal?, decimal?>> GetUbicacionesSucursalesForWebOrderEditing(QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var ubicaciones = new Dictionary<long, Tuple<decimal?, decimal?>>();
                using (var cmd = ctx.Comando("SELECT IDSucursal, UbicacionLatitud, UbicacionLongitud FROM Sucursal WHERE Borrado = 0 ORDER BY IDSucursal"))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        ubicaciones[r.GetInt64(0)] = Tuple.Create(r.IsDBNull(1) ? (decimal?)null : (decimal)r.GetDouble(1), r.IsDBNull(2) ? (decimal?)null : (decimal)r.GetDouble(2));
                return ubicaciones;
            }
        }

        /// <summary>
        /// The stock of the SKUs that web orders may take, in the branches that supply them (those
        /// of the OMS priorities, in their order; every branch when none is set): the units there
        /// and those reserved, by pending notes and by the lines of open orders reserved there.
        /// </summary>
        public List<ConsultaStock> GetVWStockActualAsignableOMSData(List<long> skusEmpresa, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var sucursales = GetBranchesPriorities(queryHelper).Select(x => x.IdSucursal).ToList();
                if (sucursales.Count == 0)
                    sucursales = IDsDe(ctx, "SELECT IDSucursal FROM Sucursal WHERE Borrado = 0 ORDER BY IDSucursal", null);
                var skus = (skusEmpresa ?? new List<long>()).Distinct().Select(id => new SKUEmpresaSelectionData { ID = id }).ToList();
                var filas = GetConsultaStockSKUsEmpresa(skus, sucursales, false, queryHelper: queryHelper);
                filas.ForEach(x => x.SKUEmpresaData = null);

                var f = new FiltroSql();
                var reservas = new Dictionary<Tuple<long, long>, double>();
                using (var cmd = ctx.Comando($@"SELECT l.IDSKUEmpresa, coalesce(l.IDSucursalOrigen, o.IDPickupBranch, {f.Param(IDParametroOMS(ctx, ParametroOMSRetiro))}), sum(l.Cantidad)
                    FROM OrdenWebLinea l JOIN OrdenWeb o ON o.IDOrdenWeb = l.IDOrdenWeb
                    WHERE l.Reservado = 1 AND l.IDRemito IS NULL AND o.Estado IN ({f.Lista(new[] { OrdenWebEstado.EnProgreso, OrdenWebEstado.DevueltaPorOps })})
                    AND l.IDSKUEmpresa IN ({f.Lista(skus.Select(x => x.ID))}) GROUP BY 1, 2", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        if (!r.IsDBNull(1))
                            reservas[Tuple.Create(r.GetInt64(0), r.GetInt64(1))] = r.GetDouble(2);
                foreach (var fila in filas)
                {
                    var reservado = reservas.GetValue(Tuple.Create(fila.IDSkuEmpresa, fila.IDSucursal));
                    fila.CantReservada += reservado;
                    fila.CantDisponibleTeorica -= reservado;
                }
                return filas.OrderBy(x => sucursales.IndexOf(x.IDSucursal)).ToList();
            }
        }

        #endregion

        #region Branch priorities and parameters

        /// <summary>The branches that supply web orders (not deleted), first the one of lowest priority number.</summary>
        public List<PrioridadesOMSSelectionData> GetBranchesPriorities(QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                return LectorFilas.Leer<PrioridadesOMSSelectionData>(ctx, @"SELECT p.IDSucursal AS IdSucursal, s.Nombre, p.Prioridad FROM PrioridadSucursalOMS p
                    JOIN Sucursal s ON s.IDSucursal = p.IDSucursal WHERE s.Borrado = 0 ORDER BY p.Prioridad, p.IDSucursal");
            }
        }

        /// <summary>
        /// Replaces the branches that supply web orders by these, with their priorities. A branch
        /// may be listed once, a priority given to one branch only, and the branch must exist.
        /// </summary>
        public void AddBranchesPriorities(List<PrioridadesOMSSelectionData> prioridades, QueryHelper queryHelper = null)
        {
            prioridades = prioridades ?? new List<PrioridadesOMSSelectionData>();
            var repetida = prioridades.GroupBy(x => x.IdSucursal).FirstOrDefault(g => g.Count() > 1);
            if (repetida != null)
                throw new BusinessException($"La sucursal {repetida.First().Nombre ?? repetida.Key.ToString(CultureInfo.InvariantCulture)} está más de una vez en las prioridades.");
            if (prioridades.GroupBy(x => x.Prioridad).Any(g => g.Count() > 1))
                throw new BusinessException("Dos sucursales no pueden tener la misma prioridad.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                ctx.EnTransaccion(() =>
                {
                    ctx.Ejecutar("DELETE FROM PrioridadSucursalOMS");
                    foreach (var p in prioridades)
                    {
                        if (Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM Sucursal WHERE IDSucursal = @id AND Borrado = 0", new { id = p.IdSucursal })) == 0)
                            throw new BusinessException($"No existe la sucursal {p.IdSucursal}.");
                        ctx.Ejecutar("INSERT INTO PrioridadSucursalOMS (IDSucursal, Prioridad) VALUES (@id, @prioridad)", new { id = p.IdSucursal, prioridad = p.Prioridad });
                    }
                });
            }
        }

        /// <summary>The parameters of Parametros_OMS, as the OMS parameters screen writes them.</summary>
        public ParametrosOMSSelectionData GetParametrosOMS(QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var mail = ValorParametroOMS(ctx, "MAIL_ADMIN_OMS");
                return new ParametrosOMSSelectionData
                {
                    IDSucursalAbast = IDParametroOMS(ctx, ParametroOMSAbastecimiento),
                    IDSucursalRetiro = IDParametroOMS(ctx, ParametroOMSRetiro),
                    IDTipoDocRemito = IDParametroOMS(ctx, "ID_REMITO_DEFAULT"),
                    MailAdmin = string.IsNullOrWhiteSpace(mail) ? null : mail.Trim(),
                    IDReporte = IDParametroOMS(ctx, "ID_REPORTE_DEFAULT"),
                    FacturarAlIniciarProceso = new ParametroInst { Valor = ValorParametroOMS(ctx, "FACTURAR_AL_INICIAR_PROCESO_OMS") }.GetBoolean(),
                };
            }
        }

        private static string ValorParametroOMS(Contexto ctx, string nombre)
        {
            return ctx.Escalar("SELECT Valor_Parametro FROM Parametros_OMS WHERE Nombre_Parametro = @nombre", new { nombre }) as string;
        }

        private static long? IDParametroOMS(Contexto ctx, string nombre)
        {
            return long.TryParse(ValorParametroOMS(ctx, nombre)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) && id > 0 ? id : (long?)null;
        }

        #endregion

        #region Invoices of web orders

        /// <summary>
        /// The invoice as the order screens show it: its code (document type and number), its lines
        /// (SKU, units, text), its customer's document, whether it is suspended, its notes and its
        /// shipment's label; null when there is no such invoice.
        /// </summary>
        public FacturaSelectionData GetFactura(EntityID<Factura> factura, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                FacturaSelectionData datos = null;
                using (var cmd = ctx.Comando(@"SELECT f.IDFactura, f.Suspendida, f.Observaciones, c.DocumentoIdentidad, coalesce(td.Nombre, 'Factura') || ' ' || f.IDFactura
                    FROM Factura f LEFT JOIN Cliente c ON c.IDCliente = f.IDCliente LEFT JOIN TipoDocumento td ON td.IDTipoDocumento = f.IDTipoDocumento
                    WHERE f.IDFactura = @id", new { id = factura.ID }))
                using (var r = cmd.ExecuteReader())
                    if (r.Read())
                        datos = new FacturaSelectionData
                        {
                            ID = r.GetInt64(0),
                            Suspendida = r.GetInt64(1) != 0,
                            Observaciones = r.IsDBNull(2) ? null : r.GetString(2),
                            ClienteNroDocumento = r.IsDBNull(3) ? null : r.GetString(3),
                            CodigoGenerado = r.GetString(4),
                            Lineas = new List<FacturaSelectionData.FacturaLineaSelectionData>(),
                        };
                if (datos == null)
                    return null;
                using (var cmd = ctx.Comando(@"SELECT fl.IDSKUEmpresa, fl.Cantidad, coalesce(fl.TextoLinea, trim(coalesce(p.Nombre, '') || ' ' || coalesce(s.Nombre, '')))
                    FROM FacturaLinea fl LEFT JOIN SKUEmpresa se ON se.IDSKUEmpresa = fl.IDSKUEmpresa LEFT JOIN SKU s ON s.IDSKU = se.IDSKU
                    LEFT JOIN Producto p ON p.IDProducto = s.IDProducto WHERE fl.IDFactura = @id ORDER BY fl.IDFacturaLinea", new { id = factura.ID }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        datos.Lineas.Add(new FacturaSelectionData.FacturaLineaSelectionData
                        {
                            IDSKUEmpresa = r.IsDBNull(0) ? (long?)null : r.GetInt64(0),
                            Cantidad = r.GetDouble(1),
                            TextoLinea = r.IsDBNull(2) ? null : r.GetString(2),
                        });
                using (var cmd = ctx.Comando("SELECT IDEnvioVenta, Etiquetas FROM EnvioVenta WHERE IDFactura = @id ORDER BY IDEnvioVenta DESC LIMIT 1", new { id = factura.ID }))
                using (var r = cmd.ExecuteReader())
                    if (r.Read())
                        datos.EnvioVenta = new EnvioVentaSelectionData { ID = r.GetInt64(0), Etiquetas = r.IsDBNull(1) ? null : r.GetString(1) };
                return datos;
            }
        }

        /// <summary>The invoice of the web order; null when it has none.</summary>
        public FacturaSelectionData GetFacturaFromWebOrder(EntityID<OrdenWeb> ordenWeb, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                ExigirOrdenWeb(ctx, ordenWeb.ID);
                var idFactura = ctx.Escalar("SELECT BillID FROM OrdenWeb WHERE IDOrdenWeb = @id", new { id = ordenWeb.ID });
                return idFactura == null || Convert.ToInt64(idFactura) <= 0 ? null : GetFactura(new EntityID<Factura>(Convert.ToInt64(idFactura)), queryHelper);
            }
        }

        /// <summary>The document that cancels the invoice (its contradocument); null when it has none.</summary>
        public FacturaSelectionData GetFacturaAnulacion(EntityID<Factura> factura, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var id = ctx.Escalar("SELECT IDFactura FROM Factura WHERE IDFacturaAnulada = @id ORDER BY IDFactura LIMIT 1", new { id = factura.ID });
                return id == null ? null : GetFactura(new EntityID<Factura>(Convert.ToInt64(id)), queryHelper);
            }
        }

        /// <summary>
        /// Deletes a suspended invoice with its lines, payments and shipments; the web orders and
        /// e-commerce log entries that pointed at it are left without invoice. A finished invoice is
        /// refused.
        /// </summary>
        public void EliminarFacturaSuspendida(EntityID<Factura> factura, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var suspendida = ctx.Escalar("SELECT Suspendida FROM Factura WHERE IDFactura = @id", new { id = factura.ID });
                if (suspendida == null)
                    throw new BusinessException($"No existe la factura {factura.ID}.");
                if (Convert.ToInt64(suspendida) == 0)
                    throw new BusinessException("Sólo se puede eliminar una factura suspendida.");
                ctx.EnTransaccion(() =>
                {
                    var id = new { id = factura.ID };
                    ctx.Ejecutar("UPDATE OrdenWeb SET BillID = NULL WHERE BillID = @id", id);
                    ctx.Ejecutar("UPDATE LogOrdenECommerce SET IdDocumento = NULL WHERE IdDocumento = @id", id);
                    ctx.Ejecutar("DELETE FROM EnvioVenta WHERE IDFactura = @id", id);
                    ctx.Ejecutar("DELETE FROM FacturaMedioPago WHERE IDFactura = @id", id);
                    ctx.Ejecutar("DELETE FROM FacturaLinea WHERE IDFactura = @id", id);
                    ctx.Ejecutar("DELETE FROM Factura WHERE IDFactura = @id", id);
                });
            }
        }

        #endregion

        #region Lookups of the order screens

        /// <summary>
        /// The branches that meet each filter given (a part of the code or name), by name: those of
        /// the company when one is given, of the kind, consignment ones only with soloConsignacion,
        /// deleted ones only with incluirBorradas.
        /// </summary>
        public List<SucursalSelectionData> SearchSucursales(string codigo = null, string nombre = null, EntityID<Empresa> empresa = null, TipoSucursal? tipoSucursal = null,
            bool incluirBorradas = false, bool soloConsignacion = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                LectorFilas.YContiene(f, "Codigo", codigo);
                LectorFilas.YContiene(f, "Nombre", nombre);
                if (empresa != null)
                    f.Y("IDEmpresa = " + f.Param(empresa.ID));
                if (tipoSucursal.HasValue)
                    f.Y("TipoSucursal = " + f.Param(tipoSucursal.Value));
                f.YSi(!incluirBorradas, "Borrado = 0").YSi(soloConsignacion, "EsConsignacion = 1");
                return LectorFilas.Leer<SucursalSelectionData>(ctx, $"SELECT IDSucursal AS ID, Nombre FROM Sucursal WHERE {f.Where} ORDER BY Nombre, IDSucursal", f.Parametros);
            }
        }

        /// <summary>
        /// The retail customers (employees too with incluirEmpleados) that meet each filter given,
        /// by surname and name: a part of the name (or of "name surname"), of the surname or of the
        /// e-mail; the identity document whole (documento) or its start (ci), dots, dashes and
        /// blanks aside; a part of the company name or the tax number (razonSocial); active (not
        /// deleted) or not; blacklisted or not; the ID.
        /// </summary>
        public List<ClienteFinalRetailSelectionData> GetClientesRetailByFilters(string nombre = null, string documento = null, string apellido = null, string razonSocial = null,
            string ci = null, bool? isActive = null, bool? isBlackListed = null, bool? incluirEmpleados = null, long? id = null, string email = null, QueryHelper qHelper = null)
        {
            using (var ctx = AbrirContexto(qHelper))
            {
                var f = new FiltroSql();
                var clases = new List<string> { nameof(ClienteRetail), nameof(ClienteFinalRetail) };
                if (incluirEmpleados == true)
                    clases.Add(nameof(Empleado));
                f.Y($"Discriminador IN ({f.Lista(clases)})");
                const string documentoNormalizado = "replace(replace(replace(coalesce(DocumentoIdentidad, ''), '.', ''), '-', ''), ' ', '')";
                if (!string.IsNullOrWhiteSpace(nombre))
                {
                    var texto = f.Contiene(nombre);
                    f.Y($"Nombre LIKE {texto} ESCAPE '\\' OR (Nombre || ' ' || coalesce(Apellido, '')) LIKE {texto} ESCAPE '\\'");
                }
                LectorFilas.YContiene(f, "Apellido", apellido);
                if (!string.IsNullOrWhiteSpace(documento))
                    f.Y($"{documentoNormalizado} = {f.Param(documento.QuitSpaces_Dots_Dash())}");
                if (!string.IsNullOrWhiteSpace(ci))
                    f.Y($"{documentoNormalizado} LIKE {f.Param(ci.QuitSpaces_Dots_Dash().Replace("%", "").Replace("_", "") + "%")}");
                if (!string.IsNullOrWhiteSpace(razonSocial))
                    f.Y($"EmpresaCliente LIKE {f.Contiene(razonSocial)} ESCAPE '\\' OR replace(coalesce(NumeroRegistroImpositivo, ''), ' ', '') = {f.Param(razonSocial.Replace(" ", ""))}");
                LectorFilas.YContiene(f, "Email", email);
                if (isActive.HasValue)
                    f.Y("Borrado = " + f.Param(!isActive.Value));
                if (isBlackListed.HasValue)
                    f.Y("ListaNegra = " + f.Param(isBlackListed.Value));
                if (id.HasValue)
                    f.Y("IDCliente = " + f.Param(id.Value));
                return LectorFilas.Leer<ClienteFinalRetailSelectionData>(ctx, $@"SELECT IDCliente AS ID, Nombre, Apellido, DocumentoIdentidad, Celular, Email FROM Cliente
                    WHERE {f.Where} ORDER BY Apellido, Nombre, IDCliente", f.Parametros);
            }
        }

        /// <summary>
        /// The SKU with its SKU and product, company product, quality, barcodes and size (and the
        /// category values with incluirCategorias, the product's main image with incluirImagen);
        /// an inactive one only with includeIsActivo_FALSE. Null when there is none.
        /// </summary>
        public SKUEmpresa GetSKUEmpresaByID(EntityID<SKUEmpresa> skuEmpresa, bool includeIsActivo_FALSE = false, bool incluirCategorias = false,
            QueryHelper queryHelper = null, bool incluirImagen = false)
        {
            var sku = GetSKUsEmpresaByIDs(new List<EntityID<SKUEmpresa>> { skuEmpresa }, includeIsActivo_FALSE, queryHelper, incluirCategorias).FirstOrDefault();
            if (sku != null && incluirImagen)
                LoadPropertiesIfNull(sku, queryHelper, x => x.ProductoEmpresa.Producto.ImagenPrincipal);
            return sku;
        }

        #endregion
    }
}
