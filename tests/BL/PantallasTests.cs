/*
 * Checks facade calls used by shared screens, each test on its own BaseDeDatosTemporal. The calls
 * cover authorisation by role and function, a product's stock ledger, import folders, purchase
 * orders with partial deliveries and inventory counts. They also cover images, the receipts,
 * purchase invoices and payments of a cash session, and client and supplier account statements.
 * Data comes from the BusquedasDatos and StockDatos helpers, db.Guardar for entities, and d.Sql or
 * db.Insertar for raw rows, whose returned IDs serve as foreign keys in later inserts. Each test
 * then asserts on what the facade reads back or on the BusinessException it raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The calls of the screens that the shared screens open.</summary>
    public class PantallasTests
    {
        [Fact]
        public void PuedeAutorizar_pide_un_usuario_activo_con_la_funcion_y_el_rol()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                // gerente holds the function being checked, while cajero holds none.
                var gerente = db.Guardar(new Rol());
                db.Facade.AgregarFuncionRol(gerente.ID, FuncionesSeguridadCodes.REIMPRESION_CHEQUES);
                var cajero = db.Guardar(new Rol());
                var ana = db.Guardar(new Usuario { NombreUsuario = "jefa" });
                // The gerente role is granted at d.Empresa, yet it authorises ana at d.Centro
                // below, so a role given there applies at that branch.
                db.Facade.AsignarRol(ana.ID, gerente.ID, d.Empresa);
                var pepe = db.Guardar(new Usuario { NombreUsuario = "pepe" });
                db.Facade.AsignarRol(pepe.ID, cajero.ID, d.Centro);
                var funciones = new List<string> { FuncionesSeguridadCodes.REIMPRESION_CHEQUES };

                Assert.True(db.Facade.PuedeAutorizar(ana.GetEntityID(), d.Centro, funciones, null));
                // pepe's cajero role lacks the function, so asking for it fails.
                Assert.False(db.Facade.PuedeAutorizar(pepe.GetEntityID(), d.Centro, funciones, null));
                // Asking only for a role passes for a user who holds that role at the branch.
                Assert.True(db.Facade.PuedeAutorizar(pepe.GetEntityID(), d.Centro, null, new List<EntityID<Rol>> { cajero.GetEntityID() }));
                // With both lists, ana has the function but not the cajero role and is refused, so
                // both conditions must hold.
                Assert.False(db.Facade.PuedeAutorizar(ana.GetEntityID(), d.Centro, funciones, new List<EntityID<Rol>> { cajero.GetEntityID() }));
                // With neither list given, pepe is accepted on his role at Centro alone.
                Assert.True(db.Facade.PuedeAutorizar(pepe.GetEntityID(), d.Centro, null, null));

                // Deactivating the user makes the same check that passed before fail.
                d.Sql("UPDATE Usuario SET Activo = 0 WHERE IDUsuario = @id", new { id = ana.ID });
                Assert.False(db.Facade.PuedeAutorizar(ana.GetEntityID(), d.Centro, funciones, null));
            }
        }

        [Fact]
        public void GetMayorProducto_lleva_el_stock_antes_y_despues_de_cada_movimiento()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // Opening stock for the Remera: 5 at Centro and 7 at Norte.
                d.PonerStock(d.DepCentro, d.Remera, 5);
                d.PonerStock(d.DepNorte, d.Remera, 7);
                // desde is a second ahead, so the stock just put in falls before it and the two
                // movements below fall after it.
                var desde = DateTime.Now.AddSeconds(1);
                d.Sql("INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, Cantidad, TipoMovimiento) VALUES (@fecha, @sku, @dep, -2, 0)",
                    new { fecha = desde.AddMinutes(1), sku = d.Remera.ID, dep = d.DepCentro.ID });
                d.Sql("INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, Cantidad, TipoMovimiento) VALUES (@fecha, @sku, @dep, 4, 0)",
                    new { fecha = desde.AddMinutes(2), sku = d.Remera.ID, dep = d.DepCentro.ID });

                var mayor = db.Facade.GetMayorProducto(d.Remera.GetEntityID(), d.DepCentro.GetEntityID(), desde);

                // StockAnterior is the balance at desde, 5. Each movement then carries the balance
                // before and after it: 5 minus 2 is 3, then 3 plus 4 is 7.
                Assert.Equal(5, mayor.StockAnterior);
                Assert.Equal(new[] { 5.0, 3.0 }, mayor.Movimientos.Select(x => x.StockAnterior));
                Assert.Equal(new[] { 3.0, 7.0 }, mayor.Movimientos.Select(x => x.Stock));
                // With no deposit the opening balance adds every deposit, 5 plus 7 is 12.
                Assert.Equal(12, db.Facade.GetMayorProducto(d.Remera.GetEntityID(), null, desde).StockAnterior);
                // A SKU with no movements gives an empty list.
                Assert.Empty(db.Facade.GetMayorProducto(d.Pantalon.GetEntityID(), d.DepCentro.GetEntityID(), desde).Movimientos);
            }
        }

        [Fact]
        public void SaveCarpetaImportacion_exige_un_numero_unico_y_fecha_el_cierre()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                // Saving trims the number and sets the opening date to today when none is given.
                var carpeta = new CarpetaImportacion { NumeroCarpeta = " C-1 ", Estado = "Abierta" };
                db.Facade.SaveCarpetaImportacion(carpeta);
                Assert.Equal("C-1", carpeta.NumeroCarpeta);
                Assert.Equal(DateTime.Today, carpeta.FechaApertura);

                // Numbers compare without case, so c-1 clashes with the saved C-1. A blank number
                // and the state Perdida also raise BusinessException.
                Assert.Throws<BusinessException>(() => db.Facade.SaveCarpetaImportacion(new CarpetaImportacion { NumeroCarpeta = "c-1" }));
                Assert.Throws<BusinessException>(() => db.Facade.SaveCarpetaImportacion(new CarpetaImportacion { NumeroCarpeta = " " }));
                Assert.Throws<BusinessException>(() => db.Facade.SaveCarpetaImportacion(new CarpetaImportacion { NumeroCarpeta = "C-2", Estado = "Perdida" }));

                // Setting Cerrada stamps today as the closing date, and going back to Abierta
                // clears it again.
                carpeta.Estado = "Cerrada";
                db.Facade.SaveCarpetaImportacion(carpeta);
                Assert.Equal(DateTime.Today, db.Facade.GetObjectByID<CarpetaImportacion>(carpeta.ID).FechaCierre);
                carpeta.Estado = "Abierta";
                db.Facade.SaveCarpetaImportacion(carpeta);
                Assert.Null(db.Facade.GetObjectByID<CarpetaImportacion>(carpeta.ID).FechaCierre);
            }
        }

        [Fact]
        public void GetOrdenesByFilter_da_lo_pedido_lo_recibido_y_las_lineas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var proveedor = db.Guardar(new Proveedor { Nombre = "Textil" });
                // Inserts an order for the supplier, received at Centro, with one line each for
                // Remera and Pantalon, and returns the ID db.Insertar gives it.
                long Orden(double remeras, double pantalones)
                {
                    var id = db.Insertar("INSERT INTO Orden (IDProveedor, IDSucursalRecepcion) VALUES (@p, @s)", new { p = proveedor.ID, s = d.Centro.ID });
                    d.Sql("INSERT INTO OrdenSKU (IDOrden, IDSKUEmpresa, Cantidad) VALUES (@id, @sku, @c)", new { id, sku = d.Remera.ID, c = remeras });
                    d.Sql("INSERT INTO OrdenSKU (IDOrden, IDSKUEmpresa, Cantidad) VALUES (@id, @sku, @c)", new { id, sku = d.Pantalon.ID, c = pantalones });
                    return id;
                }
                var primera = Orden(10, 5);
                var segunda = Orden(2, 0);
                // The second order's 2 Remeras arrive in a delivery that has a reception date.
                var entrega = db.Insertar("INSERT INTO OrdenEntregaParcial (IDOrden, FechaRecepcion) VALUES (@id, @f)", new { id = segunda, f = DateTime.Now });
                d.Sql("INSERT INTO OrdenEntregaParcialSKU (IDEntregaParcial, IDSKUEmpresa, CantEntregada) VALUES (@e, @sku, 2)", new { e = entrega, sku = d.Remera.ID });
                // This delivery for the first order has no FechaRecepcion, and it is not counted
                // as received.
                var sinRecibir = db.Insertar("INSERT INTO OrdenEntregaParcial (IDOrden) VALUES (@id)", new { id = primera });
                d.Sql("INSERT INTO OrdenEntregaParcialSKU (IDEntregaParcial, IDSKUEmpresa, CantEntregada) VALUES (@e, @sku, 4)", new { e = sinRecibir, sku = d.Remera.ID });

                var ordenes = db.Facade.GetOrdenesByFilter(null, null, null, false);

                // Orders come with the later-inserted one first. The first order totals 10 plus 5,
                // which is 15, with 0 received, while the second shows its 2 received.
                Assert.Equal(new[] { segunda, primera }, ordenes.Select(x => x.ID));
                Assert.Equal("Textil", ordenes[1].Proveedor);
                Assert.Equal("Centro", ordenes[1].SucursalRecepcion);
                Assert.Equal(15, ordenes[1].Cantidad);
                Assert.Equal(0, ordenes[1].Recibido);
                Assert.Equal(2, ordenes[0].Recibido);
                Assert.Equal(new[] { d.Remera.ID, d.Pantalon.ID }, ordenes[1].Lineas.Select(x => x.IDSKUEmpresa));
                // The true flag keeps only the first order. The second has 2 ordered and 2
                // received, while the first has 15 ordered and none received.
                Assert.Equal(new[] { primera }, db.Facade.GetOrdenesByFilter(null, null, null, true).Select(x => x.ID));
                // Passing primera as both first arguments, together with the supplier, returns
                // only that order.
                Assert.Equal(new[] { primera }, db.Facade.GetOrdenesByFilter(primera, primera, proveedor.GetEntityID(), false).Select(x => x.ID));
            }
        }

        [Fact]
        public void La_toma_de_inventario_guarda_lo_contado_frente_al_stock_del_inicio()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // The inventory starts an hour ago. The Remera's 5 units enter five minutes before
                // that, and the Pantalon's 3 units five minutes after.
                var inicio = DateTime.Now.AddHours(-1);
                var inventario = db.Guardar(new Inventario { Deposito = d.DepCentro, FechaInicio = inicio });
                d.Sql("INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, Cantidad, TipoMovimiento) VALUES (@fecha, @sku, @dep, 5, 0)",
                    new { fecha = inicio.AddMinutes(-5), sku = d.Remera.ID, dep = d.DepCentro.ID });
                d.Sql("INSERT INTO MovimientoStock (Fecha, IDSKUEmpresa, IDDeposito, Cantidad, TipoMovimiento) VALUES (@fecha, @sku, @dep, 3, 0)",
                    new { fecha = inicio.AddMinutes(5), sku = d.Pantalon.ID, dep = d.DepCentro.ID });

                // Lines come only from stock held at the start, so the Pantalon is absent. The
                // Remera's theoretical quantity is 5, and nothing has been counted yet.
                var lineas = db.Facade.GetLineasInventario(inventario.GetEntityID());
                var remera = Assert.Single(lineas);
                Assert.Equal(d.Remera.ID, remera.IDSKUEmpresa);
                Assert.Equal("7790001", remera.CodigoSKU);
                Assert.Equal(5m, remera.CantidadTeorica);
                Assert.Equal(0m, remera.CantidadContada);

                remera.CantidadContada = 4;
                // Saving adds a line for a SKU not yet in the inventory (Pantalon, count 1). The
                // next save, with the Remera alone, replaces its count of 4 with 6 and leaves the
                // Pantalon's count alone.
                db.Facade.SaveConteoInventario(inventario.GetEntityID(), new List<InventarioSKUSelectionData>
                {
                    remera,
                    new InventarioSKUSelectionData { IDSKUEmpresa = d.Pantalon.ID, CantidadContada = 1 },
                });
                remera.CantidadContada = 6;
                db.Facade.SaveConteoInventario(inventario.GetEntityID(), new List<InventarioSKUSelectionData> { remera });

                lineas = db.Facade.GetLineasInventario(inventario.GetEntityID());
                Assert.Equal(new[] { 6m, 1m }, lineas.OrderBy(x => x.CodigoSKU).Select(x => x.CantidadContada));
                // The Pantalon's theoretical quantity stays 0 because its stock arrived after the
                // start. A negative count raises BusinessException.
                Assert.Equal(0m, lineas.Single(x => x.IDSKUEmpresa == d.Pantalon.ID).CantidadTeorica);
                Assert.Throws<BusinessException>(() => db.Facade.SaveConteoInventario(inventario.GetEntityID(),
                    new List<InventarioSKUSelectionData> { new InventarioSKUSelectionData { IDSKUEmpresa = d.Remera.ID, CantidadContada = -1 } }));

                // Once regularised, the inventory rejects further counts.
                db.Facade.RegularizarInventario(inventario.GetEntityID(), lineas, null);
                Assert.Throws<BusinessException>(() => db.Facade.SaveConteoInventario(inventario.GetEntityID(), lineas));
            }
        }

        [Fact]
        public void AgregarImagen_guarda_la_imagen_y_su_miniatura()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                // The thumbnail is optional. The list comes newest first, so the first image is
                // last and carries its thumbnail, and its full bytes are read back by ID.
                var primera = db.Facade.AgregarImagen(new byte[] { 1, 2, 3 }, new byte[] { 9 });
                var segunda = db.Facade.AgregarImagen(new byte[] { 4 }, null);

                Assert.Equal(new[] { segunda.ID, primera.ID }, db.Facade.GetImagenes().Select(x => x.ID));
                Assert.Equal(new byte[] { 9 }, db.Facade.GetImagenes().Last().Thumbnail);
                Assert.Equal(new byte[] { 1, 2, 3 }, db.Facade.GetObjectByID<Imagen>(primera.ID).Img);
                // An empty image raises BusinessException.
                Assert.Throws<BusinessException>(() => db.Facade.AgregarImagen(new byte[0], null));
            }
        }

        [Fact]
        public void GetRecibosByFilter_separa_ventas_de_compras_y_filtra_la_caja()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                // Two document types, one for sale receipts and one for purchase receipts; the
                // first argument of GetRecibosByFilter chooses between them.
                var venta = d.Sql("INSERT INTO TipoDocumento (Nombre, Tipo) VALUES ('Recibo', @t)", new { t = (int)TipoDoc.RECIBO });
                var compra = d.Sql("INSERT INTO TipoDocumento (Nombre, Tipo) VALUES ('Recibo de compra', @t)", new { t = (int)TipoDoc.RECIBO_COMPRA });
                var cliente = db.Guardar(new ClienteMayorista { Nombre = "Lola" });
                var proveedor = db.Guardar(new Proveedor { Nombre = "Textil" });
                var caja = d.Sql("INSERT INTO Caja (IDSucursal) VALUES (@s)", new { s = d.Centro.ID });
                var apertura = d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha) VALUES (@c, @f)", new { c = caja, f = DateTime.Today });
                // r1 is a sale receipt in d.Pesos within the cash session apertura. r2 is an
                // annulled sale receipt from three days ago, outside any session. r3 is a purchase
                // receipt for a supplier.
                var r1 = d.Sql("INSERT INTO Recibo (IDTipoDocumento, Numero, Fecha, IDCliente, IDMoneda, Importe, IDArqueoCaja) VALUES (@t, 1, @f, @c, @m, 100, @a)",
                    new { t = venta, f = DateTime.Today, c = cliente.ID, m = d.Pesos.ID, a = apertura });
                var r2 = d.Sql("INSERT INTO Recibo (IDTipoDocumento, Numero, Fecha, IDCliente, Importe, Anulado) VALUES (@t, 2, @f, @c, 50, 1)",
                    new { t = venta, f = DateTime.Today.AddDays(-3), c = cliente.ID });
                var r3 = d.Sql("INSERT INTO Recibo (IDTipoDocumento, Numero, Fecha, IDProveedor, Importe) VALUES (@t, 3, @f, @p, 70)",
                    new { t = compra, f = DateTime.Today, p = proveedor.ID });

                // With the last argument true, annulled receipts are included, so both sale
                // receipts come back. The client name fills Cliente and the currency code fills
                // Moneda.
                var ventas = db.Facade.GetRecibosByFilter(false, null, null, null, true);
                Assert.Equal(new[] { r1, r2 }, ventas.Select(x => x.ID));
                Assert.Equal("Lola", ventas[0].Cliente);
                Assert.Equal("UYU", ventas[0].Moneda);
                Assert.Equal(100m, ventas[0].Importe);
                // false drops the annulled r2, the session filter keeps r1, and the range from
                // five days ago to one day ago keeps r2.
                Assert.Equal(new[] { r1 }, db.Facade.GetRecibosByFilter(false, null, null, null, false).Select(x => x.ID));
                Assert.Equal(new[] { r1 }, db.Facade.GetRecibosByFilter(false, new EntityID<ArqueoCaja>(apertura), null, null, true).Select(x => x.ID));
                Assert.Equal(new[] { r2 }, db.Facade.GetRecibosByFilter(false, null, DateTime.Today.AddDays(-5), DateTime.Today.AddDays(-1), true).Select(x => x.ID));
                // Purchase receipts show the supplier's name in the Cliente field.
                var compras = db.Facade.GetRecibosByFilter(true, null, null, null, false);
                Assert.Equal(new[] { r3 }, compras.Select(x => x.ID));
                Assert.Equal("Textil", compras[0].Cliente);
            }
        }

        [Fact]
        public void GetFacturasCompraByFilter_de_una_caja_toma_sus_puntos_de_venta_mientras_estuvo_abierta()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var textil = db.Guardar(new Proveedor { Nombre = "Textil" });
                var otro = db.Guardar(new Proveedor { Nombre = "Botones" });
                var caja = d.Sql("INSERT INTO Caja (IDSucursal) VALUES (@s)", new { s = d.Centro.ID });
                // pos accumulates into the caja; otroPos belongs to the same branch but to no
                // caja.
                var pos = d.Sql("INSERT INTO POS (IDSucursal, Numero, IDCajaAcumula) VALUES (@s, 1, @c)", new { s = d.Centro.ID, c = caja });
                var otroPos = d.Sql("INSERT INTO POS (IDSucursal, Numero) VALUES (@s, 2)", new { s = d.Centro.ID });
                var inicio = DateTime.Today.AddHours(8);
                // The session opens at inicio and is closed by a second ArqueoCaja, linked through
                // IDAperturaCaja, eight hours later.
                var apertura = d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha) VALUES (@c, @f)", new { c = caja, f = inicio });
                d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha, tTipoArqueo, IDAperturaCaja) VALUES (@c, @f, 1, @a)", new { c = caja, f = inicio.AddHours(8), a = apertura });
                // Inserts a purchase invoice of 250 in UYU for the given POS, supplier and date.
                long Factura(long idPOS, long idProveedor, DateTime fecha) =>
                    d.Sql(@"INSERT INTO FacturaCompra (IDTipoDocumento, IDSucursal, IDPOS, IDProveedor, Fecha, Numero, Moneda, Total)
                        VALUES (1, @s, @pos, @p, @f, 10, 'UYU', 250)", new { s = d.Centro.ID, pos = idPOS, p = idProveedor, f = fecha });
                // enCaja falls inside the session on pos, and otroPuesto has the same time on the
                // other POS. despues is on pos after the closing.
                var enCaja = Factura(pos, textil.ID, inicio.AddHours(1));
                var otroPuesto = Factura(otroPos, textil.ID, inicio.AddHours(1));
                var despues = Factura(pos, otro.ID, inicio.AddHours(9));

                // Filtering by the session needs both a POS that accumulates into its caja and a
                // date between opening and closing, so only enCaja matches.
                Assert.Equal(new[] { enCaja }, db.Facade.GetFacturasCompraByFilter(null, null, null, new EntityID<ArqueoCaja>(apertura)).Select(x => x.ID));
                // The text matches a fragment of the supplier name without regard to case.
                Assert.Equal(new[] { despues }, db.Facade.GetFacturasCompraByFilter("boto", null, null, null).Select(x => x.ID));
                // A range from today to today returns all three, so the end date reaches the
                // invoice nine hours after inicio.
                var todas = db.Facade.GetFacturasCompraByFilter(null, DateTime.Today, DateTime.Today, null);
                Assert.Equal(3, todas.Count);
                Assert.Equal(250m, todas[0].Total);
                Assert.Equal("Textil", todas.Single(x => x.ID == otroPuesto).Proveedor);
            }
        }

        [Fact]
        public void GetMediosPagoArqueo_da_los_pagos_de_las_ventas_de_la_caja()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var caja = d.Sql("INSERT INTO Caja (IDSucursal) VALUES (@s)", new { s = d.Centro.ID });
                var apertura = d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha) VALUES (@c, @f)", new { c = caja, f = DateTime.Today });
                // A second session of the same caja, showing that payments are taken per session
                // and not per caja.
                var otra = d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha) VALUES (@c, @f)", new { c = caja, f = DateTime.Today });
                var cheque = d.Sql("INSERT INTO TipoMedioPago (Nombre) VALUES ('Cheque')");
                var banco = d.Sql("INSERT INTO Banco (Nombre) VALUES ('República')");
                var venta = d.Sql("INSERT INTO Factura (IDArqueoCaja, Fecha) VALUES (@a, @f)", new { a = apertura, f = DateTime.Now });
                // anulada is an annulled sale in the session, and its payment is left out.
                var anulada = d.Sql("INSERT INTO Factura (IDArqueoCaja, Fecha, Anulada) VALUES (@a, @f, 1)", new { a = apertura, f = DateTime.Now });
                var deOtra = d.Sql("INSERT INTO Factura (IDArqueoCaja, Fecha) VALUES (@a, @f)", new { a = otra, f = DateTime.Now });
                var pago = d.Sql("INSERT INTO FacturaMedioPago (IDFactura, IDTipoMedioPago, IDMoneda, Importe, NumeroCheque, IDBanco) VALUES (@f, @t, @m, 300, 'A-1', @b)",
                    new { f = venta, t = cheque, m = d.Pesos.ID, b = banco });
                d.Sql("INSERT INTO FacturaMedioPago (IDFactura, Importe) VALUES (@f, 10)", new { f = anulada });
                d.Sql("INSERT INTO FacturaMedioPago (IDFactura, Importe) VALUES (@f, 20)", new { f = deOtra });

                var pagos = db.Facade.GetMediosPagoArqueo(new EntityID<ArqueoCaja>(apertura));

                // Only the payment of the non-annulled sale in the session remains. Its type,
                // currency code, cheque number and bank name are resolved.
                var p = Assert.Single(pagos);
                Assert.Equal(pago, p.ID);
                Assert.Equal(venta, p.IDFactura);
                Assert.Equal("Cheque", p.TipoMedioPago);
                Assert.Equal("UYU", p.Moneda);
                Assert.Equal(300m, p.Importe);
                Assert.Equal("A-1", p.NumeroCheque);
                Assert.Equal("República", p.Banco);
            }
        }

        [Fact]
        public void El_estado_de_cuenta_suma_lo_que_se_debe_y_resta_lo_pagado_por_moneda()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var credito = d.Sql("INSERT INTO TipoDocumento (Nombre, Tipo) VALUES ('Factura crédito', @t)", new { t = (int)TipoDoc.FACTURA });
                var contado = d.Sql("INSERT INTO TipoDocumento (Nombre, Tipo, EsContado) VALUES ('Factura contado', @t, 1)", new { t = (int)TipoDoc.FACTURA });
                var recibo = d.Sql("INSERT INTO TipoDocumento (Nombre, Tipo) VALUES ('Recibo', @t)", new { t = (int)TipoDoc.RECIBO });
                var cliente = db.Guardar(new ClienteMayorista { Nombre = "Lola" });
                var dia = DateTime.Today.AddDays(-10);
                // Each invoice gets one line of 2 units at the given price, so its total is twice
                // the price.
                long Factura(long tipo, long moneda, DateTime fecha, double precio)
                {
                    var id = d.Sql("INSERT INTO Factura (IDTipoDocumento, IDCliente, IDMoneda, Fecha) VALUES (@t, @c, @m, @f)",
                        new { t = tipo, c = cliente.ID, m = moneda, f = fecha });
                    d.Sql("INSERT INTO FacturaLinea (IDFactura, IDSKUEmpresa, Cantidad, PrecioUnitario) VALUES (@id, 1, 2, @p)", new { id, p = precio });
                    return id;
                }
                // The totals are 100 in pesos, 20 in dollars, a cash sale of 1998 in pesos and
                // minus 10 in pesos three days in.
                Factura(credito, d.Pesos.ID, dia, 50);
                Factura(credito, d.Dolares.ID, dia.AddDays(1), 10);
                // A contado invoice is not part of the statement.
                Factura(contado, d.Pesos.ID, dia.AddDays(1), 999);
                Factura(credito, d.Pesos.ID, dia.AddDays(3), -5);
                // Receipt 7 pays 30 in pesos. Receipt 8 is annulled and is left out.
                d.Sql("INSERT INTO Recibo (IDTipoDocumento, Numero, Fecha, IDCliente, IDMoneda, Importe) VALUES (@t, 7, @f, @c, @m, 30)",
                    new { t = recibo, f = dia.AddDays(2), c = cliente.ID, m = d.Pesos.ID });
                d.Sql("INSERT INTO Recibo (IDTipoDocumento, Numero, Fecha, IDCliente, IDMoneda, Importe, Anulado) VALUES (@t, 8, @f, @c, @m, 30, 1)",
                    new { t = recibo, f = dia.AddDays(2), c = cliente.ID, m = d.Pesos.ID });

                var cuenta = db.Facade.GetEstadoCuentaCliente(new EntityID<Cliente>(cliente.ID));

                // Rows go by date and the balance runs per currency. Pesos start at 100 and
                // dollars at 20 on their own. Pesos then fall to 70 after the receipt and to 60
                // after the negative invoice, whose amount goes to Haber.
                Assert.Equal(new[] { "UYU", "USD", "UYU", "UYU" }, cuenta.Select(x => x.Moneda));
                Assert.Equal(new[] { 100m, 20m, 0m, 0m }, cuenta.Select(x => x.Debe));
                Assert.Equal(new[] { 0m, 0m, 30m, 10m }, cuenta.Select(x => x.Haber));
                Assert.Equal(new[] { 100m, 20m, 70m, 60m }, cuenta.Select(x => x.Saldo));
                // A receipt is labelled with its document type name and number.
                Assert.Equal("Recibo 7", cuenta[2].Documento);
                // Limiting the statement to dollars leaves the single row with 20.
                Assert.Equal(new[] { 20m }, db.Facade.GetEstadoCuentaCliente(new EntityID<Cliente>(cliente.ID), d.Dolares.GetEntityID()).Select(x => x.Saldo));

                var proveedor = db.Guardar(new Proveedor { Nombre = "Textil" });
                // On the supplier side, a purchase invoice of 400 with serie A and number 12, and
                // a receipt of 150 in pesos with no document type.
                d.Sql(@"INSERT INTO FacturaCompra (IDTipoDocumento, IDSucursal, IDProveedor, Fecha, Serie, Numero, Moneda, Total)
                    VALUES (@t, @s, @p, @f, 'A', 12, 'UYU', 400)", new { t = credito, s = d.Centro.ID, p = proveedor.ID, f = dia });
                d.Sql("INSERT INTO Recibo (Numero, Fecha, IDProveedor, IDMoneda, Importe) VALUES (3, @f, @p, @m, 150)",
                    new { f = dia.AddDays(1), p = proveedor.ID, m = d.Pesos.ID });

                var deuda = db.Facade.GetEstadoCuentaProveedor(proveedor.GetEntityID(), d.Pesos.GetEntityID());
                // The purchase invoice is labelled with its type name, then serie and number
                // joined by a dash. The untyped receipt is still labelled Recibo with its number.
                // The balance runs 400, then 400 minus 150, which is 250.
                Assert.Equal(new[] { "Factura crédito A-12", "Recibo 3" }, deuda.Select(x => x.Documento));
                Assert.Equal(new[] { 400m, 250m }, deuda.Select(x => x.Saldo));
                // The supplier has no dollar movements, so the statement in dollars is empty.
                Assert.Empty(db.Facade.GetEstadoCuentaProveedor(proveedor.GetEntityID(), d.Dolares.GetEntityID()));
            }
        }
    }
}
