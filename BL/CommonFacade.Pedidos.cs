/*
 * Lists, edits and moves orders between branches through their states, and lists, prices and
 * prints merchandise loans. Every order action first reads the order's number, state and picking
 * user through PedidoPorID, which throws EntityNotFoundException for a missing ID, and checks that
 * state before it writes. Plain state changes go through CambiarEstadoPedido with the states they
 * may start from. ReplicarPedido copies rows in SQL with the column list from ColumnasCopiables,
 * so new columns are copied without code changes. Searches build their WHERE clause in a
 * FiltroSql, and values reach SQL only as parameters from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The order search (PedidoSelection) and the loan search (PrestamoSelection). An order between
    /// branches goes Pendiente (the requester, its destination, prepares it) to Enviado (the
    /// requester confirms it) to Recibido (its origin accepts it; then it is picked and served by
    /// delivery notes) to Cerrado; it can step back one state and a closed order can be opened again.
    /// </summary>
    public partial class CommonFacade
    {
        #region Orders

        /// <summary>
        /// The orders by ID, origin and destination branch, customer, state, days (both whole),
        /// destination warehouse, picking user, external number and season (of a line's SKU or
        /// product), of the session company, newest first, with their lines. The cancelled ones
        /// only with mostrarCancelados; those the requester has not confirmed yet (Pendiente) only
        /// with mostrarSinAceptarPorSolicitante or when that state is asked for.
        /// </summary>
        public List<PedidoSelectionData> GetPedidosByFilter(EntityID<Pedido> pedido, EntityID<Sucursal> sucursalOrigen, EntityID<Sucursal> sucursalDestino, EntityID<ClienteMayorista> cliente,
            EstadoPedido? estado, DateTime? fechaDesde, DateTime? fechaHasta, EntityID<Deposito> depositoDestino, EntityID<Usuario> usuarioPicking, bool mostrarCancelados,
            string nroPedidoExterno, bool mostrarSinAceptarPorSolicitante, EntityID<Temporada> temporada, QueryHelper queryHelper = null)
        {
            // Each f.Y adds one condition, and the conditions are ANDed. f.Param registers a value
            // in f.Parametros and returns its placeholder, which is appended to the condition
            // text.
            var f = new FiltroSql();
            if (pedido != null)
                f.Y("p.IDPedido = " + f.Param(pedido.ID));
            if (sucursalOrigen != null)
                f.Y("p.IDSucursalOrigen = " + f.Param(sucursalOrigen.ID));
            if (sucursalDestino != null)
                f.Y("p.IDSucursalDestino = " + f.Param(sucursalDestino.ID));
            if (cliente != null)
                f.Y("p.IDCliente = " + f.Param(cliente.ID));
            // When a state is given it is the only filter on state, so asking for Pendiente shows
            // those orders whatever mostrarSinAceptarPorSolicitante says. Without a state,
            // Pendiente orders are hidden unless that flag is set.
            if (estado.HasValue)
                f.Y("p.EstadoPedido = " + f.Param(estado.Value));
            else if (!mostrarSinAceptarPorSolicitante)
                f.Y("p.EstadoPedido <> " + f.Param(EstadoPedido.Pendiente));
            // The lower bound is cut to midnight, so orders from earlier that same day still
            // match.
            if (fechaDesde.HasValue)
                f.Y("p.Fecha >= " + f.Param(fechaDesde.Value.Date));
            // The upper bound becomes the midnight that starts the next day and is exclusive. A
            // fechaHasta at 15:30 still lets in an order of that day made at 23:59.
            if (fechaHasta.HasValue)
                f.Y("p.Fecha < " + f.Param(fechaHasta.Value.Date.AddDays(1)));
            if (depositoDestino != null)
                f.Y("p.IDDepositoDestino = " + f.Param(depositoDestino.ID));
            if (usuarioPicking != null)
                f.Y("p.IDUsuarioPicking = " + f.Param(usuarioPicking.ID));
            // Cancelled orders are filtered out unless mostrarCancelados is set.
            f.YSi(!mostrarCancelados, "p.Cancelado = 0");
            LectorFilas.YContiene(f, "p.NroPedidoExterno", nroPedidoExterno);
            // An order matches when any of its lines belongs to the season, either through its own
            // SKU or through that SKU's product. The LEFT JOIN keeps SKUs with no product, which
            // can then match only by their own season.
            if (temporada != null)
                f.Y($@"EXISTS (SELECT 1 FROM PedidoSKU ps JOIN SKUEmpresa se ON se.IDSKUEmpresa = ps.IDSKUEmpresa JOIN SKU s ON s.IDSKU = se.IDSKU
                    LEFT JOIN Producto pr ON pr.IDProducto = s.IDProducto
                    WHERE ps.IDPedido = p.IDPedido AND (s.IDTemporada = {f.Param(temporada.ID)} OR pr.IDTemporada = {f.Param(temporada.ID)}))");
            // With a session company, this lets through that company's orders and those that have
            // no company.
            if (Empresa != null)
                f.Y("p.IDEmpresa IS NULL OR p.IDEmpresa = " + f.Param(Empresa.ID));
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Headers are read first, newest first, and the higher ID comes first between
                // orders of the same date.
                var pedidos = LectorFilas.Leer<PedidoSelectionData>(ctx, $@"SELECT p.IDPedido AS ID, p.SerieYNroInterno, p.Descripcion, p.IDMoneda, p.IDSucursalOrigen, p.IDSucursalDestino,
                        p.IDDepositoDestino, u.NombreUsuario AS UsuarioPicking, p.EstadoPedido
                    FROM Pedido p LEFT JOIN Usuario u ON u.IDUsuario = p.IDUsuarioPicking
                    WHERE {f.Where} ORDER BY p.Fecha DESC, p.IDPedido DESC", f.Parametros);
                // The lines use a separate filter. fl.Lista turns the order IDs into one parameter
                // each in the IN list, so one query reads the lines of every order found.
                var fl = new FiltroSql();
                // Each line is kept with its order ID, so the lines can be handed out to their
                // orders after the single query.
                var lineas = new List<Tuple<long, PedidoSelectionData.PedidoLineaSelectionData>>();
                // Lines are read in IDPedidoSKU order, and the per-order Where below keeps that
                // order. The pending quantity is Cantidad minus CantidadServida, so a line of 10
                // units with 4 served shows 6.
                using (var cmd = ctx.Comando($@"SELECT IDPedido, IDSKUEmpresa, Cantidad, CantidadServida, PrecioUnitarioIvaInc FROM PedidoSKU
                    WHERE IDPedido IN ({fl.Lista(pedidos.Select(x => x.ID))}) ORDER BY IDPedidoSKU", fl.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        lineas.Add(Tuple.Create(r.GetInt64(0), new PedidoSelectionData.PedidoLineaSelectionData
                        {
                            IDSKUEmpresa = r.GetInt64(1),
                            Cantidad = r.GetDouble(2),
                            CantidadPendiente = r.GetDouble(2) - r.GetDouble(3),
                            PrecioUnitarioIvaInc = (decimal)r.GetDouble(4),
                        }));
                // All SKUs of all lines are loaded in one call, keyed by ID. Incluir then fills
                // their SKU with size and product, and their internal code, so the lines need no
                // further queries.
                var skus = ctx.PorIDs(typeof(SKUEmpresa), lineas.Select(x => x.Item2.IDSKUEmpresa));
                ctx.Incluir(skus.Values, new[] { new[] { "SKU", "Talle" }, new[] { "SKU", "Producto" }, new[] { "CodigoInterno" } }, false);
                foreach (var p in pedidos)
                {
                    // This filters the full line list once per order, so the work grows with
                    // orders times lines.
                    p.Lineas = lineas.Where(x => x.Item1 == p.ID).Select(x => x.Item2).ToList();
                    foreach (var l in p.Lineas)
                    {
                        // Each line carries its order's series and number text, plus its loaded
                        // SKU.
                        l.Pedido = p.SerieYNroInterno;
                        l.SKUEmpresa = (SKUEmpresa)skus.GetValue(l.IDSKUEmpresa);
                    }
                }
                return pedidos;
            }
        }

        /// <summary>The order with its lines (their SKUs with product, size and code), type and currency.</summary>
        public Pedido GetPedidoForEdit(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            // GetObjectByID loads the paths named by the lambdas. When no order has that ID, this
            // throws instead of returning null.
            return GetObjectByID<Pedido>(pedido.ID, queryHelper, false, x => x.SKUs[0].SKUEmpresa.SKU.Producto, x => x.SKUs[0].SKUEmpresa.SKU.Talle,
                       x => x.SKUs[0].SKUEmpresa.CodigoInterno, x => x.TipoDocumento, x => x.Moneda)
                   ?? throw new EntityNotFoundException(typeof(Pedido), pedido.ID);
        }

        /// <summary>
        /// Saves the order of the edit form with its lines. A new one is numbered next in the
        /// orders' series, dated now and Pendiente; an existing one changes only while Pendiente.
        /// An order needs an origin branch other than its destination and lines with units.
        /// </summary>
        public void SavePedido(Pedido pedido, QueryHelper queryHelper = null)
        {
            // The loaded branch entity wins over the raw ID. An ID of 0 means no origin was
            // chosen.
            var idOrigen = pedido.SucursalOrigen?.ID ?? pedido.IDSucursalOrigen;
            if (idOrigen == 0)
                throw new BusinessException("El pedido debe tener sucursal de origen.");
            // The destination is resolved the same way. Since the origin is non-zero here, an
            // order with the same branch at both ends is rejected.
            if ((pedido.SucursalDestino?.ID ?? pedido.IDSucursalDestino) == idOrigen)
                throw new BusinessException("Una sucursal no puede pedirse mercadería a sí misma.");
            if (pedido.SKUs == null || !pedido.SKUs.Any())
                throw new BusinessException("Un pedido debe tener artículos.");
            // One line with zero or negative units rejects the whole order before anything is
            // written.
            if (pedido.SKUs.Any(x => x.Cantidad <= 0))
                throw new BusinessException("La cantidad de cada artículo del pedido debe ser mayor que cero.");
            // Numbering and saving happen inside one transaction, so a failed save does not leave
            // a number used.
            using (var ctx = AbrirContexto(queryHelper))
            {
                ctx.EnTransaccion(() =>
                {
                    if (pedido.ID != 0)
                    {
                        // The state is read from the database, not from the object passed in. A
                        // form opened before the order was confirmed therefore cannot overwrite
                        // it.
                        var fila = PedidoPorID(ctx, pedido.ID);
                        if (fila.EstadoPedido != EstadoPedido.Pendiente)
                            throw new BusinessException($"El pedido {fila.SerieYNroInterno} está {fila.EstadoPedido} y ya no se puede modificar.");
                    }
                    else
                    {
                        // Only new orders get SeriePedidos, its next number, the formatted series
                        // and number, the current time, Pendiente and the session company (null
                        // without one).
                        pedido.SerieInterna = SeriePedidos;
                        pedido.NumeroInterno = SiguienteNumeroPedido(ctx, SeriePedidos);
                        pedido.SerieYNroInterno = NumeroDocumento(SeriePedidos, pedido.NumeroInterno);
                        pedido.Fecha = DateTime.Now;
                        pedido.EstadoPedido = EstadoPedido.Pendiente;
                        pedido.IDEmpresa = Empresa?.ID;
                        // The document type is set only when TipoDocumentoPedido finds one.
                        // Otherwise whatever the object holds is saved.
                        var tipo = TipoDocumentoPedido(ctx);
                        if (tipo != null)
                            pedido.IDTipoDocumento = tipo.Value;
                    }
                    // An existing order keeps the number, date and state the object carries; only
                    // the Pendiente check above guards it.
                    ctx.Guardar(pedido);
                });
            }
        }

        /// <summary>The order as it prints: GetPedidoForEdit plus the quality of each SKU.</summary>
        public Pedido LoadPedidoPropertiesForImpresion(long idPedido, QueryHelper queryHelper = null)
        {
            // GetPedidoForEdit already throws for a missing order. LoadPropertiesIfNull then adds
            // each SKU's quality where it is not loaded yet.
            var pedido = GetPedidoForEdit(new EntityID<Pedido>(idPedido), queryHelper);
            LoadPropertiesIfNull(pedido, queryHelper, x => x.SKUs[0].SKUEmpresa.Calidad);
            return pedido;
        }

        /// <summary>Puts in each line the units of its SKU in the branch (the sum of its warehouses).</summary>
        public void LoadStockIntoLineasPedido(IEnumerable<PedidoSKU> lineas, long idSucursal, QueryHelper queryHelper = null)
        {
            // A null sequence acts as empty. The list is built once so the same line objects are
            // read and then updated in place.
            var lista = (lineas ?? Enumerable.Empty<PedidoSKU>()).ToList();
            // Each SKU is asked for only once, even when several lines share it.
            var skus = lista.Select(x => x.IDSKUEmpresa).Distinct().Select(id => new SKUEmpresaSelectionData { ID = id }).ToList();
            // Stock is asked for the one branch only. ToDictionary needs a single row per SKU and
            // throws on a repeated IDSkuEmpresa.
            var stock = GetConsultaStockSKUsEmpresa(skus, new List<long> { idSucursal }, false, queryHelper: queryHelper).ToDictionary(x => x.IDSkuEmpresa, x => x.CantDeposito);
            foreach (var l in lista)
                l.Stock = stock.TryGetValue(l.IDSKUEmpresa, out var cantidad) ? cantidad : 0;
        }

        /// <summary>
        /// A new order (Pendiente, dated now, with the next number of its series) with the
        /// header and lines of the original, none of them served yet.
        /// </summary>
        public Pedido ReplicarPedido(Pedido original, QueryHelper queryHelper = null)
        {
            // The new ID is declared outside the transaction lambda so the reload after commit can
            // use it.
            long nuevo = 0;
            using (var ctx = AbrirContexto(queryHelper))
            {
                // The original is read before the transaction, so a missing order throws before
                // anything is written. It also supplies the series to number in.
                var fila = PedidoPorID(ctx, original.ID);
                ctx.EnTransaccion(() =>
                {
                    // The copy is numbered in the original's series, which may differ from the
                    // SeriePedidos that SavePedido uses.
                    var numero = SiguienteNumeroPedido(ctx, fila.SerieInterna);
                    var columnas = ColumnasCopiables(ctx, "Pedido", "IDPedido");
                    // State, date, number and series text come from parameters. Cancelado is reset
                    // to 0 and the picking user cleared. Every other column is copied unchanged,
                    // in brackets so column names that clash with SQL words still work.
                    var valores = columnas.Select(c =>
                        c == "EstadoPedido" ? "@estado" : c == "Fecha" ? "@fecha" : c == "NumeroInterno" ? "@numero" : c == "SerieYNroInterno" ? "@serieNumero"
                        : c == "Cancelado" ? "0" : c == "IDUsuarioPicking" ? "NULL" : $"[{c}]");
                    // The INSERT copies the single original row, and last_insert_rowid() in the
                    // same command returns the new order's ID. Escalar yields it as an object,
                    // hence Convert.
                    nuevo = Convert.ToInt64(ctx.Escalar($@"INSERT INTO Pedido ({string.Join(", ", columnas.Select(c => $"[{c}]"))}) SELECT {string.Join(", ", valores)} FROM Pedido WHERE IDPedido = @id;
                        SELECT last_insert_rowid()", new
                    {
                        estado = EstadoPedido.Pendiente,
                        fecha = DateTime.Now,
                        numero,
                        serieNumero = NumeroDocumento(fila.SerieInterna, numero),
                        id = original.ID,
                    }));
                    // Lines are copied to the new order with CantidadServida 0 and every other
                    // column unchanged.
                    var columnasLinea = ColumnasCopiables(ctx, "PedidoSKU", "IDPedidoSKU");
                    var valoresLinea = columnasLinea.Select(c => c == "IDPedido" ? "@nuevo" : c == "CantidadServida" ? "0" : $"[{c}]");
                    // The copy is ordered by IDPedidoSKU, so the new lines keep the original line
                    // order. Searches sort lines by that same key.
                    ctx.Ejecutar($@"INSERT INTO PedidoSKU ({string.Join(", ", columnasLinea.Select(c => $"[{c}]"))}) SELECT {string.Join(", ", valoresLinea)} FROM PedidoSKU
                        WHERE IDPedido = @id ORDER BY IDPedidoSKU", new { nuevo, id = original.ID });
                });
            }
            // The new order is read back with its lines and related data after commit.
            return GetPedidoForEdit(new EntityID<Pedido>(nuevo), queryHelper);
        }

        /// <summary>Deletes the order with its lines, unless a delivery note serves it.</summary>
        public void BorrarPedido(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // This throws for a missing order before the served check.
                var fila = PedidoPorID(ctx, pedido.ID);
                // The count adds the delivery notes that point to the order and the lines with
                // served units. One line with 2 units served and no delivery note still gives 1
                // and blocks the delete.
                var servido = Convert.ToInt64(ctx.Escalar(@"SELECT (SELECT count(*) FROM Remito WHERE IDPedido = @id)
                    + (SELECT count(*) FROM PedidoSKU WHERE IDPedido = @id AND CantidadServida <> 0)", new { id = pedido.ID }));
                if (servido > 0)
                    throw new BusinessException($"No se puede eliminar el pedido {fila.SerieYNroInterno}: ya tiene remitos.");
                // Lines go first and the header second, in one transaction, so a failure leaves
                // both in place.
                ctx.EnTransaccion(() =>
                {
                    ctx.Ejecutar("DELETE FROM PedidoSKU WHERE IDPedido = @id", new { id = pedido.ID });
                    ctx.Ejecutar("DELETE FROM Pedido WHERE IDPedido = @id", new { id = pedido.ID });
                });
            }
        }

        /// <summary>
        /// Steps the order back: Recibido to Enviado (leaving its picking user, and only while no
        /// delivery note served it), Enviado and the other open states to Pendiente. A Pendiente
        /// order has no earlier state and a Cerrado one is opened with AbrirPedido.
        /// </summary>
        public void VolverPedidoAEstadoAnterior(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = PedidoPorID(ctx, pedido.ID);
                // A Pendiente order has no earlier state. A Cerrado one must be reopened with
                // AbrirPedido.
                if (fila.EstadoPedido == EstadoPedido.Pendiente || fila.EstadoPedido == EstadoPedido.Cerrado)
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} está {fila.EstadoPedido} y no puede volver al estado anterior.");
                // Only a Recibido order is checked for served units. Enviado and the other open
                // states step back whatever has been served.
                if (fila.EstadoPedido == EstadoPedido.Recibido
                    && Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM PedidoSKU WHERE IDPedido = @id AND CantidadServida <> 0", new { id = pedido.ID })) > 0)
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} ya tiene unidades remitidas y no puede volver al estado anterior.");
                // Only Recibido goes to Enviado. Every other allowed state, Observado for example,
                // goes straight to Pendiente.
                var anterior = fila.EstadoPedido == EstadoPedido.Recibido ? EstadoPedido.Enviado : EstadoPedido.Pendiente;
                // The same update clears the picking user on every step back, whichever state the
                // order came from.
                ctx.Ejecutar("UPDATE Pedido SET EstadoPedido = @anterior, IDUsuarioPicking = NULL WHERE IDPedido = @id", new { anterior, id = pedido.ID });
            }
        }

        /// <summary>The origin branch accepts a Pendiente, Observado or Enviado order: it becomes Recibido.</summary>
        public void AceptarPedido(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            // Enviado is not required, so the origin branch can accept an order the requester
            // never confirmed.
            CambiarEstadoPedido(pedido.ID, EstadoPedido.Recibido, queryHelper, EstadoPedido.Pendiente, EstadoPedido.Observado, EstadoPedido.Enviado);
        }

        /// <summary>The requester confirms a Pendiente or Observado order: it becomes Enviado.</summary>
        public void ConfirmarPedidoPorSolicitante(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            // Recibido and Cerrado orders are refused, so a confirmation cannot pull an order
            // back.
            CambiarEstadoPedido(pedido.ID, EstadoPedido.Enviado, queryHelper, EstadoPedido.Pendiente, EstadoPedido.Observado);
        }

        /// <summary>Opens a Cerrado order again: it becomes Recibido.</summary>
        public void AbrirPedido(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            // Only Cerrado orders reopen, and always to Recibido.
            CambiarEstadoPedido(pedido.ID, EstadoPedido.Recibido, queryHelper, EstadoPedido.Cerrado);
        }

        /// <summary>Closes an order; one already closed stays so.</summary>
        public void CerrarPedido(EntityID<Pedido> pedido, QueryHelper queryHelper = null)
        {
            // Every value of the enum is allowed as the starting state, so closing never fails on
            // state; closing a Cerrado order writes the same value again.
            CambiarEstadoPedido(pedido.ID, EstadoPedido.Cerrado, queryHelper, (EstadoPedido[])Enum.GetValues(typeof(EstadoPedido)));
        }

        /// <summary>Gives a Recibido order without one the user that picks it.</summary>
        public void AsingarUsuarioPickingPedido(long idPedido, long idUsuario, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = PedidoPorID(ctx, idPedido);
                // Picking applies only to received orders.
                if (fila.EstadoPedido != EstadoPedido.Recibido)
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} está {fila.EstadoPedido}: solo se asigna usuario de picking a pedidos recibidos.");
                // UsuarioPicking is the joined user name, so an order whose user row exists counts
                // as assigned.
                if (!string.IsNullOrEmpty(fila.UsuarioPicking))
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} ya tiene el usuario de picking {fila.UsuarioPicking}.");
                // Escalar returns null when no row matches, which means the user does not exist.
                if (ctx.Escalar("SELECT IDUsuario FROM Usuario WHERE IDUsuario = @idUsuario", new { idUsuario }) == null)
                    throw new EntityNotFoundException(typeof(Usuario), idUsuario);
                ctx.Ejecutar("UPDATE Pedido SET IDUsuarioPicking = @idUsuario WHERE IDPedido = @idPedido", new { idUsuario, idPedido });
            }
        }

        /// <summary>Takes the picking user off a Recibido order that has one.</summary>
        public void DesasingarUsuarioPickingPedido(long idPedido, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = PedidoPorID(ctx, idPedido);
                // A state other than Recibido and a missing user both give the same message.
                if (fila.EstadoPedido != EstadoPedido.Recibido || string.IsNullOrEmpty(fila.UsuarioPicking))
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} no tiene usuario de picking asignado.");
                ctx.Ejecutar("UPDATE Pedido SET IDUsuarioPicking = NULL WHERE IDPedido = @idPedido", new { idPedido });
            }
        }

        /// <summary>Replaces the order's observations (its Descripcion).</summary>
        public void ModificarObservacionPedido(long idPedido, string observaciones, QueryHelper queryHelper = null)
        {
            // Ejecutar returns the number of rows changed, and 0 means no order has that ID.
            using (var ctx = AbrirContexto(queryHelper))
                if (ctx.Ejecutar("UPDATE Pedido SET Descripcion = @observaciones WHERE IDPedido = @idPedido", new { observaciones, idPedido }) == 0)
                    throw new EntityNotFoundException(typeof(Pedido), idPedido);
        }

        /// <summary>
        /// Sends the orders (all Pendiente, Enviado or Recibido) to another destination branch and
        /// warehouse (one of that branch's), all or none.
        /// </summary>
        public void AsignarSucursalYDepositoPedido(List<long> idsPedidos, long idSucursal, long idDeposito, QueryHelper queryHelper = null)
        {
            // Cerrado and Observado orders, among others not listed, cannot be moved.
            var permitidos = new[] { EstadoPedido.Pendiente, EstadoPedido.Enviado, EstadoPedido.Recibido };
            using (var ctx = AbrirContexto(queryHelper))
            {
                // The warehouse must exist and must belong to the chosen branch, checked once
                // before any order changes.
                var sucursalDeposito = ctx.Escalar("SELECT IDSucursal FROM Deposito WHERE IDDeposito = @idDeposito", new { idDeposito })
                    ?? throw new EntityNotFoundException(typeof(Deposito), idDeposito);
                if (Convert.ToInt64(sucursalDeposito) != idSucursal)
                    throw new BusinessException("El depósito no pertenece a la sucursal elegida.");
                // One transaction covers every order. A refused third order undoes the changes
                // already made to the first two. Repeated IDs are handled once.
                ctx.EnTransaccion(() =>
                {
                    foreach (var id in idsPedidos.Distinct())
                    {
                        var fila = PedidoPorID(ctx, id);
                        if (!permitidos.Contains(fila.EstadoPedido))
                            throw new BusinessException($"El pedido {fila.SerieYNroInterno} está {fila.EstadoPedido} y no se puede cambiar de sucursal.");
                        ctx.Ejecutar("UPDATE Pedido SET IDSucursalDestino = @idSucursal, IDDepositoDestino = @idDeposito WHERE IDPedido = @id", new { idSucursal, idDeposito, id });
                    }
                });
            }
        }

        /// <summary>
        /// desde lists the states the order may currently be in. The state is checked and then
        /// updated, outside any transaction.
        /// </summary>
        private void CambiarEstadoPedido(long idPedido, EstadoPedido nuevo, QueryHelper queryHelper, params EstadoPedido[] desde)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = PedidoPorID(ctx, idPedido);
                if (!desde.Contains(fila.EstadoPedido))
                    throw new BusinessException($"El pedido {fila.SerieYNroInterno} está {fila.EstadoPedido} y no puede pasar a {nuevo}.");
                ctx.Ejecutar("UPDATE Pedido SET EstadoPedido = @nuevo WHERE IDPedido = @idPedido", new { nuevo, idPedido });
                // After the update the order is fetched through PorIDs, whose result is read by
                // the same ID, and refreshed from the database.
                ctx.Refrescar(ctx.PorIDs(typeof(Pedido), new[] { idPedido })[idPedido]);
            }
        }

        /// <summary>
        /// A light row for the checks above. UsuarioPicking holds the picking user's name from a
        /// LEFT JOIN, so it is null when no user is assigned.
        /// </summary>
        private class FilaPedido
        {
            public long ID { get; set; }
            public string SerieInterna { get; set; }
            public string SerieYNroInterno { get; set; }
            public EstadoPedido EstadoPedido { get; set; }
            public string UsuarioPicking { get; set; }
        }

        /// <summary>
        /// The LEFT JOIN keeps orders with no picking user. No row means the order does not exist
        /// and throws EntityNotFoundException.
        /// </summary>
        private static FilaPedido PedidoPorID(Contexto ctx, long id)
        {
            return LectorFilas.Leer<FilaPedido>(ctx, @"SELECT p.IDPedido AS ID, p.SerieInterna, p.SerieYNroInterno, p.EstadoPedido, u.NombreUsuario AS UsuarioPicking
                    FROM Pedido p LEFT JOIN Usuario u ON u.IDUsuario = p.IDUsuarioPicking WHERE p.IDPedido = @id", new { id })
                .FirstOrDefault() ?? throw new EntityNotFoundException(typeof(Pedido), id);
        }

        /// <summary>The columns of the table but its key, to copy a row whatever columns later sections add.</summary>
        private static List<string> ColumnasCopiables(Contexto ctx, string tabla, string clave)
        {
            var columnas = new List<string>();
            using (var cmd = ctx.Comando($"SELECT name FROM pragma_table_info('{tabla}')"))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    if (!string.Equals(r.GetString(0), clave, StringComparison.OrdinalIgnoreCase))
                        columnas.Add(r.GetString(0));
            return columnas;
        }

        #endregion

        #region Loans

        /// <summary>
        /// The loans (one row per SKU lent) by ID, customer, time (the bounds as given, both
        /// included) and branch; with soloPendientes those with units neither returned nor
        /// invoiced. With getAllData each row carries its SKU's data.
        /// </summary>
        public List<PrestamoMercaderiaSelectionData> GetPrestamosByFilter(EntityID<PrestamoMercaderia> prestamo, EntityID<Cliente> cliente, DateTime? fechaDesde, DateTime? fechaHasta,
            bool soloPendientes, EntityID<Sucursal> sucursalIDEntity = null, bool getAllData = false, QueryHelper queryHelper = null)
        {
            // Loan conditions name columns of the single PrestamoMercaderia table, without an
            // alias.
            var f = new FiltroSql();
            if (prestamo != null)
                f.Y("IDPrestamoMercaderia = " + f.Param(prestamo.ID));
            if (cliente != null)
                f.Y("IDCliente = " + f.Param(cliente.ID));
            // Unlike the order search, both bounds are used exactly as given. A fechaHasta at
            // midnight therefore leaves out the rest of that day.
            if (fechaDesde.HasValue)
                f.Y("Fecha >= " + f.Param(fechaDesde.Value));
            if (fechaHasta.HasValue)
                f.Y("Fecha <= " + f.Param(fechaHasta.Value));
            if (sucursalIDEntity != null)
                f.Y("IDSucursal = " + f.Param(sucursalIDEntity.ID));
            // A loan is pending while units are neither returned nor invoiced. With 5 lent, 2
            // returned and 3 invoiced the result is 0, and the row is left out.
            f.YSi(soloPendientes, "Cantidad - CantidadDevuelta - CantidadFacturada > 0");
            using (var ctx = AbrirContexto(queryHelper))
            {
                // A loan with no currency shows IDMoneda 0.
                var prestamos = LectorFilas.Leer<PrestamoMercaderiaSelectionData>(ctx, $@"SELECT IDPrestamoMercaderia AS ID, Fecha, IDCliente, IDSucursal, coalesce(IDMoneda, 0) AS IDMoneda,
                        IDSKUEmpresa, PrecioUnitario, Comentarios
                    FROM PrestamoMercaderia WHERE {f.Where} ORDER BY Fecha DESC, IDPrestamoMercaderia", f.Parametros);
                // SKU data is fetched only when asked for and when some loan was found. A SKU
                // missing from the result leaves that row's SKUEmpresa unset.
                if (getAllData && prestamos.Count > 0)
                {
                    var skus = GetSKUsEmpresaByIDs(prestamos.Select(x => new EntityID<SKUEmpresa>(x.IDSKUEmpresa)).Distinct().ToList(), true, queryHelper)
                        .ToDictionary(x => x.ID);
                    foreach (var p in prestamos)
                        if (skus.TryGetValue(p.IDSKUEmpresa, out var sku))
                            p.SKUEmpresa = DatoSKU(sku);
                }
                return prestamos;
            }
        }

        /// <summary>
        /// The sale price (VAT included) of each SKU that has one in the price list (the branch's
        /// first current list when none is given; the session's branch when none is given either),
        /// in the currency when one is given. SKUs without a price are left out.
        /// </summary>
        public List<KeyValuePair<long, decimal>> GetPreciosSKUsEmpresaForSales(List<long> idsSKUsEmpresa, long idCliente, Moneda moneda, EntityID<ListaPrecio> listaPrecio, Sucursal sucursal,
            QueryHelper queryHelper = null)
        {
            // An empty or null ID list returns an empty result without opening a context.
            var resultado = new List<KeyValuePair<long, decimal>>();
            if (idsSKUsEmpresa == null || idsSKUsEmpresa.Count == 0)
                return resultado;
            if (listaPrecio == null)
            {
                // The branch is the argument, else the session branch. Without either the call
                // throws.
                var idSucursal = sucursal?.ID ?? Sucursal?.ID ?? throw new BusinessException("No hay sucursal de la que tomar la lista de precios.");
                // When the branch has no current list, the result is empty rather than an error.
                listaPrecio = GetPrimeraListaPrecioSucursalVigente(new EntityID<Sucursal>(idSucursal), queryHelper)?.ListaPrecio?.GetEntityID();
                if (listaPrecio == null)
                    return resultado;
            }
            // The list's currency is null when the list or its currency is not found. In that case
            // no conversion is done.
            var idMonedaLista = GetEmptyObjectByID<ListaPrecio>(listaPrecio.ID, queryHelper, false, x => x.Moneda)?.Moneda?.ID;
            var precios = GetPreciosSKU(idsSKUsEmpresa.Distinct().Select(id => new SKUEmpresaSelectionData { ID = id }).ToList(), new List<EntityID<ListaPrecio>> { listaPrecio }, queryHelper);
            // A price of 0 counts as no price, so that SKU is not returned.
            foreach (var p in precios.Where(x => x.PrecioIVAInc != 0))
            {
                var precio = p.PrecioIVAInc;
                // Conversion runs only when both currencies are known and differ. A list in one
                // currency priced for another converts each price through the interbank rate.
                if (moneda != null && idMonedaLista.HasValue && idMonedaLista.Value != moneda.ID)
                    precio = GetPrecioCotizacionInterbancaria(precio, new EntityID<Moneda>(idMonedaLista.Value), moneda.GetEntityID(), queryHelper);
                resultado.Add(new KeyValuePair<long, decimal>(p.IDSKUEmpresa, precio));
            }
            return resultado;
        }

        /// <summary>
        /// Prints the loan ticket in EPL on the printer that the point of sale maps to the loan
        /// document type (PRESTAMO): the customer, each SKU with its units and, with
        /// imprimirPrecios, its price and the total.
        /// </summary>
        public void PrintPrestamo(List<PrestamoMercaderiaSelectionData> prestamos, long? idPOS, bool imprimirPrecios, QueryHelper queryHelper = null)
        {
            // These checks run before the mapping lookup and any database reads.
            if (prestamos == null || prestamos.Count == 0)
                throw new BusinessException("No hay préstamos para imprimir.");
            if (!idPOS.HasValue)
                throw new BusinessException("Para imprimir el préstamo se necesita un punto de venta.");
            // The printer is the one mapped to the PRESTAMO document type at this point of sale. A
            // missing mapping stops printing.
            var mapeo = FindMapeoImpresora(GetTipoDocumentoInterno("PRESTAMO", queryHelper).ID, idPOS.Value, queryHelper)
                ?? throw new BusinessException("No se encontró el mapeo de impresora para imprimir el préstamo.");
            var epl = new ImpresoraEPL.Documento();
            using (var ctx = AbrirContexto(queryHelper))
            {
                // The header uses only the first loan's customer, branch and date, whatever the
                // other rows hold.
                var primero = prestamos.First();
                var cliente = (string)ctx.Escalar("SELECT trim(coalesce(Nombre, '') || ' ' || coalesce(Apellido, '')) FROM Cliente WHERE IDCliente = @id", new { id = primero.IDCliente });
                var sucursal = (string)ctx.Escalar("SELECT Nombre FROM Sucursal WHERE IDSucursal = @id", new { id = primero.IDSucursal });
                epl.Texto(4, "PRESTAMO DE MERCADERIA");
                epl.Texto(2, sucursal);
                epl.Texto(2, $"Fecha: {primero.Fecha:dd/MM/yyyy HH:mm}");
                epl.Texto(2, $"Cliente: {cliente}");
                epl.Linea();
                decimal total = 0;
                foreach (var p in prestamos)
                {
                    // Units are read from the table for each loan. A loan deleted since the search
                    // throws EntityNotFoundException.
                    var cantidad = Convert.ToDouble(ctx.Escalar("SELECT Cantidad FROM PrestamoMercaderia WHERE IDPrestamoMercaderia = @id", new { id = p.ID })
                        ?? throw new EntityNotFoundException(typeof(PrestamoMercaderia), p.ID));
                    // The loaded SKU gives its code and name. Otherwise only the SKU name is read
                    // from the database.
                    var articulo = p.SKUEmpresa != null ? $"{p.SKUEmpresa.CodigoInterno} {p.SKUEmpresa.Nombre}".Trim()
                        : (string)ctx.Escalar("SELECT coalesce(s.Nombre, '') FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU WHERE se.IDSKUEmpresa = @id", new { id = p.IDSKUEmpresa });
                    // The invariant culture prints 2.5 units as "2.5 x" and 3 units as "3 x", with
                    // a point whatever the machine's locale.
                    var texto = string.Format(CultureInfo.InvariantCulture, "{0:0.##} x {1}", cantidad, articulo);
                    if (imprimirPrecios)
                    {
                        // A loan with no price counts as 0. A price of 120.50 for 2 units prints
                        // 241.00 and adds that amount to the total.
                        var precio = p.PrecioUnitario ?? 0;
                        total += precio * (decimal)cantidad;
                        texto += string.Format(CultureInfo.InvariantCulture, "  {0:0.00}", precio * (decimal)cantidad);
                    }
                    epl.Texto(2, texto);
                    if (!string.IsNullOrWhiteSpace(p.Comentarios))
                        epl.Texto(1, p.Comentarios);
                }
                epl.Linea();
                if (imprimirPrecios)
                    epl.Texto(3, string.Format(CultureInfo.InvariantCulture, "Total: {0:0.00}", total));
                // The total is printed only with imprimirPrecios. The signature line is always
                // printed.
                epl.Texto(2, "Firma: ____________________");
            }
            // The ticket is sent after the context is closed, to the printer's system name from
            // the mapping.
            ImpresoraEPL.Enviar(mapeo.NombreImpresoraSistema, epl.ToString());
        }

        #endregion
    }
}
