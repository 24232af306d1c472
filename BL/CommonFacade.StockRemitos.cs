/*
 * Runs delivery notes through their life: reading them for the edit and search screens, building
 * and saving lines, then confirming, delivering, dispatching, receiving and settling differences,
 * plus file import, pre-printed numbering and EPL printing. Each workflow step reads the stored
 * state with EstadoGuardado, not the state on the caller's object, and checks it against one of
 * the static state arrays before it writes anything. The steps read the stored columns and lines
 * through LeerRemito and LineasGuardadas and write stock movements and status updates inside
 * ctx.EnTransaccion. Stock moves through RegistrarMovimiento only when MueveStock allows it for
 * the note's document type. A note must be saved first, because EstadoGuardado refuses an ID with
 * no row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Delivery notes (Remito). A note is saved PENDIENTE (its units are reserved in the origin
    /// warehouse); ConfirmarRemito takes them out of the origin (CONFIRMADO, on their way to the
    /// destination); EntregarRemito records the units actually taken and from where (PREPARADO);
    /// EnviarRemitos dispatches it (ENVIADO); RecepcionarRemito puts the units received in the
    /// destination (TRANSFERIDO, or DIFERENCIAS when they differ from those sent); and
    /// ResolverDiferenciasRemito settles the differences (RESUELTO). Each step starts only from
    /// the state before it. The states that other versions of the screens name (BORRADOR,
    /// Resuelto, ...) are read as the step they stand for.
    /// </summary>
    public partial class CommonFacade
    {
        /// <summary>
        /// States that count as not yet confirmed. SaveRemito lets lines change only in these
        /// states, ConfirmarRemito starts only from them, PrintRemito refuses them, and
        /// UpdateEstadoOrdenWebEnCambioRemito counts them as not dispatched. NODEFINIDO is listed,
        /// so a stored note with no state still counts as pending.
        /// </summary>
        internal static readonly EstadoRemito[] EstadosPendientes =
            { EstadoRemito.NODEFINIDO, EstadoRemito.BORRADOR, EstadoRemito.PENDIENTE, EstadoRemito.VALIDANDO, EstadoRemito.PRERREMITO, EstadoRemito.PreRemito, EstadoRemito.Desgenerado };

        /// <summary>
        /// Holds exactly the members of EstadosConfirmados, EstadosPreparados and EstadosEnviados
        /// together: units that have left the origin but have not been received. A state added to
        /// one of those three arrays must be added here too for the sets to stay aligned.
        /// </summary>
        internal static readonly EstadoRemito[] EstadosEnCamino =
            { EstadoRemito.CONFIRMADO, EstadoRemito.Confirmada, EstadoRemito.AEnviar, EstadoRemito.PREPARADO, EstadoRemito.SURTIDO, EstadoRemito.Surtido,
              EstadoRemito.ENVIADO, EstadoRemito.Enviada, EstadoRemito.DESPACHADO, EstadoRemito.Resuelto };

        /// <summary>
        /// The states EntregarRemito starts from. EplRemito also tests this set to print the units
        /// to send, because CantidadEnviada is only written at delivery.
        /// </summary>
        private static readonly EstadoRemito[] EstadosConfirmados = { EstadoRemito.CONFIRMADO, EstadoRemito.Confirmada, EstadoRemito.AEnviar };

        /// <summary>
        /// The states EnviarRemitos accepts for dispatch.
        /// </summary>
        private static readonly EstadoRemito[] EstadosPreparados = { EstadoRemito.PREPARADO, EstadoRemito.SURTIDO, EstadoRemito.Surtido };

        /// <summary>
        /// The states RecepcionarRemito accepts for reception.
        /// </summary>
        private static readonly EstadoRemito[] EstadosEnviados = { EstadoRemito.ENVIADO, EstadoRemito.Enviada, EstadoRemito.DESPACHADO, EstadoRemito.Resuelto };

        /// <summary>
        /// The states ResolverDiferenciasRemito starts from; RecepcionarRemito writes DIFERENCIAS
        /// when received units differ from sent ones.
        /// </summary>
        private static readonly EstadoRemito[] EstadosConDiferencias = { EstadoRemito.DIFERENCIAS, EstadoRemito.RecepcionConDiferencias };

        #region Reading

        /// <summary>
        /// The note with what its edit screen shows: document type (with its authorised roles),
        /// warehouses with their branches (with the branches' warehouses) and addresses, customer,
        /// order, confirming user, and each line's SKU (product, image, size, quality, barcodes) and
        /// the order line it serves.
        /// </summary>
        public Remito GetRemitoForEdit(EntityID<Remito> remito, QueryHelper queryHelper = null)
        {
            // The expressions name the related data loaded together with the note; GetObjectByID's
            // result is null for an unknown ID, which the next check returns as is.
            var r = GetObjectByID<Remito>(remito.ID, queryHelper, false,
                x => x.TipoDocumento.RolesAutorizados,
                x => x.DepositoOrigen.Sucursal.Direccion,
                x => x.DepositoOrigen.Sucursal.Depositos,
                x => x.DepositoOrigen.UbicacionDefault,
                x => x.DepositoDestino.Sucursal.Direccion,
                x => x.DepositoDestino.Sucursal.Depositos[0].SucursalesDepositoVentas,
                x => x.DepositoDestino.Direccion,
                x => x.UsuarioConfirmacion.Empleado,
                x => x.Lineas[0].PedidoSKUAbastece);
            if (r == null)
                return null;
            // All the lines' SKUs are loaded in one batch for the distinct IDs and keyed by ID, so
            // lines sharing an SKU share one loaded object; a null Lineas collection gives an
            // empty batch.
            var skus = CargarSKUsEmpresa((r.Lineas ?? new TrackableCollection<RemitoLinea>()).Select(x => x.IDSKUEmpresa).Distinct().ToList(), queryHelper, true).ToDictionary(x => x.ID);
            LoadPropertiesIfNull(r, queryHelper, x => x.Lineas[0].SKUEmpresa.ProductoEmpresa.Producto.ImagenPrincipal);
            // Each line takes the batch-loaded SKU, falling back to the SKU object it already had
            // when the lookup gives null.
            foreach (var l in r.Lineas ?? new TrackableCollection<RemitoLinea>())
                l.SKUEmpresa = skus.GetValue(l.IDSKUEmpresa) ?? l.SKUEmpresa;
            return r;
        }

        /// <summary>
        /// The notes that meet the filters (each one that is set), newest first, as search rows
        /// with their lines and total (price times units to send).
        /// </summary>
        public List<RemitoSelectionData> GetRemitosByFilter(EntityID<Remito> remito, EntityID<Sucursal> sucursalOrigen = null, EntityID<Sucursal> sucursalDestino = null,
            EntityID<Deposito> depositoOrigen = null, EntityID<Deposito> depositoDestino = null, EstadoRemito? estado = null, DateTime? fechaDesde = null,
            DateTime? fechaHasta = null, EntityID<Cliente> cliente = null, EntityID<TipoDocumento> tipoDocumento = null, long? numero = null, QueryHelper queryHelper = null)
        {
            // Each filter that is set adds one condition; its value goes through f.Param, whose
            // result is placed in the SQL text while the values travel in f.Parametros.
            var f = new FiltroSql();
            if (remito != null)
                f.Y("IDRemito = " + f.Param(remito.ID));
            // Remito stores only warehouse IDs, so a branch filter selects the notes whose
            // warehouse belongs to that branch through a subquery on Deposito.
            if (sucursalOrigen != null)
                f.Y("IDDepositoOrigen IN (SELECT IDDeposito FROM Deposito WHERE IDSucursal = " + f.Param(sucursalOrigen.ID) + ")");
            if (sucursalDestino != null)
                f.Y("IDDepositoDestino IN (SELECT IDDeposito FROM Deposito WHERE IDSucursal = " + f.Param(sucursalDestino.ID) + ")");
            if (depositoOrigen != null)
                f.Y("IDDepositoOrigen = " + f.Param(depositoOrigen.ID));
            if (depositoDestino != null)
                f.Y("IDDepositoDestino = " + f.Param(depositoDestino.ID));
            // Compares the stored enum value, so filtering by one spelling of a state, such as
            // ENVIADO, does not match notes stored under another, such as Enviada.
            if (estado.HasValue)
                f.Y("EstadoRemito = " + f.Param(estado.Value));
            // Both date bounds are inclusive. SaveRemito stamps DateTime.Now, so a fechaHasta at
            // midnight leaves out notes dated later that same day.
            if (fechaDesde.HasValue)
                f.Y("FechaDocumento >= " + f.Param(fechaDesde.Value));
            if (fechaHasta.HasValue)
                f.Y("FechaDocumento <= " + f.Param(fechaHasta.Value));
            if (cliente != null)
                f.Y("IDCliente = " + f.Param(cliente.ID));
            if (tipoDocumento != null)
                f.Y("IDTipoDocumento = " + f.Param(tipoDocumento.ID));
            if (numero.HasValue)
                f.Y("NumeroInterno = " + f.Param(numero.Value));
            // The branches and the lines' SKU codes are loaded here because DatosRemito reads them
            // for the names and barcodes of each row.
            var remitos = GetObjects<Remito>(f.Where, f.Parametros, queryHelper, false, true,
                x => x.DepositoOrigen.Sucursal, x => x.DepositoDestino.Sucursal, x => x.Lineas[0].SKUEmpresa.CodigoInterno);
            // Sorted in memory: newest FechaDocumento first, and on equal dates the higher ID
            // first.
            return remitos.OrderByDescending(x => x.FechaDocumento).ThenByDescending(x => x.ID).Select(DatosRemito).ToList();
        }

        /// <summary>Whether the note is the one that closes its web order.</summary>
        public bool EsRemitoFinalOrdenWeb(EntityID<Remito> remito, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // A null result means no row for that ID, which is reported as a missing note.
                var valor = ctx.Escalar("SELECT EsFinalOrdenWeb FROM Remito WHERE IDRemito = @id", new { id = remito.ID });
                if (valor == null)
                    throw new BusinessException($"No existe el remito {remito.ID}.");
                // Any nonzero stored value counts as true.
                return Convert.ToInt64(valor) != 0;
            }
        }

        #endregion

        #region Editing

        /// <summary>
        /// A new line of the note for the SKU and units (added to its lines), priced with the first
        /// current price list of the origin branch; the SKU comes with what the line shows (its
        /// product and image, and the category values).
        /// </summary>
        public RemitoLinea CreateRemitoLinea(Sucursal sucursalOrigen, SKUEmpresa skuEmpresa, Remito remito, double cantidad, List<CategoriaProducto> categorias, QueryHelper queryHelper = null)
        {
            // Reported as ErrorDeProgramacionException rather than BusinessException: a null SKU
            // is a caller error, not a user one.
            if (skuEmpresa == null)
                throw new ErrorDeProgramacionException("No se puede crear una línea de remito sin artículo.");
            // Loads what the line shows: product image, product, size, internal code, quality, SKU
            // values and the product's category values.
            LoadPropertiesIfNull(skuEmpresa, queryHelper, x => x.ProductoEmpresa.Producto.ImagenPrincipal, x => x.SKU.Producto, x => x.SKU.Talle,
                x => x.CodigoInterno, x => x.Calidad, x => x.SKU.Valores, x => x.SKU.Producto.ValoresCategoria);
            // The line has ID 0 and is not saved here; SaveRemito inserts it with the note.
            var linea = new RemitoLinea { SKUEmpresa = skuEmpresa, IDSKUEmpresa = skuEmpresa.ID, CantidadEnviar = cantidad };
            if (sucursalOrigen != null)
            {
                // Prices the line with the first current price list of the origin branch. With no
                // branch, no list or no price found, PrecioUnitario keeps its default.
                var lista = GetPrimeraListaPrecioSucursalVigente(sucursalOrigen.GetEntityID(), queryHelper);
                if (lista?.ListaPrecio != null)
                {
                    // Asks GetPreciosSKU for one SKU on one list and takes the VAT-included price
                    // of the first result.
                    var precio = GetPreciosSKU(new List<SKUEmpresaSelectionData> { DatoSKU(skuEmpresa) }, new List<EntityID<ListaPrecio>> { lista.ListaPrecio.GetEntityID() }, queryHelper).FirstOrDefault();
                    if (precio != null)
                        linea.PrecioUnitario = precio.PrecioIVAInc;
                }
            }
            // The line is appended to the note's collection, created when null, so callers do not
            // add it a second time.
            if (remito != null)
            {
                if (remito.Lineas == null)
                    remito.Lineas = new TrackableCollection<RemitoLinea>();
                remito.Lineas.Add(linea);
            }
            return linea;
        }

        /// <summary>
        /// Saves the note with its lines. A new one (a copy too: its lines are saved anew) is
        /// PENDIENTE, dated today and numbered next in its series when it has no number. Its
        /// warehouses must differ; once it left the pending states its articles and the units to
        /// send are fixed.
        /// </summary>
        public void SaveRemito(Remito remito, QueryHelper queryHelper = null)
        {
            // An origin is required; a destination is optional, but when set it must be another
            // warehouse, compared by ID.
            if (remito.DepositoOrigen == null)
                throw new BusinessException("El remito debe tener un depósito de origen.");
            if (remito.DepositoDestino != null && remito.DepositoDestino.ID == remito.DepositoOrigen.ID)
                throw new BusinessException("Los depósitos de origen y destino deben ser distintos.");
            // A null collection is saved as a note with no lines.
            if (remito.Lineas == null)
                remito.Lineas = new TrackableCollection<RemitoLinea>();
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Numbering and saving run in one transaction, so the number read from max() and
                // the insert that uses it commit together.
                ctx.EnTransaccion(() =>
                {
                    // ID 0 marks a new note. Line IDs are reset so that lines copied from another
                    // note are inserted as new rows, not written over the source note's rows.
                    if (remito.ID == 0)
                    {
                        foreach (var l in remito.Lineas)
                            l.ID = 0;
                        // Only NODEFINIDO is replaced by PENDIENTE, so a caller such as
                        // ImportRemitos can save a new note in another state.
                        if (remito.EstadoRemito == EstadoRemito.NODEFINIDO)
                            remito.EstadoRemito = EstadoRemito.PENDIENTE;
                        // default(DateTime) marks an unset date, which becomes the current time.
                        if (remito.FechaDocumento == default(DateTime))
                            remito.FechaDocumento = DateTime.Now;
                        if (remito.Empresa == null && Empresa != null)
                            remito.Empresa = Empresa;
                        if (remito.TipoDocumento != null)
                            remito.IDTipoDocumento = remito.TipoDocumento.ID;
                        // A given number, or a document type marked Manual, skips numbering.
                        // Otherwise the number is one past the highest in the same type and
                        // series; max 41 gives 42, and no notes gives 1. The IS comparisons let a
                        // null type or series match the other notes with null.
                        if (remito.NumeroInterno == 0 && !(remito.TipoDocumento?.Manual ?? false))
                            remito.NumeroInterno = 1 + Convert.ToInt64(ctx.Escalar("SELECT coalesce(max(NumeroInterno), 0) FROM Remito WHERE IDTipoDocumento IS @tipo AND SerieInterna IS @serie",
                                new { tipo = remito.TipoDocumento?.ID, serie = remito.SerieInterna }));
                    }
                    else
                    {
                        // The stored state decides what may change, not the state on the passed
                        // object.
                        var estado = EstadoGuardado(ctx, remito.ID);
                        // Once past the pending states, the stored (SKU, units) pairs and the
                        // incoming ones are both sorted the same way and compared. Line order and
                        // IDs do not matter, but any change in article, units or number of lines
                        // is refused. Stored (7,2),(9,1) against new (9,1),(7,3) sorts to
                        // (7,2),(9,1) versus (7,3),(9,1), and the save is refused.
                        if (!EstadosPendientes.Contains(estado))
                        {
                            var guardadas = new List<Tuple<long, double>>();
                            using (var cmd = ctx.Comando("SELECT IDSKUEmpresa, CantidadEnviar FROM RemitoLinea WHERE IDRemito = @id ORDER BY IDSKUEmpresa, CantidadEnviar", new { id = remito.ID }))
                            using (var r = cmd.ExecuteReader())
                                while (r.Read())
                                    guardadas.Add(Tuple.Create(r.GetInt64(0), r.GetDouble(1)));
                            // The SKU ID comes from the loaded object when there is one, else from
                            // the line's ID field, matching how lines are built elsewhere.
                            var nuevas = remito.Lineas.Select(x => Tuple.Create(x.SKUEmpresa?.ID ?? x.IDSKUEmpresa, x.CantidadEnviar)).OrderBy(x => x.Item1).ThenBy(x => x.Item2).ToList();
                            if (!guardadas.SequenceEqual(nuevas))
                                throw new BusinessException("Sólo se pueden modificar los artículos de un remito pendiente.");
                            // The stored state is put back on the object, so saving a confirmed or
                            // later note cannot move it along the chain; its other fields are
                            // still saved.
                            remito.EstadoRemito = estado;
                        }
                    }
                    ctx.Guardar(remito);
                });
            }
        }

        /// <summary>
        /// Confirms a pending note: its units leave the origin warehouse (and serve the order lines
        /// they supply) and it becomes CONFIRMADO, by the session's user. Unless the branch allows
        /// it (PERMITIR_REMITIR_CON_STOCK_NEGATIVO), the user may remit it (REMITIR_CON_STOCK_INSUFICIENTE)
        /// or an authorisation was recorded for it, the origin must have the units (available, less
        /// what other notes reserve); web order notes have their units reserved by the order.
        /// </summary>
        public void ConfirmarRemito(Remito remito, bool esOMS, QueryHelper queryHelper = null)
        {
            // The stored state and lines drive the confirmation, so unsaved edits on the passed
            // object are ignored.
            using (var ctx = AbrirContexto(queryHelper))
            {
                var estado = EstadoGuardado(ctx, remito.ID);
                if (!EstadosPendientes.Contains(estado))
                    throw new BusinessException($"Sólo se puede confirmar un remito pendiente; éste está {estado}.");
                // Origin, type and lines are read from the database; the units that leave are the
                // stored CantidadEnviar values.
                var datos = LeerRemito(ctx, remito.ID);
                var lineas = LineasGuardadas(ctx, remito.ID);
                // At least one line must have positive units to send.
                if (!lineas.Any(x => x.CantidadEnviar > 0))
                    throw new BusinessException("El remito no tiene artículos a enviar.");
                // With esOMS the stock check is skipped, as for web order notes whose units the
                // order reserves.
                if (!esOMS)
                    ChequearStockRemito(ctx, remito.ID, datos.IDDepositoOrigen, lineas);
                // The document type's flag, the origin's default location, the time and the user
                // are read before the transaction opens.
                var mueveStock = MueveStock(ctx, datos.IDTipoDocumento);
                var ubicacion = UbicacionDefault(ctx, datos.IDDepositoOrigen);
                var ahora = DateTime.Now;
                var usuario = ctx.Usuario;
                ctx.EnTransaccion(() =>
                {
                    // Each line leaves the origin's default location with a negative movement tied
                    // to the note; 5 units to send record −5 as SalidaRemito. A line serving an
                    // order line adds its units to that order line's CantidadServida.
                    foreach (var l in lineas)
                    {
                        if (mueveStock)
                            RegistrarMovimiento(ctx, l.IDSKUEmpresa, datos.IDDepositoOrigen, ubicacion, -l.CantidadEnviar, TipoMovimientoStock.SalidaRemito, idRemito: remito.ID);
                        if (l.IDPedidoSKUAbastece.HasValue)
                            ctx.Ejecutar("UPDATE PedidoSKU SET CantidadServida = CantidadServida + @cantidad WHERE IDPedidoSKU = @id", new { cantidad = l.CantidadEnviar, id = l.IDPedidoSKUAbastece });
                    }
                    // The state, date and user are written in the same transaction as the
                    // movements, so the stock and the state commit together.
                    ctx.Ejecutar("UPDATE Remito SET EstadoRemito = @estado, FechaConfirmacion = @ahora, IDUsuarioConfirmacion = @usuario WHERE IDRemito = @id",
                        new { estado = EstadoRemito.CONFIRMADO, ahora, usuario = usuario?.ID, id = remito.ID });
                });
                // The passed object is updated only after the transaction has finished.
                remito.EstadoRemito = EstadoRemito.CONFIRMADO;
                if (usuario != null)
                    remito.UsuarioConfirmacion = usuario;
            }
        }

        /// <summary>
        /// Records the delivery of a confirmed note: for each line, the location of the origin its
        /// units were taken from (every line needs one) and the units sent (those counted, when the
        /// note was controlled; else those to send). The units not sent go back to the origin. The
        /// note becomes PREPARADO, delivered by the user (the session's when none is given).
        /// </summary>
        public void EntregarRemito(EntityID<Remito> remito, List<ArticuloRemito> articulos, EntityID<Usuario> usuario, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var estado = EstadoGuardado(ctx, remito.ID);
                // Only a confirmed note can be delivered.
                if (!EstadosConfirmados.Contains(estado))
                    throw new BusinessException($"Sólo se puede entregar un remito confirmado; éste está {estado}.");
                // A null list counts as no articles; then every line is sent in full by the loop
                // that follows.
                articulos = articulos ?? new List<ArticuloRemito>();
                // Every article given must have a location. This is checked before any write.
                if (articulos.Any(x => x.Ubicacion == null))
                    throw new BusinessException("Debe indicar la ubicación de la que sale cada artículo.");
                var datos = LeerRemito(ctx, remito.ID);
                // Stored lines keyed by ID, to match each article's line.
                var lineas = LineasGuardadas(ctx, remito.ID).ToDictionary(x => x.ID);
                // If any article has a nonzero Control, the note counts as controlled and every
                // article sends its Control. With controls 3 and 0, the second line sends 0 and
                // all its units go back to the origin.
                var controlado = articulos.Any(x => x.Control != 0);
                var mueveStock = MueveStock(ctx, datos.IDTipoDocumento);
                ctx.EnTransaccion(() =>
                {
                    foreach (var a in articulos)
                    {
                        // Each article must refer to a stored line of this note.
                        if (!lineas.TryGetValue(a.Linea.ID, out var linea))
                            throw new BusinessException($"El artículo {a.CodigoSKU} no es una línea guardada del remito.");
                        // The chosen location must belong to the origin warehouse; a count of 0
                        // throws, otherwise the location's ID is used.
                        var idUbicacion = Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM DepositoUbicacion WHERE IDDepositoUbicacion = @u AND IDDeposito = @d",
                            new { u = a.Ubicacion.ID, d = datos.IDDepositoOrigen })) == 0
                            ? throw new BusinessException($"La ubicación de {a.CodigoSKU} no es del depósito de origen.")
                            : a.Ubicacion.ID;
                        // Units sent are the counted ones when controlled, else all the units to
                        // send, and never more than the units to send.
                        var enviada = controlado ? a.Control : linea.CantidadEnviar;
                        if (enviada > linea.CantidadEnviar)
                            throw new BusinessException($"De {a.CodigoSKU} no se pueden enviar más de {linea.CantidadEnviar} unidades.");
                        if (mueveStock)
                        {
                            // Moves the SalidaRemito movements this note recorded for the SKU at
                            // confirmation to the chosen location, so the exit is booked where the
                            // units were taken.
                            ctx.Ejecutar("UPDATE MovimientoStock SET IDDepositoUbicacion = @u WHERE IDRemito = @r AND IDSKUEmpresa = @s AND TipoMovimiento = @tipo",
                                new { u = idUbicacion, r = remito.ID, s = linea.IDSKUEmpresa, tipo = TipoMovimientoStock.SalidaRemito });
                            // Units not sent return to that location as DevolucionNoEncontrada: 5
                            // to send and 3 sent record +2. When all units are sent the movement
                            // is 0.
                            RegistrarMovimiento(ctx, linea.IDSKUEmpresa, datos.IDDepositoOrigen, idUbicacion, linea.CantidadEnviar - enviada, TipoMovimientoStock.DevolucionNoEncontrada, idRemito: remito.ID);
                        }
                        // Stores the units sent and the location on the line and mirrors the units
                        // on the caller's line object.
                        ctx.Ejecutar("UPDATE RemitoLinea SET CantidadEnviada = @enviada, IDDepositoUbicacion = @u WHERE IDRemitoLinea = @id", new { enviada, u = idUbicacion, id = linea.ID });
                        a.Linea.CantidadEnviada = enviada;
                    }
                    // Lines with no article are sent in full and get no stock movement; their exit
                    // stays at the origin's default location.
                    foreach (var l in lineas.Values.Where(l => !articulos.Any(a => a.Linea.ID == l.ID)))
                        ctx.Ejecutar("UPDATE RemitoLinea SET CantidadEnviada = CantidadEnviar WHERE IDRemitoLinea = @id", new { id = l.ID });
                    // The user given, else the session's user, is recorded as the one who
                    // delivered the note.
                    ctx.Ejecutar("UPDATE Remito SET EstadoRemito = @estado, IDUsuarioEntrega = @usuario WHERE IDRemito = @id",
                        new { estado = EstadoRemito.PREPARADO, usuario = usuario?.ID ?? ctx.Usuario?.ID, id = remito.ID });
                });
            }
        }

        /// <summary>
        /// Dispatches prepared notes (ENVIADO). A note that is not of a web order and not of a manual
        /// document type must have been printed.
        /// </summary>
        public void EnviarRemitos(List<EntityID<Remito>> remitos, EntityID<Usuario> usuario, bool esOMS, QueryHelper queryHelper = null)
        {
            // All the notes are dispatched in one transaction, so a note that fails the checks
            // makes the whole batch fail.
            using (var ctx = AbrirContexto(queryHelper))
            {
                ctx.EnTransaccion(() =>
                {
                    foreach (var remito in remitos ?? new List<EntityID<Remito>>())
                    {
                        var estado = EstadoGuardado(ctx, remito.ID);
                        if (!EstadosPreparados.Contains(estado))
                            throw new BusinessException($"Sólo se puede enviar un remito preparado; el {remito.ID} está {estado}.");
                        var datos = LeerRemito(ctx, remito.ID);
                        // Printing is required unless esOMS is set, the note belongs to a web
                        // order, it was already printed, or its document type is manual.
                        if (!esOMS && !datos.IDOrdenWeb.HasValue && !datos.FechaImpresion.HasValue && !EsManual(ctx, datos.IDTipoDocumento))
                            throw new BusinessException($"El remito {remito.ID} debe imprimirse antes de enviarse.");
                        // Stamps ENVIADO and the dispatch time.
                        ctx.Ejecutar("UPDATE Remito SET EstadoRemito = @estado, FechaEnvio = @ahora WHERE IDRemito = @id",
                            new { estado = EstadoRemito.ENVIADO, ahora = DateTime.Now, id = remito.ID });
                    }
                });
            }
        }

        /// <summary>
        /// Receives a sent note in its destination: the units received on each line enter the
        /// location (unless the warehouse keeps its stock elsewhere). It becomes TRANSFERIDO, or
        /// DIFERENCIAS when a line received other than what was sent, which the destination branch
        /// may forbid (NO_ADMITIR_DIF_RECEPCION_REMITO). Receiving nothing at all is refused.
        /// </summary>
        public void RecepcionarRemito(Remito remito, EntityID<DepositoUbicacion> ubicacion, EntityID<Usuario> usuario, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var estado = EstadoGuardado(ctx, remito.ID);
                // Only a sent note can be received.
                if (!EstadosEnviados.Contains(estado))
                    throw new BusinessException($"El remito debe estar ENVIADO para poder ser recepcionado; éste está {estado}.");
                var datos = LeerRemito(ctx, remito.ID);
                // A note with no destination cannot be received.
                if (!datos.IDDepositoDestino.HasValue)
                    throw new BusinessException("El remito no tiene depósito de destino.");
                // The location must be given and must belong to the destination warehouse.
                if (ubicacion == null || Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM DepositoUbicacion WHERE IDDepositoUbicacion = @u AND IDDeposito = @d",
                    new { u = ubicacion.ID, d = datos.IDDepositoDestino })) == 0)
                    throw new BusinessException("Debe indicar una ubicación del depósito de destino.");
                var lineas = LineasGuardadas(ctx, remito.ID);
                // Units received per stored line: the caller's line with the same ID gives its
                // CantidadRecibida; otherwise the stored value is used. Caller lines without a
                // stored ID play no part.
                var recibidas = lineas.ToDictionary(x => x.ID, x => (remito.Lineas ?? new TrackableCollection<RemitoLinea>()).FirstOrDefault(l => l.ID == x.ID)?.CantidadRecibida ?? x.CantidadRecibida);
                // A reception where every line received 0 is refused.
                if (recibidas.Values.All(x => x == 0))
                    throw new BusinessException("No se puede recepcionar un remito sin unidades recibidas.");
                // Any line whose received units differ from the sent ones marks the note with
                // differences: 5 sent and 4 received gives DIFERENCIAS.
                var conDiferencias = lineas.Any(x => recibidas[x.ID] != x.CantidadEnviada);
                // The destination warehouse is loaded because the differences parameter is looked
                // up on it.
                var deposito = ctx.PorIDs(typeof(Deposito), new[] { datos.IDDepositoDestino.Value }).Values.Cast<Deposito>().Single();
                // The parameter is checked only when there are differences.
                if (conDiferencias && GetValorParametro(deposito, ParametrosCodes.NO_ADMITIR_DIF_RECEPCION_REMITO, true, queryHelper).GetBoolean())
                    throw new BusinessException("La sucursal está configurada para no permitir diferencias en la recepción de remitos.");
                // A warehouse flagged DepositoConInterfazStock gets no entry movements; only the
                // units received and the state are recorded. A null flag counts as not set.
                var interfaz = Convert.ToInt64(ctx.Escalar("SELECT DepositoConInterfazStock FROM Deposito WHERE IDDeposito = @d", new { d = deposito.ID }) ?? 0L) != 0;
                var mueveStock = !interfaz && MueveStock(ctx, datos.IDTipoDocumento);
                var nuevoEstado = conDiferencias ? EstadoRemito.DIFERENCIAS : EstadoRemito.TRANSFERIDO;
                ctx.EnTransaccion(() =>
                {
                    // Each line stores its units received; when stock moves, those units enter the
                    // chosen location as IngresoRemito.
                    foreach (var l in lineas)
                    {
                        ctx.Ejecutar("UPDATE RemitoLinea SET CantidadRecibida = @recibida WHERE IDRemitoLinea = @id", new { recibida = recibidas[l.ID], id = l.ID });
                        if (mueveStock)
                            RegistrarMovimiento(ctx, l.IDSKUEmpresa, deposito.ID, ubicacion.ID, recibidas[l.ID], TipoMovimientoStock.IngresoRemito, idRemito: remito.ID);
                    }
                    // State, date, user (the one given, else the session's) and reception location
                    // are written in one update.
                    ctx.Ejecutar(@"UPDATE Remito SET EstadoRemito = @estado, FechaRecepcion = @ahora, IDUsuarioRecepcion = @usuario, IDDepositoUbicacionRecepcion = @ubicacion
                        WHERE IDRemito = @id", new { estado = nuevoEstado, ahora = DateTime.Now, usuario = usuario?.ID ?? ctx.Usuario?.ID, ubicacion = ubicacion.ID, id = remito.ID });
                });
                remito.EstadoRemito = nuevoEstado;
            }
        }

        /// <summary>
        /// Settles the reception differences of a note: every line that differs needs an action.
        /// Missing units (sent more than received): AjustarStock puts them back in the origin (they
        /// never left it); GenerarNC and DevolverFaltanteMail leave the stock as it is (they are
        /// claimed). Extra units: GenerarRemitoDevolucion and DevolverSobranteMail make a pending
        /// note that returns them to the origin; GenerarND takes them out of the origin's books
        /// (they left it unrecorded). The note becomes RESUELTO.
        /// </summary>
        public void ResolverDiferenciasRemito(Remito remito, List<ArticuloRemito> articulos, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var estado = EstadoGuardado(ctx, remito.ID);
                if (!EstadosConDiferencias.Contains(estado))
                    throw new BusinessException($"Sólo se resuelven las diferencias de un remito recepcionado con diferencias; éste está {estado}.");
                var datos = LeerRemito(ctx, remito.ID);
                var lineas = LineasGuardadas(ctx, remito.ID);
                // Actions are keyed by line ID; articles without an action are skipped, and two
                // actions for one line make ToDictionary throw.
                var acciones = (articulos ?? new List<ArticuloRemito>()).Where(a => a.AccionDiferencia.HasValue).ToDictionary(a => a.Linea.ID, a => a.AccionDiferencia.Value);
                // Every line with a nonzero Diferencia must have an action; this is checked before
                // the transaction opens.
                var sinResolver = lineas.Where(l => l.Diferencia != 0 && !acciones.ContainsKey(l.ID)).ToList();
                if (sinResolver.Any())
                    throw new BusinessException("Hay diferencias sin resolver: a cada artículo con diferencia debe indicarle una acción.");
                var ubicacionOrigen = UbicacionDefault(ctx, datos.IDDepositoOrigen);
                ctx.EnTransaccion(() =>
                {
                    var devolucion = new List<RemitoLinea>();
                    foreach (var l in lineas.Where(x => x.Diferencia != 0))
                    {
                        var accion = acciones[l.ID];
                        // Sent minus received: 10 sent and 8 received gives 2 missing; 12 received
                        // gives −2, that is, 2 extra.
                        var faltante = l.CantidadEnviada - l.CantidadRecibida;
                        // An action must match the sign: missing units allow AjustarStock,
                        // GenerarNC or DevolverFaltanteMail, and extra units allow
                        // GenerarRemitoDevolucion, GenerarND or DevolverSobranteMail.
                        if (faltante > 0 && (accion == ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion || accion == ArticuloRemito.AccionesDiferenciasRemito.GenerarND
                            || accion == ArticuloRemito.AccionesDiferenciasRemito.DevolverSobranteMail))
                            throw new BusinessException("A un artículo con faltante sólo le corresponde ajustar stock o una nota de crédito.");
                        if (faltante < 0 && (accion == ArticuloRemito.AccionesDiferenciasRemito.AjustarStock || accion == ArticuloRemito.AccionesDiferenciasRemito.GenerarNC
                            || accion == ArticuloRemito.AccionesDiferenciasRemito.DevolverFaltanteMail))
                            throw new BusinessException("A un artículo con sobrante sólo le corresponde devolverlo o una nota de débito.");
                        // AjustarStock and GenerarND book the difference at the origin's default
                        // location: 2 missing record +2, and 2 extra under GenerarND record −2.
                        if (accion == ArticuloRemito.AccionesDiferenciasRemito.AjustarStock || accion == ArticuloRemito.AccionesDiferenciasRemito.GenerarND)
                            RegistrarMovimiento(ctx, l.IDSKUEmpresa, datos.IDDepositoOrigen, ubicacionOrigen, faltante, TipoMovimientoStock.AjusteDiferenciaRemito, idRemito: remito.ID);
                        else if (accion == ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion || accion == ArticuloRemito.AccionesDiferenciasRemito.DevolverSobranteMail)
                            devolucion.Add(new RemitoLinea { IDSKUEmpresa = l.IDSKUEmpresa, SKUEmpresa = new SKUEmpresa { ID = l.IDSKUEmpresa }, CantidadEnviar = -faltante, PrecioUnitario = l.PrecioUnitario });
                        ctx.Ejecutar("UPDATE RemitoLinea SET AccionDiferencia = @accion WHERE IDRemitoLinea = @id", new { accion, id = l.ID });
                    }
                    // The return note goes from this note's destination back to its origin, with
                    // the same document type and a description that refers to this note.
                    // SaveRemito saves it as a new pending note and numbers it.
                    if (devolucion.Any())
                    {
                        var origen = ctx.PorIDs(typeof(Deposito), new[] { datos.IDDepositoDestino.Value }).Values.Cast<Deposito>().Single();
                        var destino = ctx.PorIDs(typeof(Deposito), new[] { datos.IDDepositoOrigen }).Values.Cast<Deposito>().Single();
                        var tipo = datos.IDTipoDocumento.HasValue ? ctx.PorIDs(typeof(TipoDocumento), new[] { datos.IDTipoDocumento.Value }).Values.Cast<TipoDocumento>().FirstOrDefault() : null;
                        var nueva = new Remito
                        {
                            DepositoOrigen = origen,
                            IDDepositoOrigen = origen.ID,
                            DepositoDestino = destino,
                            TipoDocumento = tipo,
                            Descripcion = $"DEVOLUCION DIFERENCIAS REMITO [ref: {remito.ID}]",
                            Lineas = new TrackableCollection<RemitoLinea>(),
                        };
                        devolucion.ForEach(nueva.Lineas.Add);
                        SaveRemito(nueva, queryHelper);
                    }
                    // The note becomes RESUELTO once every line with a difference has its action
                    // stored.
                    ctx.Ejecutar("UPDATE Remito SET EstadoRemito = @estado WHERE IDRemito = @id", new { estado = EstadoRemito.RESUELTO, id = remito.ID });
                });
                remito.EstadoRemito = EstadoRemito.RESUELTO;
            }
        }

        /// <summary>
        /// Brings the web order of the note in line with its notes: Despachada once all of them
        /// were sent (or received), else EnProgreso. Nothing happens for a note of no web order.
        /// </summary>
        public void UpdateEstadoOrdenWebEnCambioRemito(EntityID<Remito> remito, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var datos = LeerRemito(ctx, remito.ID);
                if (!datos.IDOrdenWeb.HasValue)
                    return;
                var estados = new List<EstadoRemito>();
                // Reads the states of every note of the same web order, including this one.
                using (var cmd = ctx.Comando("SELECT EstadoRemito FROM Remito WHERE IDOrdenWeb = @id", new { id = datos.IDOrdenWeb }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        estados.Add((EstadoRemito)r.GetInt64(0));
                // The order counts as dispatched only when no note is pending, confirmed or
                // prepared. Any other state, such as sent, TRANSFERIDO, DIFERENCIAS or RESUELTO,
                // counts as dispatched. The states [ENVIADO, PREPARADO] give EnProgreso.
                var despachada = estados.All(e => !EstadosPendientes.Contains(e) && !EstadosConfirmados.Contains(e) && !EstadosPreparados.Contains(e));
                ctx.Ejecutar("UPDATE OrdenWeb SET Estado = @estado WHERE IDOrdenWeb = @id",
                    new { estado = despachada ? OrdenWebEstado.Despachada : OrdenWebEstado.EnProgreso, id = datos.IDOrdenWeb });
            }
        }

        /// <summary>
        /// Creates the notes read from a file, in the state given and of the document type: their
        /// warehouses are found by code or name (within the branch, when given; a branch alone
        /// stands for its sales warehouse, or its only one), their SKUs by barcode. Nothing is
        /// created when any of them cannot be found.
        /// </summary>
        public void ImportRemitos(List<RemitoSelectionData> remitos, EstadoRemito estado, EntityID<TipoDocumento> tipoDocumento, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // The document type must exist before any row is read.
                var tipo = ctx.PorIDs(typeof(TipoDocumento), new[] { tipoDocumento.ID }).Values.Cast<TipoDocumento>().FirstOrDefault()
                    ?? throw new BusinessException($"No existe el tipo de documento {tipoDocumento.ID}.");
                // Errors are collected across all rows and nothing is saved until every row
                // passes.
                var errores = new List<string>();
                var nuevos = new List<Remito>();
                foreach (var datos in remitos ?? new List<RemitoSelectionData>())
                {
                    var origen = BuscarDeposito(ctx, datos.SucursalOrigen, datos.DepositoOrigen);
                    // The destination is looked up only when the row names a warehouse or a branch
                    // for it; when both are blank the note has no destination.
                    var destino = string.IsNullOrWhiteSpace(datos.DepositoDestino) && string.IsNullOrWhiteSpace(datos.SucursalDestino) ? null : BuscarDeposito(ctx, datos.SucursalDestino, datos.DepositoDestino);
                    if (origen == null)
                        errores.Add($"{datos.NumeroDocumento}: no se encontró el depósito de origen {datos.SucursalOrigen} {datos.DepositoOrigen}".Trim());
                    if (destino == null && !(string.IsNullOrWhiteSpace(datos.DepositoDestino) && string.IsNullOrWhiteSpace(datos.SucursalDestino)))
                        errores.Add($"{datos.NumeroDocumento}: no se encontró el depósito de destino {datos.SucursalDestino} {datos.DepositoDestino}".Trim());
                    // The note is built even when its origin was not found, with ID 0, so the
                    // remaining rows are still checked and their errors listed.
                    var remito = new Remito
                    {
                        TipoDocumento = tipo,
                        IDTipoDocumento = tipo.ID,
                        EstadoRemito = estado,
                        DepositoOrigen = origen,
                        IDDepositoOrigen = origen?.ID ?? 0,
                        DepositoDestino = destino,
                        Sucursal = origen?.Sucursal,
                        FechaDocumento = datos.FechaDocumento ?? DateTime.Now,
                        Descripcion = datos.Descripcion,
                        Lineas = new TrackableCollection<RemitoLinea>(),
                    };
                    // The document number is split into series and number; "A-0012" gives series A
                    // and number 12.
                    var numero = SepararNumero(datos.NumeroDocumento);
                    remito.SerieInterna = numero.Serie;
                    remito.NumeroInterno = numero.Numero;
                    foreach (var l in datos.LineasList)
                    {
                        // A row with an SKU ID uses a stub SKU with that ID; otherwise the SKU is
                        // found by its barcode.
                        var sku = l.IDSKUEmpresa != 0 ? new SKUEmpresa { ID = l.IDSKUEmpresa } : GetSKUEmpresaByCodigoBarras(l.CodigoSKU, null, null, true, queryHelper);
                        if (sku == null)
                            errores.Add($"{datos.NumeroDocumento}: no se encontró el artículo {l.CodigoSKU}".Trim());
                        else
                            remito.Lineas.Add(new RemitoLinea { SKUEmpresa = sku, IDSKUEmpresa = sku.ID, CantidadEnviar = l.Cantidad });
                    }
                    // A note that ended with no lines is an error.
                    if (remito.Lineas.Count == 0)
                        errores.Add($"{datos.NumeroDocumento}: el remito no tiene artículos".Trim());
                    nuevos.Add(remito);
                }
                // Repeated errors appear once in the message.
                if (errores.Any())
                    throw new BusinessException("No se importó ningún remito:" + Environment.NewLine + string.Join(Environment.NewLine, errores.Distinct()));
                // All notes are saved in one transaction. SaveRemito fills the date when missing
                // and numbers a note whose parsed number is 0, unless its type is manual;
                // NODEFINIDO becomes PENDIENTE.
                ctx.EnTransaccion(() => nuevos.ForEach(r => SaveRemito(r, queryHelper)));
            }
        }

        #endregion

        #region Numbering and printing

        /// <summary>
        /// The next pre-printed series and number of the document type at the point of sale (or of
        /// the company's own series when the point of sale has none); null when it is not numbered.
        /// </summary>
        public SerieNumero GetSiguienteNumeroPreimpreso(EntityID<TipoDocumento> tipoDocumento, EntityID<POS> pos, QueryHelper queryHelper = null)
        {
            // Returns only the series and number, without advancing the numerator; the result is
            // null when the type has no numerator row.
            using (var ctx = AbrirContexto(queryHelper))
                return Numerador(ctx, tipoDocumento.ID, pos?.ID)?.Item2;
        }

        /// <summary>
        /// Prints the note in the printer's language (EPL) to the printer mapped for its document
        /// type at the point of sale (or the mapping given), numbers it with the next pre-printed
        /// number when its type has one, and records the print date. A note is printed once, unless
        /// reimpresion; one of a manual document type is not printed.
        /// </summary>
        public void PrintRemito(long idRemito, long idPOS, MapeoImpresoraLocal mapeo, bool reimpresion, QueryHelper queryHelper = null)
        {
            // Loads the full note, with its lines, SKUs and warehouses, for the printed text.
            var remito = GetRemitoForEdit(new EntityID<Remito>(idRemito), queryHelper)
                ?? throw new BusinessException($"No existe el remito {idRemito}.");
            // The checks run before any printer or numerator work: manual types, already printed
            // notes without reimpresion, and pending notes are all refused.
            if (remito.TipoDocumento != null && remito.TipoDocumento.Manual)
                throw new BusinessException("Los remitos de tipo de documento manual no se imprimen.");
            if (remito.FechaImpresion.HasValue && !reimpresion)
                throw new BusinessException("El remito ya fue impreso.");
            if (EstadosPendientes.Contains(remito.EstadoRemito))
                throw new BusinessException("Sólo se imprimen remitos confirmados.");
            // The mapping given is used, else the one for the note's type at the point of sale; it
            // must name a system printer.
            mapeo = mapeo ?? FindMapeoImpresora(remito.IDTipoDocumento, idPOS, queryHelper);
            if (mapeo == null || string.IsNullOrWhiteSpace(mapeo.NombreImpresoraSistema))
                throw new BusinessException("No existe una configuración de impresora para este tipo de documento.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                ctx.EnTransaccion(() =>
                {
                    // On a first print the note takes the next pre-printed number, the numerator
                    // moves on by one, and the number and print date are written in the same
                    // transaction. A reprint keeps the number and the date it had.
                    if (!reimpresion)
                    {
                        var numerador = Numerador(ctx, remito.IDTipoDocumento, idPOS);
                        if (numerador != null)
                        {
                            remito.SerieInterna = numerador.Item2.Serie;
                            remito.NumeroInterno = numerador.Item2.Numero;
                            ctx.Ejecutar("UPDATE NumeradorDocumento SET ProximoNumero = ProximoNumero + 1 WHERE IDNumeradorDocumento = @id", new { id = numerador.Item1 });
                        }
                        remito.FechaImpresion = DateTime.Now;
                        ctx.Ejecutar("UPDATE Remito SET SerieInterna = @serie, NumeroInterno = @numero, FechaImpresion = @fecha WHERE IDRemito = @id",
                            new { serie = remito.SerieInterna, numero = remito.NumeroInterno, fecha = remito.FechaImpresion, id = idRemito });
                    }
                    // The EPL text is built from the object as just updated, so the number it
                    // shows is the newly assigned one.
                    ImpresoraEPL.Enviar(mapeo.NombreImpresoraSistema, EplRemito(remito));
                });
            }
        }

        /// <summary>
        /// Builds the EPL document: the header with number, type, date as dd/MM/yyyy, origin,
        /// optional destination and description, then one row per line and the total units and
        /// packages.
        /// </summary>
        private static string EplRemito(Remito remito)
        {
            var epl = new ImpresoraEPL.Documento();
            epl.Texto(4, $"REMITO {NumeroDocumento(remito.SerieInterna, remito.NumeroInterno)}");
            epl.Texto(2, remito.TipoDocumento?.Nombre);
            epl.Texto(2, "Fecha: " + remito.FechaDocumento.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            epl.Texto(2, "Origen: " + remito.DepositoOrigen?.NombreConSucursal);
            if (remito.DepositoDestino != null)
                epl.Texto(2, "Destino: " + remito.DepositoDestino.NombreConSucursal);
            if (!string.IsNullOrWhiteSpace(remito.Descripcion))
                epl.Texto(2, remito.Descripcion);
            epl.Linea();
            // A confirmed note prints units to send, since CantidadEnviada is written only at
            // delivery; later states print units sent. Lines of 3 and 2 print "Unidades: 5", and
            // invariant culture prints 2.5 with a point.
            Func<RemitoLinea, double> unidades = x => EstadosConfirmados.Contains(remito.EstadoRemito) ? x.CantidadEnviar : x.CantidadEnviada;
            foreach (var l in remito.Lineas ?? new TrackableCollection<RemitoLinea>())
                epl.Texto(2, $"{l.SKUEmpresa?.CodigoInterno?.CodigoBarras} {l.SKUEmpresa?.SKU?.Producto?.Nombre} {l.SKUEmpresa?.SKU?.Nombre}".Trim()
                    + " x " + unidades(l).ToString(CultureInfo.InvariantCulture));
            epl.Linea();
            epl.Texto(2, "Unidades: " + (remito.Lineas ?? new TrackableCollection<RemitoLinea>()).Sum(unidades).ToString(CultureInfo.InvariantCulture));
            if (remito.Bultos.HasValue)
                epl.Texto(2, "Bultos: " + remito.Bultos);
            return epl.ToString();
        }

        /// <summary>(ID of the numerator row, next number) of the type at the point of sale, else of the company's series.</summary>
        private static Tuple<long, SerieNumero> Numerador(Contexto ctx, long idTipoDocumento, long? idPOS)
        {
            // Takes the point of sale's own row before the company-wide row: IDPOS IS NULL sorts
            // false before true, and LIMIT 1 keeps the first row.
            using (var cmd = ctx.Comando(@"SELECT IDNumeradorDocumento, Serie, ProximoNumero, NumeroHasta FROM NumeradorDocumento
                WHERE IDTipoDocumento = @idTipoDocumento AND (IDPOS = @idPOS OR IDPOS IS NULL) ORDER BY IDPOS IS NULL LIMIT 1", new { idTipoDocumento, idPOS }))
            using (var r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    return null;
                var numero = r.GetInt64(2);
                // A next number past NumeroHasta, when that column is set, is refused: 501 with a
                // limit of 500 throws, while 500 is still allowed.
                if (!r.IsDBNull(3) && numero > r.GetInt64(3))
                    throw new BusinessException("Se agotó la numeración pre-impresa de este tipo de documento.");
                // Returns the row's ID, so the caller can advance it, with the series (null when
                // the column is NULL) and the next number.
                return Tuple.Create(r.GetInt64(0), new SerieNumero { Serie = r.IsDBNull(1) ? null : r.GetString(1), Numero = numero });
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The stored columns of a note that the workflow steps need; LeerRemito sets the nullable
        /// fields to null for NULL columns.
        /// </summary>
        private class DatosRemitoGuardado
        {
            public long IDDepositoOrigen;
            public long? IDDepositoDestino;
            public long? IDTipoDocumento;
            public long? IDOrdenWeb;
            public DateTime? FechaImpresion;
        }

        /// <summary>
        /// Reads the stored state. A missing row throws, and the message tells an unsaved note (ID
        /// 0) apart from an unknown ID.
        /// </summary>
        private static EstadoRemito EstadoGuardado(Contexto ctx, long idRemito)
        {
            var valor = ctx.Escalar("SELECT EstadoRemito FROM Remito WHERE IDRemito = @idRemito", new { idRemito });
            if (valor == null)
                throw new BusinessException(idRemito == 0 ? "El remito debe guardarse antes." : $"No existe el remito {idRemito}.");
            return (EstadoRemito)Convert.ToInt64(valor);
        }

        /// <summary>
        /// Reads one note's row; a missing row or a NULL origin is refused, so callers can rely on
        /// IDDepositoOrigen.
        /// </summary>
        private static DatosRemitoGuardado LeerRemito(Contexto ctx, long idRemito)
        {
            using (var cmd = ctx.Comando("SELECT IDDepositoOrigen, IDDepositoDestino, IDTipoDocumento, IDOrdenWeb, FechaImpresion FROM Remito WHERE IDRemito = @idRemito", new { idRemito }))
            using (var r = cmd.ExecuteReader())
            {
                if (!r.Read())
                    throw new BusinessException($"No existe el remito {idRemito}.");
                if (r.IsDBNull(0))
                    throw new BusinessException("El remito no tiene depósito de origen.");
                return new DatosRemitoGuardado
                {
                    IDDepositoOrigen = r.GetInt64(0),
                    IDDepositoDestino = r.IsDBNull(1) ? (long?)null : r.GetInt64(1),
                    IDTipoDocumento = r.IsDBNull(2) ? (long?)null : r.GetInt64(2),
                    IDOrdenWeb = r.IsDBNull(3) ? (long?)null : r.GetInt64(3),
                    FechaImpresion = (DateTime?)ConversorValores.Leer(r.GetValue(4), typeof(DateTime?)),
                };
            }
        }

        /// <summary>
        /// The stored lines in ID order, with only these columns filled on each RemitoLinea.
        /// </summary>
        private static List<RemitoLinea> LineasGuardadas(Contexto ctx, long idRemito)
        {
            return LectorFilas.Leer<RemitoLinea>(ctx, @"SELECT IDRemitoLinea, IDSKUEmpresa, CantidadEnviar, CantidadEnviada, CantidadRecibida, IDPedidoSKUAbastece, PrecioUnitario
                FROM RemitoLinea WHERE IDRemito = @idRemito ORDER BY IDRemitoLinea", new { idRemito });
        }

        /// <summary>
        /// A note with no document type moves stock, and so does a type whose row or flag gives
        /// null; otherwise the flag must be nonzero.
        /// </summary>
        private static bool MueveStock(Contexto ctx, long? idTipoDocumento)
        {
            return !idTipoDocumento.HasValue || Convert.ToInt64(ctx.Escalar("SELECT MueveStock FROM TipoDocumento WHERE IDTipoDocumento = @id", new { id = idTipoDocumento }) ?? 1L) != 0;
        }

        /// <summary>
        /// A note with no type, or a type whose flag gives null, is not manual.
        /// </summary>
        private static bool EsManual(Contexto ctx, long? idTipoDocumento)
        {
            return idTipoDocumento.HasValue && Convert.ToInt64(ctx.Escalar("SELECT Manual FROM TipoDocumento WHERE IDTipoDocumento = @id", new { id = idTipoDocumento }) ?? 0L) != 0;
        }

        /// <summary>
        /// Refuses a note whose units the origin does not have (available, less what the other
        /// pending notes reserve), unless the branch allows it, the user may do it or an
        /// authorisation was recorded for the note.
        /// </summary>
        private void ChequearStockRemito(Contexto ctx, long idRemito, long idDeposito, List<RemitoLinea> lineas)
        {
            var deposito = ctx.PorIDs(typeof(Deposito), new[] { idDeposito }).Values.Cast<Deposito>().Single();
            // Reads the origin warehouse's stock for the notes' SKUs.
            var stock = LeerStock(ctx, lineas.Select(x => x.IDSKUEmpresa).ToList(), new List<long> { idDeposito }, null, false);
            // Lines are grouped by SKU, so two lines of the same SKU are checked against their
            // summed units.
            var faltan = lineas.GroupBy(x => x.IDSKUEmpresa)
                .Where(g =>
                {
                    var s = stock.GetValue(Tuple.Create(g.Key, idDeposito)) ?? new StockDeposito();
                    var propias = g.Sum(x => x.CantidadEnviar);
                    // This note's own units are taken out of the reserved units before comparing.
                    // With Deposito 10 and Reservado 8, of which 5 are this note's, 10 − 3 = 7
                    // covers 5. With Deposito 6, 6 − 3 = 3 is short.
                    return s.Deposito - (s.Reservado - propias) < propias;
                }).Select(g => g.Key).ToList();
            if (faltan.Count == 0)
                return;
            // Exemptions are tried in order: the origin's parameter, then the session user's
            // permission on the warehouse, then any recorded authorisation for this note.
            if (GetValorParametro(deposito, ParametrosCodes.PERMITIR_REMITIR_CON_STOCK_NEGATIVO, true, (QueryHelper)null).GetBoolean())
                return;
            if (ctx.Usuario != null && UsuarioTienePermiso(FuncionesSeguridadCodes.REMITIR_CON_STOCK_INSUFICIENTE, deposito, GetPermisosUsuario(ctx.Usuario.ID)))
                return;
            if (Convert.ToInt64(ctx.Escalar("SELECT count(*) FROM Autorizacion WHERE Entidad = 'Remito' AND IDEntidad = @idRemito", new { idRemito })) > 0)
                return;
            throw new BusinessException("El depósito de origen no tiene stock suficiente para remitir y no hay autorización para hacerlo.");
        }

        private static Deposito BuscarDeposito(Contexto ctx, string sucursal, string deposito)
        {
            var f = new FiltroSql();
            // A warehouse matches by code or name, ignoring case and surrounding spaces.
            if (!string.IsNullOrWhiteSpace(deposito))
            {
                var d = f.Param(deposito.Trim().ToUpperInvariant());
                f.Y($"upper(trim(d.Codigo)) = {d} OR upper(trim(d.Nombre)) = {d}");
            }
            // The branch matches the same way, by code or name.
            if (!string.IsNullOrWhiteSpace(sucursal))
            {
                var s = f.Param(sucursal.Trim().ToUpperInvariant());
                f.Y($"upper(trim(s.Codigo)) = {s} OR upper(trim(s.Nombre)) = {s}");
                // A branch given with no warehouse stands for its sales warehouse or, when it has
                // none, for its only warehouse that is not deleted.
                if (string.IsNullOrWhiteSpace(deposito))
                    f.Y("d.IDDeposito = s.IDDepositoVentas OR s.IDDepositoVentas IS NULL AND (SELECT count(*) FROM Deposito x WHERE x.IDSucursal = s.IDSucursal AND x.Borrado = 0) = 1");
            }
            // With neither a warehouse nor a branch there is nothing to search for.
            if (string.IsNullOrWhiteSpace(deposito) && string.IsNullOrWhiteSpace(sucursal))
                return null;
            // Deleted warehouses are excluded; the LEFT JOIN keeps warehouses with no branch.
            var ids = IDsDe(ctx, $"SELECT d.IDDeposito FROM Deposito d LEFT JOIN Sucursal s ON s.IDSucursal = d.IDSucursal WHERE d.Borrado = 0 AND {f.Where}", f.Parametros);
            // No match or more than one match gives null, which ImportRemitos reports as not
            // found.
            if (ids.Count != 1)
                return null;
            var dep = ctx.PorIDs(typeof(Deposito), ids).Values.Cast<Deposito>().Single();
            // The branch is loaded with the warehouse because ImportRemitos copies it onto the new
            // note.
            ctx.Incluir(new object[] { dep }, new[] { new[] { "Sucursal" } }, false);
            return dep;
        }

        /// <summary>
        /// Splits at the last '-': "A-B-12" gives series "A-B" and 12. A leading '-' gives no
        /// series, and text with no '-' is parsed whole. Text that does not parse gives number 0,
        /// which SaveRemito numbers itself.
        /// </summary>
        private static SerieNumero SepararNumero(string numeroDocumento)
        {
            var texto = (numeroDocumento ?? "").Trim();
            var i = texto.LastIndexOf('-');
            var serie = i > 0 ? texto.Substring(0, i).Trim() : null;
            long.TryParse(i >= 0 ? texto.Substring(i + 1).Trim() : texto, NumberStyles.Integer, CultureInfo.InvariantCulture, out var numero);
            return new SerieNumero { Serie = serie, Numero = numero };
        }

        /// <summary>
        /// Builds one search row: the number text fills both number fields, and the customer is the
        /// wholesale name, else the retail full name. The total is price times units to send, so
        /// 100 × 2 plus 50 × 1 gives 250.
        /// </summary>
        private static RemitoSelectionData DatosRemito(Remito r)
        {
            var lineas = r.Lineas ?? new TrackableCollection<RemitoLinea>();
            return new RemitoSelectionData
            {
                ID = r.ID,
                SerieYNroInterno = NumeroDocumento(r.SerieInterna, r.NumeroInterno),
                NumeroDocumento = NumeroDocumento(r.SerieInterna, r.NumeroInterno),
                EstadoRemito = r.EstadoRemito,
                TipoDocumento = r.TipoDocumento?.Nombre,
                FechaDocumento = r.FechaDocumento,
                Descripcion = r.Descripcion,
                IDMoneda = r.Moneda?.ID ?? 0,
                SucursalOrigen = r.DepositoOrigen?.Sucursal?.Nombre,
                DepositoOrigen = r.DepositoOrigen?.Nombre,
                SucursalDestino = r.DepositoDestino?.Sucursal?.Nombre,
                DepositoDestino = r.DepositoDestino?.Nombre,
                Cliente = (r.Cliente as ClienteMayorista)?.Nombre ?? (r.Cliente as ClienteRetail)?.NombreApellido,
                TotalFinalIVAIncl = lineas.Sum(x => x.PrecioUnitario * (decimal)x.CantidadEnviar),
                Lineas = lineas.Select(x => new RemitoSelectionData.RemitoLineaSelectionData
                {
                    IDSKUEmpresa = x.IDSKUEmpresa,
                    CodigoSKU = x.SKUEmpresa?.CodigoInterno?.CodigoBarras,
                    Cantidad = x.CantidadEnviar,
                }).ToList(),
            };
        }

        #endregion
    }
}
