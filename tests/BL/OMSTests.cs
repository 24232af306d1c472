/*
 * Checks the facade calls behind the web-order screens, each test against its own
 * BaseDeDatosTemporal that is disposed when its using block ends. A test seeds branches, SKUs,
 * invoices, orders and remitos through the OMSDatos helper and plain SQL. Where the case depends
 * on OMS parameters, it sets them with ParametroOMS first. It then reads results back through
 * facade queries, or runs facade commands and inspects the rows they leave. Order lines are passed
 * as tuples built by Linea, and order IDs reach the facade wrapped by ID; no state carries from
 * one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.OMS;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The web order screens (src/OMS) through the facade calls they make.</summary>
    public class OMSTests
    {
        /// <summary>
        /// Packs one order line for d.Orden as SKU ID, quantity and origin branch. The origin may
        /// be null; with SUCURSAL_ABASTECIMIENTO set, such a line later reports that branch as its
        /// origin.
        /// </summary>
        private static Tuple<long, int, Sucursal> Linea(long sku, int cantidad, Sucursal origen) => Tuple.Create(sku, cantidad, origen);

        /// <summary>
        /// Wraps the order's numeric ID in the typed EntityID that the facade's order methods take.
        /// </summary>
        private static EntityID<OrdenWeb> ID(OrdenWeb o) => new EntityID<OrdenWeb>(o.ID);

        /// <summary>
        /// Overwrites Valor_Parametro on the Parametros_OMS row with the given name. valor is
        /// formatted into a quoted SQL literal, so a quote inside a text value has to be passed
        /// doubled. A name with no row updates nothing.
        /// </summary>
        private static void ParametroOMS(BaseDeDatosTemporal db, string nombre, object valor)
        {
            db.Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{valor}' where Nombre_Parametro = '{nombre}'");
        }

        [Fact]
        public void Buscar_ordenes_web_por_filtro()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                // Orders created without a pickup branch take this default, which is why o2 later
                // reports Sur as its pickup branch.
                ParametroOMS(db, "SUCURSAL_RETIRO_DEFAULT", d.Sur.ID);
                var f1 = d.Factura(true);
                var f2 = d.Factura(false);
                // The three orders are built to differ on the filters below. o1 is a pickup at
                // Centro with a line from Norte. o2 has no pickup branch and a line from Centro.
                // o3 is a delivery with pickup branch Norte, invoice 0 and no lines.
                var o1 = d.Orden("A-100", new DateTime(2024, 3, 1, 10, 0, 0), d.Centro, f1, OrderType.PICKUP, Linea(d.Remera, 1, d.Norte));
                var o2 = d.Orden("A-200", new DateTime(2024, 3, 10, 10, 0, 0), null, f2, OrderType.DELIVERY, Linea(d.Gorro, 1, d.Centro));
                var o3 = d.Orden("B-300", new DateTime(2024, 4, 1, 10, 0, 0), d.Norte, 0, OrderType.DELIVERY);
                // The value d.Sql returns for this insert is used as a client ID, so o3 becomes
                // the only order tied to this client; o1 and o2 keep the client d.Orden gave them.
                var juan = d.Sql("INSERT INTO Cliente (Discriminador, Nombre, Apellido) VALUES ('ClienteFinalRetail', 'Juan', 'Perez')");
                // Marks o3 as dispatched and gives it a despachante, so the state, despachante and
                // finalizadas filters each have one order to tell apart.
                d.Sql("UPDATE OrdenWeb SET Estado = @p0, IDClient = @p1, Despachante = 'DAC' WHERE IDOrdenWeb = @p2", (long)OrdenWebEstado.Despachada, juan, o3.ID);

                // Calls GetOrdenesWebByFilter with only the named filters set and the eighth
                // argument left null, keeping the IDs in the order the facade returns them.
                // Without recientes, o1 comes before o2 and o2 before o3.
                List<long> Buscar(EntityID<OrdenWeb> id = null, DateTime? desde = null, DateTime? hasta = null, OrdenWebEstado? estado = null, OrdenWebTipoPickup? tipo = null,
                    string cliente = null, string numero = null, Sucursal sucursal = null, bool soloRetiro = false, string despachante = null, bool finalizadas = true, bool recientes = false)
                {
                    return db.Facade.GetOrdenesWebByFilter(id, desde, hasta, estado, tipo, cliente, numero, null, sucursal?.GetEntityID(), soloRetiro, despachante, finalizadas, recientes)
                        .Select(x => x.IDOrdenWeb).ToList();
                }

                // Filtering by ID alone returns one row. o2 keeps its invoice and reports the
                // SUCURSAL_RETIRO_DEFAULT branch as its pickup branch, because it was created
                // without one. A freshly created order reports EnProgreso.
                var fila = db.Facade.GetOrdenesWebByFilter(ID(o2), null, null, null, null, null, null, null, null, false, null).Single();
                Assert.Equal(f2, fila.IDFactura);
                Assert.Equal(d.Sur.ID, fila.IDSucursalRetiro);
                Assert.Equal(OrdenWebEstado.EnProgreso, fila.Estado);
                // An invoice ID of 0 given to d.Orden comes back as a null IDFactura, meaning the
                // order has no invoice.
                Assert.Null(db.Facade.GetOrdenesWebByFilter(ID(o3), null, null, null, null, null, null, null, null, false, null).Single().IDFactura);

                // The range covers the month of o1 and o2 up to its last second, while o3 falls in
                // the following month.
                Assert.Equal(new[] { o1.ID, o2.ID }, Buscar(desde: new DateTime(2024, 3, 1), hasta: new DateTime(2024, 3, 31, 23, 59, 59)));
                // Retiro selects only o1, the PICKUP order. o3 has a pickup branch but is
                // DELIVERY, so the pickup type follows the order type and not the branch.
                Assert.Equal(new[] { o1.ID }, Buscar(tipo: OrdenWebTipoPickup.Retiro));
                // The lowercase text matches the client d.Orden assigned to o1 and o2, so the
                // client search ignores case. o3 now belongs to the inserted client and drops out.
                Assert.Equal(new[] { o1.ID, o2.ID }, Buscar(cliente: "torres"));
                // The text spans the first name, a space and the start of the surname, so the
                // client match runs on the joined full name.
                Assert.Equal(new[] { o3.ID }, Buscar(cliente: "Juan Pe"));
                // The number is trimmed and compared without case, so the padded lowercase text
                // still finds o2.
                Assert.Equal(new[] { o2.ID }, Buscar(numero: " a-200 "));
                // A branch matches an order through its pickup branch (o3) or through the origin
                // of one of its lines (o1's line from Norte).
                Assert.Equal(new[] { o1.ID, o3.ID }, Buscar(sucursal: d.Norte));
                // soloRetiro limits the branch match to the pickup branch, so o1, tied to Norte
                // only by a line, drops out.
                Assert.Equal(new[] { o3.ID }, Buscar(sucursal: d.Norte, soloRetiro: true));
                // o2 was stored without a pickup branch but still matches Sur here, so the pickup
                // filter uses the default branch the row reports.
                Assert.Equal(new[] { o2.ID }, Buscar(sucursal: d.Sur, soloRetiro: true));
                // The despachante filter matches a lowercase fragment of the stored value, so it
                // ignores case.
                Assert.Equal(new[] { o3.ID }, Buscar(estado: OrdenWebEstado.Despachada, despachante: "da"));
                // finalizadas false drops o3, so Despachada counts as a finished state for this
                // filter.
                Assert.Equal(new[] { o1.ID, o2.ID }, Buscar(finalizadas: false));
                // recientes returns the newest order first, ranked by the creation dates given to
                // d.Orden.
                Assert.Equal(new[] { o3.ID, o2.ID, o1.ID }, Buscar(recientes: true));
            }
        }

        [Fact]
        public void Ver_las_lineas_y_los_estados_de_una_orden()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                // With this parameter set, a line stored with a null origin reports Norte as its
                // origin, both among the lines and among their states.
                ParametroOMS(db, "SUCURSAL_ABASTECIMIENTO", d.Norte.ID);
                var factura = d.Factura(true, Tuple.Create(d.Remera, 2.0), Tuple.Create(d.Gorro, 1.0));
                // The Remera line has no origin and the Gorro line comes from Centro. The invoice
                // carries the same SKUs and quantities.
                var orden = d.Orden("A-1", DateTime.Now, d.Centro, factura, OrderType.PICKUP, Linea(d.Remera, 2, null), Linea(d.Gorro, 1, d.Centro));
                // remito takes the Remera out of the Norte deposit and is linked to that line
                // below. final is a final remito for the Gorro that no line points to.
                var remito = d.Remito(orden.ID, d.DepositoNorte, d.DepositoCentro, EstadoRemito.PRERREMITO, d.Remera, 2);
                var final = d.Remito(orden.ID, d.DepositoCentro, d.DepositoSur, EstadoRemito.PRERREMITO, d.Gorro, 1, esFinal: true);
                // Only lines whose IDRemito is set report a remito; this links the Remera line
                // alone.
                d.Sql("UPDATE OrdenWebLinea SET IDRemito = @p0 WHERE IDSKUEmpresa = @p1", remito, d.Remera);

                var lineas = db.Facade.GetOrdenWebLineas(ID(orden));
                // Lines come back in insertion order with their SKU loaded, including its name and
                // barcodes (the code is in Item1). Each also has its quantity and origin branch,
                // with the null origin showing as Norte.
                Assert.Equal(new[] { d.Remera, d.Gorro }, lineas.Select(x => x.SKUEmpresa.ID));
                Assert.Equal("Remera M", lineas[0].SKUEmpresa.Nombre);
                Assert.Contains(lineas[0].SKUEmpresa.CodigosBarra, c => c.Item1 == "779001");
                Assert.Equal(new int?[] { 2, 1 }, lineas.Select(x => x.Cantidad));
                Assert.Equal(new[] { "Norte", "Centro" }, lineas.Select(x => x.SucursalOrigen.Nombre));

                var estados = db.Facade.GetEstadoLineasOrdenWeb(ID(orden));
                Assert.Equal(new[] { d.Norte.ID, d.Centro.ID }, estados.Select(x => x.IDSucursalOrigen));
                // The unlinked Gorro line reports IDRemito 0 and NODEFINIDO, so the final remito
                // for the Gorro is not taken as that line's remito.
                Assert.Equal(new[] { remito, 0L }, estados.Select(x => x.IDRemito));
                Assert.Equal(new[] { EstadoRemito.PRERREMITO, EstadoRemito.NODEFINIDO }, estados.Select(x => x.EstadoRemito));

                // An order made without lines, so its state can come only from remitos issued for
                // it.
                var legacy = d.Orden("A-2", DateTime.Now, d.Centro, factura, OrderType.PICKUP);
                d.Remito(legacy.ID, d.DepositoSur, d.DepositoCentro, EstadoRemito.DESPACHADO, d.Gorro, 1);
                // Results are keyed by order ID. The order with lines gets just the remito linked
                // to its line, with Norte as origin, and the final remito is left out. The order
                // without lines gets its own remito, with the origin taken from the branch of the
                // deposit it leaves (Sur).
                var porOrden = db.Facade.GetOrdenWebEstados(new List<EntityID<OrdenWeb>> { ID(orden), ID(legacy) });
                Assert.Equal(remito, porOrden[orden.ID].Single().IDRemito);
                Assert.Equal(d.Norte.ID, porOrden[orden.ID].Single().IDSucursalOrigen);
                Assert.Equal(Tuple.Create(d.Sur.ID, EstadoRemito.DESPACHADO), porOrden[legacy.ID].Select(x => Tuple.Create(x.IDSucursalOrigen, x.EstadoRemito)).Single());

                // An order counts as legacy when it has no lines. An ID with no order raises
                // BusinessException instead of returning false.
                Assert.False(db.Facade.CheckLegacyWebOrder(ID(orden)));
                Assert.True(db.Facade.CheckLegacyWebOrder(ID(legacy)));
                Assert.Throws<BusinessException>(() => db.Facade.CheckLegacyWebOrder(new EntityID<OrdenWeb>(999)));

                // Returns the order's invoice with the client's document and its lines in
                // insertion order. An order created with invoice 0 yields null.
                var deLaOrden = db.Facade.GetFacturaFromWebOrder(ID(orden));
                Assert.Equal(factura, deLaOrden.ID);
                Assert.Equal("1.234.567-8", deLaOrden.ClienteNroDocumento);
                Assert.Equal(new[] { "Remera Remera M", "Gorro Gorro M" }, deLaOrden.Lineas.Select(x => x.TextoLinea));
                Assert.Equal(new[] { 2.0, 1.0 }, deLaOrden.Lineas.Select(x => x.Cantidad));
                Assert.Null(db.Facade.GetFacturaFromWebOrder(ID(d.Orden("A-3", DateTime.Now, d.Centro, 0, OrderType.PICKUP))));
            }
        }

        [Fact]
        public void Reservar_las_lineas_de_la_sucursal_de_retiro()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                // The Remera line (2 units) comes from the pickup branch Centro, and the Gorro
                // line from Norte.
                var orden = d.Orden("A-1", DateTime.Now, d.Centro, 0, OrderType.PICKUP, Linea(d.Remera, 2, d.Centro), Linea(d.Gorro, 1, d.Norte));
                var lineas = db.Facade.GetOrdenWebLineas(ID(orden));

                // The padded code still counts toward the Remera line, since the count reaches 2
                // after one more scan. The line is selected only once both units have been
                // scanned.
                OMSPickingHelper.ScanArticle(lineas, " 779001 ");
                Assert.False(lineas[0].Selected);
                OMSPickingHelper.ScanArticle(lineas, "779001");
                Assert.True(lineas[0].Selected);
                Assert.Equal(2, lineas[0].Escaneados);
                // Scanning a line that is already complete, or a code that matches no line, raises
                // BusinessException. The Gorro line stays unselected throughout.
                Assert.Throws<BusinessException>(() => OMSPickingHelper.ScanArticle(lineas, "779001"));
                Assert.Throws<BusinessException>(() => OMSPickingHelper.ScanArticle(lineas, "000"));
                Assert.False(lineas[1].Selected);

                // Reads this order's entry from the per-order dictionary. It is true while the
                // order still has lines to reserve at its pickup branch.
                bool FaltaReservar(OrdenWeb o) => db.Facade.SucursalDestinoLineasSinReservarOrdenWeb(new List<EntityID<OrdenWeb>> { ID(o) })[o.ID];
                Assert.True(FaltaReservar(orden));
                // Reserving the Centro line alone turns the answer false, although the Gorro line
                // from Norte is still unreserved. So only lines whose origin is the pickup branch
                // count.
                d.Sql("UPDATE OrdenWebLinea SET Reservado = 1 WHERE IDOrdenWebLinea = @p0", lineas[0].ID);
                Assert.False(FaltaReservar(orden));

                // An order with no lines counts as pending until a final remito exists for it.
                var legacy = d.Orden("A-2", DateTime.Now, d.Centro, 0, OrderType.PICKUP);
                Assert.True(FaltaReservar(legacy));
                d.Remito(legacy.ID, d.DepositoCentro, d.DepositoSur, EstadoRemito.PRERREMITO, d.Remera, 1, esFinal: true);
                Assert.False(FaltaReservar(legacy));

                var cancelada = d.Orden("A-3", DateTime.Now, d.Centro, 0, OrderType.PICKUP, Linea(d.Remera, 1, d.Centro));
                // Once cancelled, the order reports false even though it has an unreserved line
                // from its pickup branch. An unknown order ID raises BusinessException.
                d.Sql("UPDATE OrdenWeb SET Estado = @p0 WHERE IDOrdenWeb = @p1", (long)OrdenWebEstado.Cancelada, cancelada.ID);
                Assert.False(FaltaReservar(cancelada));
                Assert.Throws<BusinessException>(() => db.Facade.SucursalDestinoLineasSinReservarOrdenWeb(new List<EntityID<OrdenWeb>> { new EntityID<OrdenWeb>(999) }));
            }
        }

        [Fact]
        public void Cancelar_una_orden_web_y_su_factura_suspendida()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var factura = d.Factura(true, Tuple.Create(d.Remera, 1.0));
                // The Remera line is linked to a PRERREMITO remito, and the Gorro line is reserved
                // and has a CONFIRMADO remito. Cancelling therefore has a reservation, a pending
                // remito and a confirmed one to handle.
                var orden = d.Orden("A-1", DateTime.Now, d.Centro, factura, OrderType.PICKUP, Linea(d.Remera, 1, d.Norte), Linea(d.Gorro, 1, d.Centro));
                var pendiente = d.Remito(orden.ID, d.DepositoNorte, d.DepositoCentro, EstadoRemito.PRERREMITO, d.Remera, 1);
                var confirmado = d.Remito(orden.ID, d.DepositoSur, d.DepositoCentro, EstadoRemito.CONFIRMADO, d.Gorro, 1);
                d.Sql("UPDATE OrdenWebLinea SET IDRemito = @p0 WHERE IDSKUEmpresa = @p1", pendiente, d.Remera);
                d.Sql("UPDATE OrdenWebLinea SET Reservado = 1 WHERE IDSKUEmpresa = @p0", d.Gorro);

                // Before cancelling, the invoice made with true is suspended and has no annulment
                // document.
                Assert.True(db.Facade.GetFactura(new EntityID<Factura>(factura)).Suspendida);
                Assert.Null(db.Facade.GetFacturaAnulacion(new EntityID<Factura>(factura)));

                // Cancelling deletes the pending remito with its lines and keeps the confirmed
                // one. It also clears every line's remito link and reservation and stores the
                // reason given.
                db.Facade.CancelarOrdenWeb(ID(orden), "El cliente desistió");

                Assert.Equal(0L, d.Valor("SELECT count(*) FROM Remito WHERE IDRemito = @p0", pendiente));
                Assert.Equal(0L, d.Valor("SELECT count(*) FROM RemitoLinea WHERE IDRemito = @p0", pendiente));
                Assert.Equal(1L, d.Valor("SELECT count(*) FROM Remito WHERE IDRemito = @p0", confirmado));
                Assert.Equal(0L, d.Valor("SELECT count(*) FROM OrdenWebLinea WHERE IDOrdenWeb = @p0 AND (IDRemito IS NOT NULL OR Reservado = 1)", orden.ID));
                Assert.Equal("El cliente desistió", d.Valor("SELECT MotivoCancelacion FROM OrdenWeb WHERE IDOrdenWeb = @p0", orden.ID));
                var fila = db.Facade.GetOrdenesWebByFilter(ID(orden), null, null, null, null, null, null, null, null, false, null).Single();
                Assert.Equal(OrdenWebEstado.Cancelada, fila.Estado);
                // A second cancellation of the same order raises BusinessException; the reason
                // argument can be left out.
                Assert.Throws<BusinessException>(() => db.Facade.CancelarOrdenWeb(ID(orden)));

                // Deleting the suspended invoice removes it and clears the invoice reference on
                // the order that used it.
                db.Facade.EliminarFacturaSuspendida(new EntityID<Factura>(factura));
                Assert.Null(db.Facade.GetFactura(new EntityID<Factura>(factura)));
                Assert.Null(db.Facade.GetOrdenesWebByFilter(ID(orden), null, null, null, null, null, null, null, null, false, null).Single().IDFactura);

                var finalizada = d.Factura(false, Tuple.Create(d.Gorro, 1.0));
                // An invoice made with false is not suspended, so deleting it that way raises
                // BusinessException.
                Assert.Throws<BusinessException>(() => db.Facade.EliminarFacturaSuspendida(new EntityID<Factura>(finalizada)));
                // GetFacturaAnulacion returns the invoice whose IDFacturaAnulada points at the
                // given one.
                var contradocumento = d.Sql("INSERT INTO Factura (IDCliente, IDFacturaAnulada) VALUES (@p0, @p1)", d.Cliente, finalizada);
                Assert.Equal(contradocumento, db.Facade.GetFacturaAnulacion(new EntityID<Factura>(finalizada)).ID);
            }
        }

        [Fact]
        public void La_factura_de_la_orden_se_muestra_con_su_codigo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var factura = d.Factura(false);
                // CodigoGenerado is the document type's name, a space and the invoice ID.
                d.Sql("UPDATE Factura SET IDTipoDocumento = @p0 WHERE IDFactura = @p1", d.Sql("INSERT INTO TipoDocumento (Nombre) VALUES ('e-Ticket')"), factura);
                Assert.Equal("e-Ticket " + factura, db.Facade.GetFactura(new EntityID<Factura>(factura)).CodigoGenerado);
            }
        }

        [Fact]
        public void Parametros_y_prioridades_de_sucursales_OMS()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                ParametroOMS(db, "SUCURSAL_ABASTECIMIENTO", d.Norte.ID);
                ParametroOMS(db, "SUCURSAL_RETIRO_DEFAULT", d.Centro.ID);
                ParametroOMS(db, "ID_REMITO_DEFAULT", 7);
                // The doubled quote keeps the SQL literal intact, and GetParametrosOMS reads the
                // value back with a single quote.
                ParametroOMS(db, "MAIL_ADMIN_OMS", "o''neil@mail");
                ParametroOMS(db, "ID_REPORTE_DEFAULT", 9);
                // FacturarAlIniciarProceso is stored as the text True and read back as a boolean.
                ParametroOMS(db, "FACTURAR_AL_INICIAR_PROCESO_OMS", "True");

                var p = db.Facade.GetParametrosOMS();
                Assert.Equal(d.Norte.ID, p.IDSucursalAbast);
                Assert.Equal(d.Centro.ID, p.IDSucursalRetiro);
                Assert.Equal(7, p.IDTipoDocRemito);
                Assert.Equal("o'neil@mail", p.MailAdmin);
                Assert.Equal(9, p.IDReporte);
                Assert.True(p.FacturarAlIniciarProceso);

                // Priorities come back ordered by their number, Sur (1) before Centro (2).
                db.Facade.AddBranchesPriorities(new List<PrioridadesOMSSelectionData>
                {
                    new PrioridadesOMSSelectionData { IdSucursal = d.Sur.ID, Prioridad = 1 },
                    new PrioridadesOMSSelectionData { IdSucursal = d.Centro.ID, Prioridad = 2 },
                });
                Assert.Equal(new[] { "Sur", "Centro" }, db.Facade.GetBranchesPriorities().Select(x => x.Nombre));
                // Each call replaces the whole set, so after this one only Norte remains, with
                // priority 1.
                db.Facade.AddBranchesPriorities(new List<PrioridadesOMSSelectionData> { new PrioridadesOMSSelectionData { IdSucursal = d.Norte.ID, Prioridad = 1 } });
                Assert.Equal(new[] { Tuple.Create(d.Norte.ID, 1) }, db.Facade.GetBranchesPriorities().Select(x => Tuple.Create(x.IdSucursal, x.Prioridad)));

                // A branch listed twice, or an ID with no branch, raises BusinessException. The
                // set stored before the failing call stays as it was.
                Assert.Throws<BusinessException>(() => db.Facade.AddBranchesPriorities(new List<PrioridadesOMSSelectionData>
                {
                    new PrioridadesOMSSelectionData { IdSucursal = d.Sur.ID, Prioridad = 1 },
                    new PrioridadesOMSSelectionData { IdSucursal = d.Sur.ID, Prioridad = 2 },
                }));
                Assert.Throws<BusinessException>(() => db.Facade.AddBranchesPriorities(new List<PrioridadesOMSSelectionData>
                {
                    new PrioridadesOMSSelectionData { IdSucursal = d.Sur.ID, Prioridad = 1 },
                    new PrioridadesOMSSelectionData { IdSucursal = 999, Prioridad = 2 },
                }));
                Assert.Equal(new[] { d.Norte.ID }, db.Facade.GetBranchesPriorities().Select(x => x.IdSucursal));
            }
        }

        [Fact]
        public void Stock_asignable_y_datos_para_editar_la_orden()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                // Stock per deposit: Remera 5 at Centro and 3 at Norte, Gorro 2 at Sur, all dated
                // the day before.
                foreach (var m in new[] { Tuple.Create(d.Remera, d.DepositoCentro, 5.0), Tuple.Create(d.Remera, d.DepositoNorte, 3.0), Tuple.Create(d.Gorro, d.DepositoSur, 2.0) })
                    d.Sql("INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, Cantidad, TipoMovimiento) VALUES (@p0, @p1, @p2, @p3, 5)", DateTime.Now.AddDays(-1), m.Item1, m.Item2, m.Item3);
                var otra = d.Orden("B-1", DateTime.Now, d.Sur, 0, OrderType.PICKUP);
                // This other order's PRERREMITO takes 1 Remera out of Norte and counts as reserved
                // there.
                d.Remito(otra.ID, d.DepositoNorte, d.DepositoSur, EstadoRemito.PRERREMITO, d.Remera, 1);
                var orden = d.Orden("A-1", DateTime.Now, d.Centro, 0, OrderType.PICKUP, Linea(d.Remera, 2, d.Centro), Linea(d.Gorro, 1, d.Sur));
                // The reserved Remera line of orden accounts for the 2 reserved at Centro.
                d.Sql("UPDATE OrdenWebLinea SET Reservado = 1 WHERE IDOrdenWeb = @p0 AND IDSKUEmpresa = @p1", orden.ID, d.Remera);
                db.Facade.AddBranchesPriorities(new List<PrioridadesOMSSelectionData>
                {
                    new PrioridadesOMSSelectionData { IdSucursal = d.Norte.ID, Prioridad = 1 },
                    new PrioridadesOMSSelectionData { IdSucursal = d.Centro.ID, Prioridad = 2 },
                });

                // Only prioritised branches are listed, in priority order. Available stock is
                // deposit minus reserved: Norte 3 minus 1 is 2, and Centro 5 minus 2 is 3.
                var stock = db.Facade.GetVWStockActualAsignableOMSData(new List<long> { d.Remera }).Select(x => Tuple.Create(x.Sucursal.Nombre, x.CantDeposito, x.CantReservada, x.CantDisponibleTeorica)).ToList();
                Assert.Equal(new[] { Tuple.Create("Norte", 3.0, 1.0, 2.0), Tuple.Create("Centro", 5.0, 2.0, 3.0) }, stock);
                // Passing null clears the priorities. Sur, never prioritised, is then listed for
                // the Gorro with its 2 units.
                db.Facade.AddBranchesPriorities(null);
                Assert.Contains(db.Facade.GetVWStockActualAsignableOMSData(new List<long> { d.Gorro }), x => x.IDSucursal == d.Sur.ID && x.CantDeposito == 2);

                // Per SKU, the tuple holds the ordered quantity and the reserved quantity. The
                // Remera has 2 and 2 through its reserved line; the Gorro has 1 and 0.
                var totales = db.Facade.GetTotalAmountsForWebOrderEditing(ID(orden));
                Assert.Equal(Tuple.Create(2, 2L), totales[d.Remera]);
                Assert.Equal(Tuple.Create(1, 0L), totales[d.Gorro]);
                // For an order without lines, the quantity comes from its invoice (3 Remera) and
                // the reserved amount from its pending remito (1).
                var legacy = d.Orden("A-2", DateTime.Now, d.Centro, d.Factura(true, Tuple.Create(d.Remera, 3.0)), OrderType.PICKUP);
                d.Remito(legacy.ID, d.DepositoNorte, d.DepositoCentro, EstadoRemito.PRERREMITO, d.Remera, 1);
                Assert.Equal(Tuple.Create(3, 1L), db.Facade.GetTotalAmountsForWebOrderEditing(ID(legacy))[d.Remera]);

                // Only SKUs with an image appear as keys, so the Gorro is absent.
                var imagenes = db.Facade.GetImagenesSKUForWebOrderEditing(new List<long> { d.Remera, d.Gorro });
                Assert.Equal(new[] { d.Remera }, imagenes.Keys);
                Assert.Equal(d.Imagen, imagenes[d.Remera].IDImagen);
                Assert.Equal("http://img/remera.png", imagenes[d.Remera].ImageURL);

                // Branch coordinates are keyed by branch ID, and a branch with none stored gets a
                // pair of nulls.
                var ubicaciones = db.Facade.GetUbicacionesSucursalesForWebOrderEditing();
                Assert.Equal(Tuple.Create((decimal?)-34.9m, (decimal?)-56.2m), ubicaciones[d.Centro.ID]);
                Assert.Equal(Tuple.Create((decimal?)null, (decimal?)null), ubicaciones[d.Norte.ID]);
            }
        }

        [Fact]
        public void Editar_la_orden_busca_el_cliente_el_articulo_y_las_sucursales()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                // Three clients that the default search must skip: a wholesale client, a
                // blacklisted retail client and an employee.
                d.Sql("INSERT INTO Cliente (Discriminador, Nombre, DocumentoIdentidad) VALUES ('ClienteMayorista', 'Ana SA', '12345678')");
                d.Sql("INSERT INTO Cliente (Discriminador, Nombre, Apellido, DocumentoIdentidad, ListaNegra) VALUES ('ClienteFinalRetail', 'Eva', 'Gil', '2.222.222-2', 1)");
                d.Sql("INSERT INTO Cliente (Discriminador, Nombre, Apellido, DocumentoIdentidad) VALUES ('Empleado', 'Leo', 'Paz', '3.333.333-3')");

                // The wholesale client stores this exact text as its document, yet only d.Cliente
                // comes back. So the search is limited to retail clients and compares documents
                // without their separators.
                var porDocumento = db.Facade.GetClientesRetailByFilters("", "12345678", "", "", "", true, false, null);
                Assert.Equal(new[] { d.Cliente }, porDocumento.Select(x => x.ID));
                Assert.Equal(new[] { "Ana", "Torres", "099", "ana@mail" }, new[] { porDocumento[0].Nombre, porDocumento[0].Apellido, porDocumento[0].Celular, porDocumento[0].Email });
                // A seven-digit ci still finds d.Cliente, and nombre matches across the first name
                // and the start of the surname.
                Assert.Equal(new[] { d.Cliente }, db.Facade.GetClientesRetailByFilters(ci: "1234567", isActive: true).Select(x => x.ID));
                Assert.Equal(new[] { d.Cliente }, db.Facade.GetClientesRetailByFilters(nombre: "ana torr").Select(x => x.ID));
                // The blacklisted client is found only when isBlackListed is true, with its dots
                // and dash ignored as above.
                Assert.Empty(db.Facade.GetClientesRetailByFilters(documento: "22222222", isBlackListed: false));
                Assert.Single(db.Facade.GetClientesRetailByFilters(documento: "22222222", isBlackListed: true));
                // Employees are excluded unless incluirEmpleados is true.
                Assert.Empty(db.Facade.GetClientesRetailByFilters(apellido: "Paz"));
                Assert.Single(db.Facade.GetClientesRetailByFilters(apellido: "Paz", incluirEmpleados: true));

                // With these flags the SKU comes with its product's main image loaded; an unknown
                // ID returns null.
                var sku = db.Facade.GetSKUEmpresaByID(new EntityID<SKUEmpresa>(d.Remera), true, false, null, true);
                Assert.Equal(d.Imagen, sku.ProductoEmpresa.Producto.IDImagenPrincipal);
                Assert.Equal("http://img/remera.png", sku.ProductoEmpresa.Producto.ImagenPrincipal.ImageURL);
                Assert.Null(db.Facade.GetSKUEmpresaByID(new EntityID<SKUEmpresa>(999)));

                // A branch flagged Borrado is left out of the search, and the name filter accepts
                // a lowercase fragment.
                d.Sql("UPDATE Sucursal SET Borrado = 1 WHERE IDSucursal = @p0", d.Sur.ID);
                Assert.Equal(new[] { "Centro", "Norte" }, db.Facade.SearchSucursales().Select(x => x.Nombre));
                Assert.Equal(new[] { "Norte" }, db.Facade.SearchSucursales("", "nor", null, null, false, false).Select(x => x.Nombre));
            }
        }
    }
}
