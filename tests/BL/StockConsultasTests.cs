/*
 * Tests the stock queries, pack opening, inventory regularisation, partial deliveries,
 * replenishment orders, sales, prices and cached lists by checking exact quantities after known
 * setups. Every test builds a StockDatos over a fresh temporary database. That gives two branches
 * with a warehouse each, and the Remera and Pantalon SKUs. Stock enters through PonerStock, which
 * regularises an inventory. Invoices, price rows and exchange rates are inserted with raw SQL.
 * Queries then go through the facade, and the results are compared with numbers traced from that
 * setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The stock queries and stock changes of the other stock screens: ConsultaGeneralStock,
    /// ConsolidadoStockAFecha, AperturaDePacks, RegularizacionInventario, RecepcionOrdenEntregaParcial,
    /// PedidosPull with its preview, CreditoDisponibleCliente, and the SKU searches they share.
    /// </summary>
    public class StockConsultasTests
    {
        /// <summary>
        /// Builds a selection row with only the ID set; the queries below identify SKUs through it.
        /// </summary>
        private static SKUEmpresaSelectionData Fila(SKUEmpresa sku) => new SKUEmpresaSelectionData { ID = sku.ID };

        [Fact]
        public void El_stock_se_suma_por_sucursal_o_deposito_y_a_una_fecha_cuenta_lo_movido_hasta_entonces()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var depCentro2 = d.CrearDeposito(d.Centro, "Fondo");
                d.PonerStock(d.DepCentro, d.Remera, 5);
                // Backdates every movement so far by ten days, so only these 5 units exist at a
                // date five days ago; the movements below stay at today.
                d.Sql("UPDATE MovimientoStock SET Fecha = @fecha", new { fecha = DateTime.Now.AddDays(-10) });
                d.PonerStock(d.DepCentro, d.Remera, 3);
                d.PonerStock(depCentro2, d.Remera, 2);
                var skus = new List<SKUEmpresaSelectionData> { Fila(d.Remera), Fila(d.Pantalon) };

                // Remera at Centro adds both Centro warehouses: 5 + 3 in the main one plus 2 in
                // the second gives 10.
                var centro = d.Facade.GetConsultaStockSKUsEmpresa(skus, new List<long> { d.Centro.ID, d.Norte.ID });
                Assert.Equal(10, centro.Single(x => x.IDSkuEmpresa == d.Remera.ID && x.IDSucursal == d.Centro.ID).CantDeposito);
                // Four rows come from 2 SKUs × 2 branches, including rows with zero stock.
                Assert.Equal(4, centro.Count);
                // With soloConStock only Remera at Centro remains.
                Assert.Single(d.Facade.GetConsultaStockSKUsEmpresa(skus, new List<long> { d.Centro.ID, d.Norte.ID }, soloConStock: true));
                // A null SKU list with the warehouse restricted to DepCentro yields one row of 8
                // (5 + 3), leaving out the 2 in the second warehouse.
                Assert.Equal(8, d.Facade.GetConsultaStockSKUsEmpresa(null, new List<long> { d.Centro.ID }, true, new List<long> { d.DepCentro.ID }).Single().CantDeposito);

                var haceCinco = DateTime.Now.AddDays(-5);
                // Five days ago only the backdated 5 units had moved into DepCentro.
                Assert.Equal(5, d.Facade.GetStockRealAFecha(null, d.DepCentro.GetEntityID(), haceCinco, true).Single().CantDeposito);
                // The second warehouse's 2 units were moved today, so that date shows nothing
                // there.
                Assert.Empty(d.Facade.GetStockRealAFecha(skus, depCentro2.GetEntityID(), haceCinco, true));
                // The same date query through GetConsultaStockSKUsEmpresa also gives 5 for Centro.
                Assert.Equal(5, d.Facade.GetConsultaStockSKUsEmpresa(null, new List<long> { d.Centro.ID }, true, null, haceCinco, true, true).Single().CantDeposito);

                // With false as the last argument only Remera comes back; without it Pantalon
                // appears too, with zero.
                var enDeposito = d.Facade.GetConsultaStockSKUEmpresaEnDeposito(skus, d.DepCentro.ID, true, false);
                Assert.Equal(d.Remera.ID, enDeposito.Single().SKUEmpresaData.ID);
                Assert.Equal(2, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(skus, d.DepCentro.ID, true).Count);

                var ubicaciones = d.Facade.GetAllDepositoUbicacionesActivas(d.DepCentro.ID, new List<long> { d.Remera.ID });
                // All 8 units in DepCentro sit in its default location, where PonerStock puts
                // them.
                Assert.Equal(8, ubicaciones.Single().SKUsEmpresa.Single().Cantidad);
            }
        }

        [Fact]
        public void La_busqueda_de_articulos_filtra_por_cada_campo_del_filtro()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // The inactive SKU is used below to show which searches skip inactive rows and
                // which do not.
                var inactivo = d.CrearSKU("ZAP", "Zapato", "7790003", activo: false);
                // One unit of Pantalon makes it the only SKU with stock available.
                d.PonerStock(d.DepCentro, d.Pantalon, 1);
                List<long> Buscar(ProductoFilterParam f, bool conStock = false) =>
                    d.Facade.GetSKUsEmpresaByFilter(f, withStockDisponible: conStock).Select(x => x.ID).ToList();

                Assert.True(new ProductoFilterParam().IsEmpty());
                // The name match is partial and ignores case.
                Assert.Equal(new[] { d.Remera.ID }, Buscar(new ProductoFilterParam { Nombre = "REMER" }));
                // The padded barcode is trimmed, and " pan " style lower-case internal codes match
                // "PAN".
                Assert.Equal(new[] { d.Pantalon.ID }, Buscar(new ProductoFilterParam(new List<string> { " 7790002 " })));
                Assert.Equal(new[] { d.Pantalon.ID }, Buscar(new ProductoFilterParam { CodigosInternoProducto = new List<string> { "pan" } }));
                Assert.Equal(new[] { d.Remera.ID }, Buscar(new ProductoFilterParam(new List<long> { d.Remera.ID })));
                // The all-fields search matches part of the barcode 7790002.
                Assert.Equal(new[] { d.Pantalon.ID }, Buscar(new ProductoFilterParam { BusquedaTodosLosCampos = "0002" }));
                Assert.Equal(new[] { d.Pantalon.ID }, Buscar(new ProductoFilterParam(), conStock: true));
                // The inactive SKU is hidden by a name search unless IncluirInactivos is set, but
                // an explicit ID finds it either way.
                Assert.Empty(Buscar(new ProductoFilterParam { Nombre = "zapato" }));
                Assert.Equal(new[] { inactivo.ID }, Buscar(new ProductoFilterParam { Nombre = "zapato", IncluirInactivos = true }));
                Assert.Equal(new[] { inactivo.ID }, Buscar(new ProductoFilterParam(new List<long> { inactivo.ID })));

                // The barcode lookup skips the inactive SKU; the billing lookup with true as its
                // last argument returns it.
                Assert.Null(d.Facade.GetSKUEmpresaByCodigoBarras("7790003"));
                Assert.Equal("Remera", d.Facade.GetSKUEmpresaByCodigoBarras("7790001").SKU.Producto.Nombre);
                Assert.Equal(inactivo.ID, d.Facade.GetSKUEmpersaForFacturacion(null, "7790003", null, null, true).ID);
                // Lookup by IDs drops the inactive SKU unless the extra true argument is passed.
                Assert.Single(d.Facade.GetSKUsEmpresaByIDs(new List<EntityID<SKUEmpresa>> { d.Remera.GetEntityID(), inactivo.GetEntityID() }));
                Assert.Equal(2, d.Facade.GetSKUsEmpresaByIDs(new List<EntityID<SKUEmpresa>> { d.Remera.GetEntityID(), inactivo.GetEntityID() }, true).Count);
                // The padded lower-case code " rem " is trimmed and matched against Remera's
                // internal code.
                Assert.Equal(d.Remera.ID, d.Facade.GetProductoEmpresaByCoditoInternoOrGTIN(" rem ").SKUsEmpresa.Single().ID);
                Assert.Equal(d.Pantalon.ID, d.Facade.QuickFindProductos("7790", d.Centro.GetEntityID(), 1).Result.Single().ID);
                // StockSucursal reports the 1 unit of Pantalon at Centro.
                Assert.Equal(1, d.Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam(new List<long> { d.Pantalon.ID }), sucursalStock: d.Centro.GetEntityID()).Single().StockSucursal);
            }
        }

        [Fact]
        public void Consultar_stock_sin_lista_de_precios_busca_los_articulos_sin_precios()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                ListaPrecioSelectionData sinLista = null;
                // The price list argument comes from a null selection, and the name search must
                // still return Remera.
                var filas = d.Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam { Nombre = "remera" }, null, null, false, false, sinLista.GetSelectionEntityID(), false, null, null, false);
                Assert.Equal(new[] { d.Remera.ID }, filas.Select(x => x.ID));
            }
        }

        [Fact]
        public void Abrir_y_armar_packs_mueve_el_pack_y_sus_componentes()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var pack = d.CrearSKU("PACK", "Conjunto", "7790009");
                // The pack is made of 2 Remeras and 1 Pantalon.
                d.Sql("INSERT INTO SKUEmpresaComponente (IDSKUEmpresa, IDComponente, Cantidad) VALUES (@p, @r, 2), (@p, @pa, 1)",
                    new { p = pack.ID, r = d.Remera.ID, pa = d.Pantalon.ID });
                d.PonerStock(d.DepCentro, pack, 3);

                // Opening 2 of the 3 packs leaves 1 pack and releases 2×2 = 4 Remeras and 2×1 = 2
                // Pantalones.
                d.Facade.Abrir_CrearPack(pack.GetEntityID(), 2, true, d.DepCentro.GetEntityID(), "apertura");
                Assert.Equal(new[] { 1.0, 4, 2 }, new[] { pack, d.Remera, d.Pantalon }.Select(x => d.Stock(d.DepCentro, x)));
                // Building 1 pack takes back 2 Remeras and 1 Pantalon: pack 1→2, Remera 4→2,
                // Pantalon 2→1.
                d.Facade.Abrir_CrearPack(pack.GetEntityID(), 1, false, d.DepCentro.GetEntityID(), null);
                Assert.Equal(new[] { 2.0, 2, 1 }, new[] { pack, d.Remera, d.Pantalon }.Select(x => d.Stock(d.DepCentro, x)));
                Assert.Equal(2, d.Facade.GetConsultaStockSKUEmpresa(pack, d.Centro.ID, false, null, true).CantDeposito);

                // A SKU without components is rejected as a pack, and so is a quantity of zero.
                Assert.Throws<BusinessException>(() => d.Facade.Abrir_CrearPack(d.Remera.GetEntityID(), 1, true, d.DepCentro.GetEntityID(), null));
                Assert.Throws<BusinessException>(() => d.Facade.Abrir_CrearPack(pack.GetEntityID(), 0, true, d.DepCentro.GetEntityID(), null));
            }
        }

        [Fact]
        public void Regularizar_un_inventario_ajusta_las_diferencias_una_sola_vez()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                // The timestamp a minute back bounds the movement query below, so it also includes
                // the movement that PonerStock just made.
                var desde = DateTime.Now.AddMinutes(-1);
                var inventario = db.Guardar(new Inventario { Deposito = d.DepCentro, FechaInicio = DateTime.Now });
                // Remera is counted at 8 against a theoretical 10, giving an adjustment of −2.
                // Pantalon is 0 against 0, so its stock does not change.
                var lineas = new List<InventarioSKUSelectionData>
                {
                    new InventarioSKUSelectionData { IDSKUEmpresa = d.Remera.ID, CantidadTeorica = 10, CantidadContada = 8 },
                    new InventarioSKUSelectionData { IDSKUEmpresa = d.Pantalon.ID, CantidadTeorica = 0, CantidadContada = 0 },
                };

                d.Facade.RegularizarInventario(inventario.GetEntityID(), lineas, "faltante");

                Assert.Equal(8, d.Stock(d.DepCentro, d.Remera));
                Assert.Equal(0, d.Stock(d.DepCentro, d.Pantalon));
                // The last movement in the window is the adjustment. Its SKU field shows the
                // barcode, which StockDatos also sets as the internal code.
                var ajuste = d.Facade.GetAllMovimientosDeStock(null, true, null, d.DepCentro.GetEntityID(), desde, DateTime.Now, null, true).Last();
                Assert.Equal(-2, ajuste.Cantidad);
                Assert.Equal("7790001", ajuste.SKU);
                Assert.Equal("faltante", ajuste.Comentarios);
                // Regularising the same inventory a second time fails, as does an inventory ID
                // with no row.
                Assert.Throws<BusinessException>(() => d.Facade.RegularizarInventario(inventario.GetEntityID(), lineas, null));
                Assert.Throws<BusinessException>(() => d.Facade.RegularizarInventario(new EntityID<Inventario>(999), lineas, null));
            }
        }

        [Fact]
        public void Recibir_una_entrega_parcial_ingresa_lo_entregado_una_vez()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var orden = db.Guardar(new Orden { SucursalRecepcion = d.Centro });
                var entrega = new OrdenEntregaParcial
                {
                    Orden = orden,
                    SKUs = new TrackableCollection<OrdenEntregaParcialSKU> { new OrdenEntregaParcialSKU { SKUEmpresa = d.Remera, IDSKUEmpresa = d.Remera.ID, CantEstimada = 5, CantEntregada = 4 } },
                };
                // Saving fails while the delivery has no receiving location.
                Assert.Throws<BusinessException>(() => d.Facade.SaveOrdenEntregaParcial(entrega));

                entrega.DepositoUbicacionIngreso = d.DepCentro.UbicacionDefault;
                d.Facade.SaveOrdenEntregaParcial(entrega);

                // The delivered 4 enter stock, not the estimated 5.
                Assert.Equal(4, d.Stock(d.DepCentro, d.Remera));
                Assert.Equal(4, db.Facade.GetObjectByID<OrdenEntregaParcial>(entrega.ID, null, false, x => x.SKUs).SKUs.Single().CantEntregada);
                // Saving the same delivery again fails, so the units enter only once.
                Assert.Throws<BusinessException>(() => d.Facade.SaveOrdenEntregaParcial(entrega));
            }
        }

        [Fact]
        public void Los_pedidos_de_reposicion_se_arman_por_deposito_y_lineas_y_piden_al_destino()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 6);
                // Each tuple carries a SKU, the Norte branch, a quantity and the Norte warehouse.
                var lineas = new List<Tuple<long, long, double, long>>
                {
                    Tuple.Create(d.Remera.ID, d.Norte.ID, 3.0, d.DepNorte.ID),
                    Tuple.Create(d.Pantalon.ID, d.Norte.ID, 2.0, d.DepNorte.ID),
                };

                // With 1 as the last argument each line gets its own order; with 15 both lines
                // fall into a single order.
                var pedidos = d.Facade.CreatePedidosFromPedidosPull(d.Centro.ID, lineas, 1);
                Assert.Equal(2, pedidos.Count);
                // Each line carries the number of its parent order.
                Assert.Equal(pedidos[0].SerieYNroInterno, pedidos[0].Lineas.Single().Pedido);
                Assert.Equal(2, pedidos.Sum(x => x.Lineas.Count));
                Assert.Single(d.Facade.CreatePedidosFromPedidosPull(d.Centro.ID, lineas, 15));
                // Asking from Norte, the same branch the lines point to, is rejected.
                Assert.Throws<BusinessException>(() => d.Facade.CreatePedidosFromPedidosPull(d.Norte.ID, lineas, 15));

                pedidos.ForEach(p => p.EstadoPedido = EstadoPedido.Observado);
                d.Facade.SavePedidos(pedidos);

                // Saving assigns the numbers PED-1 and PED-2 in list order and gives each order an
                // ID.
                Assert.Equal(new[] { "PED-1", "PED-2" }, pedidos.Select(x => x.SerieYNroInterno));
                Assert.All(pedidos, p => Assert.NotEqual(0, p.ID));
                // The 3 Remeras ordered show as pending at DepNorte.
                Assert.Equal(3, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepNorte.ID, true).CantPedido);
                var productos = new List<EntityID<Producto>> { d.Remera.SKU.Producto.GetEntityID() };
                var foto = d.Facade.GetFotoStockOtrasSucursales(productos, new List<long> { d.Centro.ID });
                // The stock photo for Centro shows its 6 Remeras, and the row carries the product
                // name.
                Assert.Equal(6, foto[d.Remera.ID].GetStockSucursal(d.Centro.ID));
                Assert.Equal("Remera", foto[d.Remera.ID].SKUData.Producto);
                // With a null branch list, Centro reports 0.
                Assert.Equal(0, d.Facade.GetFotoStockOtrasSucursales(productos, null)[d.Remera.ID].GetStockSucursal(d.Centro.ID));
            }
        }

        [Fact]
        public void Las_ventas_por_articulo_cuentan_las_facturas_vigentes_del_periodo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var hoy = DateTime.Now;
                // Inserts an invoice at Norte with one Remera line. Anulada marks it as voided.
                void Factura(long id, DateTime fecha, double cantidad, double precio, int anulada = 0)
                {
                    d.Sql("INSERT INTO Factura (IDFactura, IDSucursal, IDMoneda, Fecha, Anulada) VALUES (@id, @s, @m, @fecha, @anulada)",
                        new { id, s = d.Norte.ID, m = d.Moneda.ID, fecha, anulada });
                    d.Sql("INSERT INTO FacturaLinea (IDFactura, IDSKUEmpresa, Cantidad, PrecioUnitario) VALUES (@id, @sku, @cantidad, @precio)",
                        new { id, sku = d.Remera.ID, cantidad, precio });
                }
                Factura(1, hoy.AddDays(-2), 2, 100);
                Factura(2, hoy.AddDays(-1), 1, 120);
                Factura(3, hoy.AddDays(-1), 5, 100, anulada: 1);
                Factura(4, hoy.AddDays(-30), 4, 100);
                var skus = new List<SKUEmpresaSelectionData> { Fila(d.Remera) };

                // Over the last 7 days invoices 1 and 2 count, 2 + 1 = 3. Invoice 3 is voided and
                // invoice 4 is 30 days old.
                var periodo = d.Facade.GetVentasPorArticulo(skus, new List<long> { d.Norte.ID }, hoy.AddDays(-7), hoy, CommonFacade.TipoReporteVentas.SoloPeriodo).Single();
                Assert.Equal(3, periodo.Unidades);
                Assert.Equal("$", periodo.MonedaSimbolo);
                var historico = d.Facade.GetVentasPorArticulo(skus, new List<long> { d.Norte.ID }, hoy.AddDays(-7), hoy, CommonFacade.TipoReporteVentas.Historico);
                // The historic report also counts invoice 4 but still leaves out the voided one.
                // It gives one row per price: 2 + 4 = 6 units at 100 and 1 unit at 120.
                Assert.Equal(new[] { 6.0, 1 }, historico.OrderBy(x => x.PrecioVenta).Select(x => x.Unidades));
                // Centro has no invoices, so its report is empty.
                Assert.Empty(d.Facade.GetVentasPorArticulo(skus, new List<long> { d.Centro.ID }, hoy.AddDays(-7), hoy, CommonFacade.TipoReporteVentas.SoloPeriodo));
                // Without dates, every non-voided invoice counts: 2 + 1 + 4 = 7.
                Assert.Equal(7, d.Facade.GetVentasPorArticulo(skus, new List<long> { d.Norte.ID }, null, null, CommonFacade.TipoReporteVentas.SoloPeriodo).Single().Unidades);
            }
        }

        [Fact]
        public void Precios_costos_y_cotizaciones_salen_de_las_listas_vigentes()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var dolar = db.Guardar(new Moneda { Codigo = "USD", Simbolo = "U$S" });
                var iva = db.Guardar(new Impuesto { Tasa = 22 });
                // Puts a 22% tax on every product, used for the price with tax below.
                d.Sql("UPDATE ProductoEmpresa SET IDImpuesto = @iva", new { iva = iva.ID });
                var lista = db.Guardar(new ListaPrecio { Nombre = "Mayorista", Moneda = d.Moneda, Activa = true });
                var costos = db.Guardar(new ListaPrecio { Nombre = "Costos", Moneda = dolar, Activa = true, TipoListaPrecios = TipoListaPrecios.PRECIO_COSTO });
                db.Guardar(new ListaPrecio { Nombre = "Vieja", Moneda = d.Moneda });
                // The 200 price starts tomorrow, so yesterday's 122 is the one in force. The cost
                // row has no start date.
                d.Sql("INSERT INTO PrecioSKU (IDListaPrecio, IDSKUEmpresa, Precio, FechaDesde) VALUES (@l, @s, 122, @antes), (@l, @s, 200, @despues), (@c, @s, 10, NULL)",
                    new { l = lista.ID, c = costos.ID, s = d.Remera.ID, antes = DateTime.Now.AddDays(-1), despues = DateTime.Now.AddDays(1) });
                d.Sql("INSERT INTO ListaPrecioSucursal (IDSucursal, IDListaPrecio, FechaDesde) VALUES (@s, @l, @antes)", new { s = d.Centro.ID, l = lista.ID, antes = DateTime.Now.AddDays(-1) });
                d.Sql("INSERT INTO CotizacionInterbancaria (IDMoneda, Fecha, Cotizacion) VALUES (@m, @antes, 40)", new { m = dolar.ID, antes = DateTime.Now.AddDays(-1) });
                var skus = new List<SKUEmpresaSelectionData> { Fila(d.Remera), Fila(d.Pantalon) };

                Assert.Equal(new[] { "Mayorista" }, d.Facade.GetListasPreciosByFilters("MAY").Select(x => x.Nombre));
                // Three lists come back with the third argument true, including "Vieja", which is
                // not active.
                Assert.Equal(3, d.Facade.GetListasPreciosByFilters(null, null, true).Count);
                Assert.Equal(lista.ID, d.Facade.GetPrimeraListaPrecioSucursalVigente(d.Centro.GetEntityID()).ListaPrecio.ID);
                // Norte has no list assigned, so there is no list in force.
                Assert.Null(d.Facade.GetPrimeraListaPrecioSucursalVigente(d.Norte.GetEntityID()));
                var precios = d.Facade.GetPreciosSKU(skus, d.Centro.ID);
                Assert.Equal(122, precios.Single(x => x.IDSKUEmpresa == d.Remera.ID).PrecioIVAInc);
                // Removing the 22% tax gives 122 / 1.22 = 100. Pantalon has no price row and shows
                // 0.
                Assert.Equal(100, precios.Single(x => x.IDSKUEmpresa == d.Remera.ID).Precio);
                Assert.Equal(0, precios.Single(x => x.IDSKUEmpresa == d.Pantalon.ID).PrecioIVAInc);
                // Without a branch, both SKUs still get a row.
                Assert.Equal(2, d.Facade.GetPreciosSKU(skus, null).Count);
                Assert.Equal(122, d.Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam { Nombre = "remera" }, incluirPrecios: true, listaPrecio: lista.GetEntityID()).Single().PrecioIVAInc);

                // With true the dollar cost is converted: 10 × 40 = 400 in "$". Only Remera
                // appears because Pantalon has no cost.
                var costo = d.Facade.GetCostosSKUs(new[] { d.Remera.ID, d.Pantalon.ID }, true);
                Assert.Equal(400, costo.Single().Value.Item2);
                Assert.Equal("$", costo.Single().Value.Item3);
                // With false the cost stays at 10 in the list's own currency.
                Assert.Equal(10, d.Facade.GetCostosSKUs(new[] { d.Remera.ID }, false)[d.Remera.ID].Item2);

                var montos = new Dictionary<string, Tuple<decimal, long, long>>
                {
                    ["R-1"] = Tuple.Create(800m, d.Moneda.ID, dolar.ID),
                    ["V-1"] = Tuple.Create(5m, dolar.ID, dolar.ID),
                };
                // R-1 goes from pesos to dollars: 800 / 40 = 20. V-1 is already in its target
                // currency and stays 5.
                var convertidos = d.Facade.ConvertListPrecioCotizInterbancaria(montos);
                Assert.Equal(20, convertidos["R-1"]);
                Assert.Equal(5, convertidos["V-1"]);
                // 5 dollars at a rate of 40 give 200 pesos.
                Assert.Equal(200, d.Facade.GetPrecioCotizacionInterbancaria(5, dolar.GetEntityID(), d.Moneda.GetEntityID()));
                var euro = db.Guardar(new Moneda { Codigo = "EUR" });
                // A currency with no exchange rate row is rejected.
                Assert.Throws<BusinessException>(() => d.Facade.GetPrecioCotizacionInterbancaria(1, euro.GetEntityID(), d.Moneda.GetEntityID()));
            }
        }

        [Fact]
        public void Las_listas_compartidas_que_el_inicio_lee_de_la_base_encuentran_por_codigo_un_SKU_con_calidad_y_unidad_de_gestion()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var color = db.Guardar(new CategoriaProducto { Nombre = "Color" });
                d.Remera.SKU.Producto.UnidadGestion = new UnidadGestion
                {
                    Nombre = "Ropa",
                    Estructura = new TrackableCollection<EstructuraUnidadGestion> { new EstructuraUnidadGestion { Categoria = color } }
                };
                db.Guardar(d.Remera.SKU.Producto);
                d.Remera.Calidad = new Calidad { Nombre = "Primera" };
                db.Guardar(d.Remera);
                db.Guardar(new ConfiguracionCampoDatoX { NombreTabla = "Pedido", NombreCampo = "DatoX1", TipoDatos = "STRING" });

                // Loads the management units with the category of their first structure row.
                var unidadesGestion = d.Facade.GetAllEmptyObject<UnidadGestion>(null, false, x => x.Estructura[0].Categoria);
                var calidades = d.Facade.GetAllEmptyObject<Calidad>();

                // With empty quality and unit lists the barcode is not resolved. With the lists
                // loaded from the database Remera is found.
                Assert.Null(d.Facade.GetSKUEmpresaByCodigoBarras("7790001", new List<Calidad>(), new List<UnidadGestion>()));
                Assert.Equal(d.Remera.ID, d.Facade.GetSKUEmpresaByCodigoBarras("7790001", calidades, unidadesGestion).ID);
                Assert.Equal("Color", unidadesGestion.Single().Estructura.Single().Categoria.Nombre);
                Assert.Equal("DatoX1", d.Facade.GetAllEmptyObject<ConfiguracionCampoDatoX>().Single().NombreCampo);
            }
        }

        [Fact]
        public void Cada_fila_de_articulo_lleva_el_SKU_de_su_variante()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var filas = d.Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam()).OrderBy(x => x.ID);
                // IDSKU holds the ID of the variant SKU, not the ID of the row's SKUEmpresa.
                Assert.Equal(new[] { d.Remera.SKU.ID, d.Pantalon.SKU.ID }, filas.Select(x => x.IDSKU));
            }
        }

        [Fact]
        public void Las_listas_de_la_sucursal_dicen_si_rigen_hoy_y_su_orden()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var lista = db.Guardar(new ListaPrecio { Nombre = "L", Moneda = d.Moneda, Activa = true });
                // The first row starts yesterday and has no end, so it is in force. The second row
                // ended yesterday, so it is not.
                d.Sql("INSERT INTO ListaPrecioSucursal (IDSucursal, IDListaPrecio, FechaDesde, FechaHasta, Orden) VALUES (@s, @l, @antes, NULL, 2), (@s, @l, NULL, @antes, 1)",
                    new { s = d.Centro.ID, l = lista.ID, antes = DateTime.Now.AddDays(-1) });
                var filas = d.Facade.GetAllEmptyObject<ListaPrecioSucursal>().OrderBy(x => x.ID).ToList();
                Assert.Equal(new[] { true, false }, filas.Select(x => x.Vigente));
                // The Orden column comes back as Ordenbusqueda.
                Assert.Equal(new[] { 2, 1 }, filas.Select(x => x.Ordenbusqueda));
            }
        }
    }
}
