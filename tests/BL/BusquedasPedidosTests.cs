/*
 * Exercises the order window through the facade on a temporary database seeded by StockDatos,
 * which supplies the branches, depots, SKUs and user used here. Orders and lines are written as
 * raw SQL by the Pedido and Linea helpers, so a test can start an order in any state with served
 * quantities already set. Each test then calls a state change, copy, delete, branch change or
 * print load. It reads the outcome back through GetPedidosByFilter, often via Estado.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The orders window (PedidoSelection): search, the state buttons, copy, delete, branch change and printing data.</summary>
    public class BusquedasPedidosTests
    {
        /// <summary>
        /// Inserts an order in the given state and returns the ID that d.Ultimo gives for the
        /// Pedido table. NumeroInterno is parsed from numero after its first two characters, so
        /// "P-12" stores 12; destino may be null.
        /// </summary>
        private static long Pedido(StockDatos d, Sucursal origen, Sucursal destino, EstadoPedido estado, DateTime fecha, string numero, bool cancelado = false, string externo = null, long? idCliente = null)
        {
            d.Sql(@"INSERT INTO Pedido (SerieInterna, NumeroInterno, SerieYNroInterno, EstadoPedido, IDEmpresa, IDSucursalOrigen, IDSucursalDestino, Fecha, Cancelado, NroPedidoExterno, IDCliente)
                VALUES ('P', @n, @numero, @estado, @empresa, @origen, @destino, @fecha, @cancelado, @externo, @idCliente)",
                new { n = long.Parse(numero.Substring(2)), numero, estado = (int)estado, empresa = d.Empresa.ID, origen = origen.ID, destino = destino?.ID, fecha, cancelado, externo, idCliente });
            return d.Ultimo("Pedido");
        }

        /// <summary>
        /// Adds a line priced 12.5. The quantity still pending is cantidad minus servida, e.g. 10
        /// ordered with 4 served leaves 6.
        /// </summary>
        private static void Linea(StockDatos d, long idPedido, SKUEmpresa sku, double cantidad, double servida = 0)
        {
            d.Sql("INSERT INTO PedidoSKU (IDPedido, IDSKUEmpresa, Cantidad, CantidadServida, PrecioUnitarioIvaInc) VALUES (@idPedido, @idSKU, @cantidad, @servida, 12.5)",
                new { idPedido, idSKU = sku.ID, cantidad, servida });
        }

        /// <summary>
        /// Passes true for the tenth and twelfth filter arguments, so the order is found whether it
        /// is Cerrado or Pendiente.
        /// </summary>
        private static EstadoPedido Estado(StockDatos d, long id)
        {
            return d.Facade.GetPedidosByFilter(new EntityID<Pedido>(id), null, null, null, null, null, null, null, null, true, null, true, null).Single().EstadoPedido;
        }

        /// <summary>
        /// GetPedidosByFilter's arguments, as used here, are: order, origin branch, destination
        /// branch, customer, state, date from and to, destination depot, picking user, a flag that
        /// adds cancelled orders, external-number text, a second flag, and season.
        /// </summary>
        [Fact]
        public void Buscar_pedidos_filtra_por_cada_campo_y_trae_las_lineas_con_lo_pendiente()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                d.Sql("INSERT INTO Cliente (Discriminador, Nombre) VALUES ('ClienteMayorista', 'Tienda')");
                var idCliente = d.Ultimo("Cliente");
                var temporada = db.Guardar(new Temporada { Codigo = "V25", Nombre = "Verano" });
                // Gives Pantalon's SKU a season; viejo has a Pantalon line, so the season search
                // returns viejo.
                d.Sql("UPDATE SKU SET IDTemporada = @t WHERE IDSKU = (SELECT IDSKU FROM SKUEmpresa WHERE IDSKUEmpresa = @id)", new { t = temporada.ID, id = d.Pantalon.ID });
                var hoy = DateTime.Today.AddHours(10);
                var enviado = Pedido(d, d.Centro, d.Norte, EstadoPedido.Enviado, hoy, "P-1", externo: "EXT-9", idCliente: idCliente);
                Linea(d, enviado, d.Remera, 10, 4);
                var pendiente = Pedido(d, d.Norte, d.Centro, EstadoPedido.Pendiente, hoy, "P-2");
                var cancelado = Pedido(d, d.Centro, d.Norte, EstadoPedido.Cerrado, hoy, "P-3", cancelado: true);
                // Three months old, so the Today-only date search leaves it out.
                var viejo = Pedido(d, d.Centro, d.Norte, EstadoPedido.Recibido, hoy.AddMonths(-3), "P-4");
                Linea(d, viejo, d.Pantalon, 2);
                // The destination depot and picking user are set only on viejo, for the last
                // search.
                d.Sql("UPDATE Pedido SET IDDepositoDestino = @dep, IDUsuarioPicking = @usr WHERE IDPedido = @id", new { dep = d.DepNorte.ID, usr = d.Usuario.ID, id = viejo });
                Func<List<PedidoSelectionData>, long[]> ids = l => l.Select(x => x.ID).ToArray();
                var centro = d.Centro.GetEntityID();

                // The expected arrays are unsorted, so they also fix the order of the results;
                // cancelado comes ahead of enviado although it was inserted later.
                Assert.Equal(new[] { enviado, viejo }, ids(f.GetPedidosByFilter(null, centro, null, null, null, null, null, null, null, false, null, false, null)));
                Assert.Equal(new[] { cancelado, enviado, viejo }, ids(f.GetPedidosByFilter(null, centro, null, null, null, null, null, null, null, true, null, false, null)));
                // With the second flag false, the destination search leaves out the Pendiente
                // order, and with it true the order appears. A search by the Pendiente state finds
                // it even with the flag false.
                Assert.Empty(f.GetPedidosByFilter(null, null, centro, null, null, null, null, null, null, false, null, false, null));
                Assert.Equal(new[] { pendiente }, ids(f.GetPedidosByFilter(null, null, centro, null, null, null, null, null, null, false, null, true, null)));
                Assert.Equal(new[] { pendiente }, ids(f.GetPedidosByFilter(null, null, null, null, EstadoPedido.Pendiente, null, null, null, null, false, null, false, null)));
                Assert.Equal(new[] { enviado }, ids(f.GetPedidosByFilter(null, centro, null, null, null, DateTime.Today, DateTime.Today, null, null, false, null, false, null)));
                Assert.Equal(new[] { enviado }, ids(f.GetPedidosByFilter(null, null, null, new EntityID<ClienteMayorista>(idCliente), null, null, null, null, null, false, null, false, null)));
                // "ext" finds "EXT-9", a partial match that ignores case.
                Assert.Equal(new[] { enviado }, ids(f.GetPedidosByFilter(null, null, null, null, null, null, null, null, null, false, "ext", false, null)));
                Assert.Equal(new[] { viejo }, ids(f.GetPedidosByFilter(null, null, null, null, null, null, null, null, null, false, null, false, temporada.GetEntityID())));
                Assert.Equal(new[] { viejo }, ids(f.GetPedidosByFilter(null, null, null, null, null, null, null, d.DepNorte.GetEntityID(), d.Usuario.GetEntityID(), false, null, false, null)));

                var fila = f.GetPedidosByFilter(new EntityID<Pedido>(enviado), null, null, null, null, null, null, null, null, false, null, false, null).Single();
                var linea = fila.Lineas.Single();
                Assert.Equal(("P-1", EstadoPedido.Enviado, d.Norte.ID), (fila.SerieYNroInterno, fila.EstadoPedido, fila.IDSucursalDestino.Value));
                // Pending quantity is 10 - 4 = 6.
                Assert.Equal(("P-1", 10d, 6d, 12.5m, "7790001"), (linea.Pedido, linea.Cantidad, linea.CantidadPendiente, linea.PrecioUnitarioIvaInc, linea.SKUEmpresa.CodigoInterno.CodigoBarras));
            }
        }

        /// <summary>
        /// Traces Pendiente, confirm to Enviado, accept to Recibido, then two steps back to
        /// Pendiente. Closing gives Cerrado, and opening lands on Recibido rather than on the state
        /// held before closing. Each step is also tried from a state where it must throw.
        /// </summary>
        [Fact]
        public void Los_botones_de_estado_mueven_el_pedido_solo_desde_el_estado_que_la_pantalla_muestra()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var id = Pedido(d, d.Centro, d.Norte, EstadoPedido.Pendiente, DateTime.Now, "P-1");
                var pedido = new EntityID<Pedido>(id);
                var picker = db.Guardar(new Usuario { NombreUsuario = "picker" });

                Assert.Throws<BusinessException>(() => f.VolverPedidoAEstadoAnterior(pedido));
                // Picking cannot be assigned while the order is Pendiente; it is allowed once the
                // order is Recibido.
                Assert.Throws<BusinessException>(() => f.AsingarUsuarioPickingPedido(id, picker.ID));
                f.ConfirmarPedidoPorSolicitante(pedido);
                Assert.Equal(EstadoPedido.Enviado, Estado(d, id));
                Assert.Throws<BusinessException>(() => f.ConfirmarPedidoPorSolicitante(pedido));
                f.AceptarPedido(pedido);
                Assert.Equal(EstadoPedido.Recibido, Estado(d, id));

                f.AsingarUsuarioPickingPedido(id, picker.ID);
                Assert.Equal("picker", f.GetPedidosByFilter(pedido, null, null, null, null, null, null, null, null, true, null, true, null).Single().UsuarioPicking);
                // A second assignment throws while a picker is set, and removing the picker throws
                // the second time.
                Assert.Throws<BusinessException>(() => f.AsingarUsuarioPickingPedido(id, d.Usuario.ID));
                f.DesasingarUsuarioPickingPedido(id);
                Assert.Throws<BusinessException>(() => f.DesasingarUsuarioPickingPedido(id));

                f.VolverPedidoAEstadoAnterior(pedido);
                Assert.Equal(EstadoPedido.Enviado, Estado(d, id));
                f.VolverPedidoAEstadoAnterior(pedido);
                Assert.Equal(EstadoPedido.Pendiente, Estado(d, id));

                f.CerrarPedido(pedido);
                Assert.Equal(EstadoPedido.Cerrado, Estado(d, id));
                // A closed order cannot step back; it has to be reopened first.
                Assert.Throws<BusinessException>(() => f.VolverPedidoAEstadoAnterior(pedido));
                f.AbrirPedido(pedido);
                Assert.Equal(EstadoPedido.Recibido, Estado(d, id));
                // Opening applies only to closed orders, and the order is now Recibido.
                Assert.Throws<BusinessException>(() => f.AbrirPedido(pedido));

                f.ModificarObservacionPedido(id, "urgente");
                // The observation is stored as Descripcion.
                Assert.Equal("urgente", f.GetPedidosByFilter(pedido, null, null, null, null, null, null, null, null, true, null, true, null).Single().Descripcion);
            }
        }

        /// <summary>
        /// Closing an order that is already Cerrado does not throw, so closing a selection one
        /// order at a time goes through for all of them.
        /// </summary>
        [Fact]
        public void Cerrar_los_seleccionados_cierra_todos_aunque_uno_ya_este_cerrado()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var ids = new[] { EstadoPedido.Pendiente, EstadoPedido.Cerrado, EstadoPedido.Recibido }
                    .Select((e, i) => Pedido(d, d.Centro, d.Norte, e, DateTime.Now, "P-" + (i + 1))).ToList();

                foreach (var id in ids)
                    d.Facade.CerrarPedido(new EntityID<Pedido>(id));

                Assert.All(ids, id => Assert.Equal(EstadoPedido.Cerrado, Estado(d, id)));
            }
        }

        /// <summary>
        /// An order with any served quantity can neither step back nor be deleted; one with nothing
        /// served can be deleted.
        /// </summary>
        [Fact]
        public void Un_pedido_remitido_no_vuelve_atras_ni_se_borra()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var servido = Pedido(d, d.Centro, d.Norte, EstadoPedido.Recibido, DateTime.Now, "P-1");
                Linea(d, servido, d.Remera, 5, 2);
                var libre = Pedido(d, d.Centro, d.Norte, EstadoPedido.Pendiente, DateTime.Now, "P-2");
                Linea(d, libre, d.Remera, 5);

                Assert.Throws<BusinessException>(() => f.VolverPedidoAEstadoAnterior(new EntityID<Pedido>(servido)));
                Assert.Throws<BusinessException>(() => f.BorrarPedido(new EntityID<Pedido>(servido)));

                f.BorrarPedido(new EntityID<Pedido>(libre));
                Assert.Empty(f.GetPedidosByFilter(new EntityID<Pedido>(libre), null, null, null, null, null, null, null, null, true, null, true, null));
                // Deleting the order also removes its PedidoSKU lines.
                Assert.Equal(0L, Convert.ToInt64(f.ExecuteSelectSQL($"SELECT count(*) FROM PedidoSKU WHERE IDPedido = {libre}", null).Rows[0][0]));
                // A second delete raises EntityNotFoundException.
                Assert.Throws<EntityNotFoundException>(() => f.BorrarPedido(new EntityID<Pedido>(libre)));
            }
        }

        [Fact]
        public void Replicar_pedido_crea_uno_pendiente_con_el_siguiente_numero_y_las_mismas_lineas_sin_servir()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                // A closed order five days old, numbered P-7, with one line fully served and one
                // partly served.
                var id = Pedido(d, d.Centro, d.Norte, EstadoPedido.Cerrado, DateTime.Now.AddDays(-5), "P-7", externo: "EXT");
                Linea(d, id, d.Remera, 5, 5);
                Linea(d, id, d.Pantalon, 3, 1);

                // ReplicarPedido takes the edit copy from GetPedidoForEdit and returns the new
                // saved order.
                var copia = f.ReplicarPedido(f.GetPedidoForEdit(new EntityID<Pedido>(id)));

                Assert.NotEqual(id, copia.ID);
                var fila = f.GetPedidosByFilter(copia.GetEntityID(), null, null, null, null, null, null, null, null, true, null, true, null).Single();
                // With P-7 as the only order, the copy is numbered P-8, starts as Pendiente and
                // keeps the origin and destination.
                Assert.Equal(("P-8", EstadoPedido.Pendiente, d.Centro.ID, d.Norte.ID), (fila.SerieYNroInterno, fila.EstadoPedido, fila.IDSucursalOrigen, fila.IDSucursalDestino.Value));
                // The lines keep their SKU, quantity and order, but nothing is served: pending
                // equals the full quantities, 5 and 3.
                Assert.Equal(new[] { (d.Remera.ID, 5d, 5d), (d.Pantalon.ID, 3d, 3d) }, fila.Lineas.Select(l => (l.IDSKUEmpresa, l.Cantidad, l.CantidadPendiente)));
                Assert.Equal(new[] { "REM", "PAN" }, copia.SKUs.Select(l => l.SKUEmpresa.SKU.Producto.CodigoInterno));
            }
        }

        /// <summary>
        /// a (Pendiente) and b (Recibido) may change branch; cerrado (Cerrado) may not.
        /// </summary>
        [Fact]
        public void Cambiar_sucursal_de_pedidos_solo_con_estados_abiertos_y_un_deposito_de_esa_sucursal()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var a = Pedido(d, d.Norte, d.Norte, EstadoPedido.Pendiente, DateTime.Now, "P-1");
                var b = Pedido(d, d.Norte, d.Norte, EstadoPedido.Recibido, DateTime.Now, "P-2");
                var cerrado = Pedido(d, d.Norte, d.Norte, EstadoPedido.Cerrado, DateTime.Now, "P-3");

                // DepNorte does not belong to Centro, so the change is refused.
                Assert.Throws<BusinessException>(() => f.AsignarSucursalYDepositoPedido(new List<long> { a }, d.Centro.ID, d.DepNorte.ID));
                // One closed order in the list rejects the whole call, and a keeps Norte as its
                // destination afterwards.
                Assert.Throws<BusinessException>(() => f.AsignarSucursalYDepositoPedido(new List<long> { a, cerrado }, d.Centro.ID, d.DepCentro.ID));
                Assert.Equal(d.Norte.ID, f.GetPedidosByFilter(new EntityID<Pedido>(a), null, null, null, null, null, null, null, null, true, null, true, null).Single().IDSucursalDestino);

                f.AsignarSucursalYDepositoPedido(new List<long> { a, b }, d.Centro.ID, d.DepCentro.ID);

                var movidos = f.GetPedidosByFilter(null, null, d.Centro.GetEntityID(), null, null, null, null, null, null, true, null, true, null);
                // Both moved orders now carry Centro's depot as their destination depot; the IDs
                // are sorted before comparing.
                Assert.Equal(new[] { (a, d.DepCentro.ID), (b, d.DepCentro.ID) }, movidos.Select(x => (x.ID, x.IDDepositoDestino.Value)).OrderBy(x => x.Item1));
            }
        }

        [Fact]
        public void Imprimir_pedido_carga_sus_datos_y_el_stock_de_la_sucursal_de_origen()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                d.PonerStock(d.DepCentro, d.Remera, 7);
                d.PonerStock(d.DepNorte, d.Remera, 100);
                var id = Pedido(d, d.Centro, d.Norte, EstadoPedido.Recibido, DateTime.Now, "P-1");
                Linea(d, id, d.Remera, 5);
                Linea(d, id, d.Pantalon, 1);

                // Loads the order with its lines. LoadStockIntoLineasPedido then fills each line's
                // Stock for the branch passed, so it must run after this call.
                var pedido = f.LoadPedidoPropertiesForImpresion(id);
                f.LoadStockIntoLineasPedido(pedido.SKUs, pedido.IDSucursalOrigen);

                Assert.Equal("P-1", pedido.SerieYNroInterno);
                // Centro is the origin, so Remera shows the 7 in DepCentro, not the 100 in
                // DepNorte. Pantalón has no stock set and shows 0.
                Assert.Equal(new[] { ("Remera", 7d), ("Pantalón", 0d) }, pedido.SKUs.Select(l => (l.SKUEmpresa.SKU.Producto.Nombre, l.Stock)));
                // An unknown order ID raises EntityNotFoundException.
                Assert.Throws<EntityNotFoundException>(() => f.LoadPedidoPropertiesForImpresion(999));
            }
        }
    }
}
