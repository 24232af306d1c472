/*
 * Runs the loans window's queries and printing through db.Facade against a temporary database. The
 * two helpers insert raw rows with SQL and return d.Ultimo for the table, which the tests use as
 * the new row's ID, so each test holds exactly the loans and customers it checks. The first test
 * combines the filters of GetPrestamosByFilter, the second prices lines from the branch's price
 * list with a currency conversion, and the third prints a loan ticket to the printer mapped for a
 * point of sale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The loans window (PrestamoSelection): search, prices of the lines without one and the reprinted ticket.</summary>
    public class BusquedasPrestamosTests
    {
        /// <summary>
        /// Inserts one loan in the StockDatos currency with the fixed comment 'talle M'; leaving
        /// precio null stores the line without a unit price, and devuelta is the quantity already
        /// returned.
        /// </summary>
        private static long Prestamo(StockDatos d, long idCliente, Sucursal sucursal, SKUEmpresa sku, DateTime fecha, double cantidad, double devuelta = 0, decimal? precio = null)
        {
            d.Sql(@"INSERT INTO PrestamoMercaderia (Fecha, IDCliente, IDSucursal, IDMoneda, IDSKUEmpresa, Cantidad, CantidadDevuelta, PrecioUnitario, Comentarios)
                VALUES (@fecha, @idCliente, @idSucursal, @idMoneda, @idSKU, @cantidad, @devuelta, @precio, 'talle M')",
                new { fecha, idCliente, idSucursal = sucursal.ID, idMoneda = d.Moneda.ID, idSKU = sku.ID, cantidad, devuelta, precio });
            return d.Ultimo("PrestamoMercaderia");
        }

        /// <summary>
        /// The discriminator 'ClienteMayorista' makes the row a wholesale customer, with only a
        /// name set.
        /// </summary>
        private static long Cliente(StockDatos d, string nombre)
        {
            d.Sql("INSERT INTO Cliente (Discriminador, Nombre) VALUES ('ClienteMayorista', @nombre)", new { nombre });
            return d.Ultimo("Cliente");
        }

        [Fact]
        public void Buscar_prestamos_filtra_por_cliente_sucursal_fechas_y_pendientes()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var tienda = Cliente(d, "Tienda");
                var otro = Cliente(d, "Otro");
                // All of the 'Tienda' loans share this exact time, so the one-second window
                // further down catches both of them; the loan from the other branch is moved two
                // days back.
                var hora = DateTime.Today.AddHours(15).AddMinutes(30);
                var remera = Prestamo(d, tienda, d.Centro, d.Remera, hora, 3);
                var pantalon = Prestamo(d, tienda, d.Centro, d.Pantalon, hora, 1, devuelta: 1);
                var deNorte = Prestamo(d, otro, d.Norte, d.Remera, hora.AddDays(-2), 2);
                // Sorting the IDs makes each comparison independent of the order the query
                // returns.
                Func<IEnumerable<PrestamoMercaderiaSelectionData>, long[]> ids = l => l.Select(x => x.ID).OrderBy(x => x).ToArray();

                // The last argument true keeps only pending loans: pantalon has its 1 unit
                // returned, so only remera and deNorte remain.
                Assert.Equal(new[] { remera, deNorte }, ids(f.GetPrestamosByFilter(null, null, null, null, true)));
                // With pending set to false, returned loans are also listed, so the customer
                // filter alone gives both of the 'Tienda' loans.
                Assert.Equal(new[] { remera, pantalon }, ids(f.GetPrestamosByFilter(null, new EntityID<Cliente>(tienda), null, null, false)));
                Assert.Equal(new[] { deNorte }, ids(f.GetPrestamosByFilter(null, null, null, null, false, sucursalIDEntity: d.Norte.GetEntityID())));
                Assert.Equal(new[] { deNorte }, ids(f.GetPrestamosByFilter(new EntityID<PrestamoMercaderia>(deNorte), null, null, null, false)));
                // The reprint asks for the loans within a second of the row's time.
                var reimpresion = f.GetPrestamosByFilter(null, new EntityID<Cliente>(tienda), hora.AddSeconds(-1), hora.AddSeconds(1), false, getAllData: true);
                // deNorte belongs to another customer and is two days older, so it stays outside
                // the window.
                Assert.Equal(new[] { remera, pantalon }, ids(reimpresion));
                // getAllData fills SKUEmpresa and the comments, which the ticket needs.
                Assert.Equal(("7790001", "Remera única", "talle M"), (reimpresion.Single(x => x.ID == remera).SKUEmpresa.CodigoInterno, reimpresion.Single(x => x.ID == remera).SKUEmpresa.Nombre, reimpresion.First().Comentarios));
                // Without getAllData, the SKU is left unloaded.
                Assert.Null(f.GetPrestamosByFilter(null, null, null, null, false).First().SKUEmpresa);
            }
        }

        [Fact]
        public void Precios_de_venta_salen_de_la_lista_de_la_sucursal_en_la_moneda_pedida()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var dolar = db.Guardar(new Moneda { Codigo = "USD", Simbolo = "U$S" });
                var lista = db.Guardar(new ListaPrecio { Nombre = "Público", Moneda = dolar, Activa = true });
                d.Sql("INSERT INTO PrecioSKU (IDListaPrecio, IDSKUEmpresa, Precio) VALUES (@lista, @sku, 10)", new { lista = lista.ID, sku = d.Remera.ID });
                d.Sql("INSERT INTO ListaPrecioSucursal (IDSucursal, IDListaPrecio) VALUES (@suc, @lista)", new { suc = d.Centro.ID, lista = lista.ID });
                d.Sql("INSERT INTO CotizacionInterbancaria (IDMoneda, Fecha, Cotizacion) VALUES (@m, @fecha, 40)", new { m = dolar.ID, fecha = DateTime.Today.AddDays(-1) });
                var skus = new List<long> { d.Remera.ID, d.Pantalon.ID };

                // The list price is 10 in dollars and yesterday's rate is 40, so asking for the
                // local currency gives 10 × 40 = 400; Pantalon has no PrecioSKU row and is left
                // out instead of appearing with zero.
                Assert.Equal(new[] { new KeyValuePair<long, decimal>(d.Remera.ID, 400) }, f.GetPreciosSKUsEmpresaForSales(skus, 0, d.Moneda, null, d.Centro));
                // A null currency returns the price in the list's own currency, here the
                // unconverted 10.
                Assert.Equal(new[] { new KeyValuePair<long, decimal>(d.Remera.ID, 10) }, f.GetPreciosSKUsEmpresaForSales(skus, 0, null, null, d.Centro));
                // Norte has no price list linked through ListaPrecioSucursal, so nothing is
                // priced.
                Assert.Empty(f.GetPreciosSKUsEmpresaForSales(skus, 0, d.Moneda, null, d.Norte));
            }
        }

        [Fact]
        public void Reimprimir_prestamo_en_la_caja_escribe_el_ticket_en_la_impresora_del_punto_de_venta()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var tienda = Cliente(d, "Tienda");
                var hora = DateTime.Today.AddHours(15);
                // Three units at 100 and one at 50 give lines of 300 and 50 and a total of 350.
                Prestamo(d, tienda, d.Centro, d.Remera, hora, 3, precio: 100);
                Prestamo(d, tienda, d.Centro, d.Pantalon, hora, 1, precio: 50);
                d.Sql("INSERT INTO POS (IDSucursal, Numero) VALUES (@suc, 1)", new { suc = d.Centro.ID });
                var idPOS = d.Ultimo("POS");
                // The printer name is a temporary file path, and the ticket is read back from that
                // path after each print.
                var impresora = Path.Combine(Path.GetTempPath(), "prestamo-" + Guid.NewGuid().ToString("N") + ".prn");
                var prestamos = f.GetPrestamosByFilter(null, new EntityID<Cliente>(tienda), hora.AddSeconds(-1), hora.AddSeconds(1), false, getAllData: true);
                try
                {
                    // Printing fails while the POS has no printer mapped for the PRESTAMO document
                    // type.
                    Assert.Throws<BusinessException>(() => f.PrintPrestamo(prestamos, idPOS, true));
                    d.Sql("INSERT INTO MapeoImpresoraLocal (IDPOS, IDTipoDocumento, NombreImpresoraSistema) VALUES (@pos, @tipo, @impresora)",
                        new { pos = idPOS, tipo = f.GetTipoDocumentoInterno("PRESTAMO").ID, impresora });

                    f.PrintPrestamo(prestamos, idPOS, true);

                    // Read as Latin-1 so that the accented product name compares as written.
                    var epl = File.ReadAllText(impresora, Encoding.Latin1);
                    Assert.Contains("Cliente: Tienda", epl);
                    Assert.Contains("3 x 7790001 Remera única  300.00", epl);
                    Assert.Contains("Total: 350.00", epl);
                    // Deleting the file lets the next print be checked alone.
                    File.Delete(impresora);
                    // Passing false prints the ticket without the total line.
                    f.PrintPrestamo(prestamos, idPOS, false);
                    Assert.DoesNotContain("Total", File.ReadAllText(impresora, Encoding.Latin1));
                    // Printing needs a POS; null is rejected.
                    Assert.Throws<BusinessException>(() => f.PrintPrestamo(prestamos, null, true));
                }
                finally
                {
                    // Runs even when an assertion fails; File.Delete does not throw for a file
                    // that is already gone.
                    File.Delete(impresora);
                }
            }
        }
    }
}
