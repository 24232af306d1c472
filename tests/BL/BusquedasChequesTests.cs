/*
 * Exercises the searches and actions of the issued-cheque and received-cheque windows through the
 * facade, each test on its own temporary database seeded by BusquedasDatos. Issued cheques are
 * built in memory with the Cheque helper or parsed from a file through an import format. They are
 * then stored with SaveChequesEmitidos, which fills in the IDs that the assertions compare
 * against. Received cheques are invoice and payment rows written with raw SQL, and both kinds are
 * read back through the facade's search calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The cheque windows: issued cheques (ChequesEmitidosSelection) and received ones (ChequeRecibidoSelection).</summary>
    public class BusquedasChequesTests
    {
        /// <summary>
        /// Builds an unsaved issued cheque from the bank's ID and name; leaving out the supplier
        /// sets IDProveedor to null. The tests read ID from this same object after saving, so they
        /// rely on SaveChequesEmitidos writing it back.
        /// </summary>
        private static ChequeEmitidoSelectionData Cheque(string serie, long numero, decimal importe, Banco banco, Moneda moneda, string pagueseA, DateTime emision, Proveedor proveedor = null)
        {
            return new ChequeEmitidoSelectionData
            {
                Serie = serie, Numero = numero, Importe = importe, IDBanco = banco.ID, BancoNombre = banco.Nombre, IDMoneda = moneda.ID, PagueseA = pagueseA,
                FechaEmision = emision, IDProveedor = proveedor?.ID,
            };
        }

        /// <summary>
        /// The twelve filter arguments, as these calls use them, are: serie, number from and to,
        /// currency, supplier, bank, emission date from and to, pay-to text, amount from and to,
        /// and a last one passed as null throughout. Each check sets one filter and expects exactly
        /// the matching cheques.
        /// </summary>
        [Fact]
        public void Buscar_cheques_emitidos_filtra_por_cada_campo_de_la_pantalla()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var brou = db.Guardar(new Banco { Nombre = "BROU" });
                var itau = db.Guardar(new Banco { Nombre = "Itaú" });
                var proveedor = db.Guardar(new Proveedor { Codigo = "P1", Nombre = "Textil SA" });
                // Ten in the morning, so the Today-to-Today search only finds a and b if the upper
                // date bound covers the whole day.
                var hoy = DateTime.Today.AddHours(10);
                var a = Cheque("A", 100, 1500, brou, d.Pesos, "Textil SA", hoy, proveedor);
                var b = Cheque("A", 101, 80, brou, d.Dolares, "Juan", hoy);
                // Three days back: outside the Today-only search but inside the seven-day range
                // starting at desde.
                var c = Cheque("B", 7, 300, itau, d.Pesos, "Juan", hoy.AddDays(-3));
                var f = db.Facade;
                f.SaveChequesEmitidos(new List<ChequeEmitidoSelectionData> { a, b, c });
                // Sorts the IDs so the checks do not depend on the order in which rows come back.
                Func<IEnumerable<long>, long[]> ids = x => x.OrderBy(id => id).ToArray();
                var desde = DateTime.Today.AddDays(-7);

                Assert.Equal(new[] { a.ID, b.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, null, null, null, DateTime.Today, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                // Lowercase "b" finds serie "B", so the serie match ignores case.
                Assert.Equal(new[] { c.ID }, ids(f.GetChequesEmitidosByFilter("b", null, null, null, null, null, desde, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                // Number range 101 to 200 keeps b (101) and drops a (100) and c (7).
                Assert.Equal(new[] { b.ID }, ids(f.GetChequesEmitidosByFilter(null, 101, 200, null, null, null, desde, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                Assert.Equal(new[] { b.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, d.Dolares.GetEntityID(), null, null, desde, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                Assert.Equal(new[] { a.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, null, proveedor.GetEntityID(), null, desde, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                Assert.Equal(new[] { c.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, null, null, itau.GetEntityID(), desde, DateTime.Today, null, null, null, null).Select(x => x.ID)));
                // "jua" is a partial match on the pay-to name: b and c (Juan) match, but a (Textil
                // SA) does not.
                Assert.Equal(new[] { b.ID, c.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, null, null, null, desde, DateTime.Today, "jua", null, null, null).Select(x => x.ID)));
                // Amount range 100 to 1000 keeps c (300) and drops a (1500) and b (80).
                Assert.Equal(new[] { c.ID }, ids(f.GetChequesEmitidosByFilter(null, null, null, null, null, null, desde, DateTime.Today, null, 100, 1000, null).Select(x => x.ID)));

                // The number range 100 to 100 isolates a. Its row carries the currency code, the
                // symbol and the supplier name, looked up from the IDs saved on the cheque.
                var filaA = f.GetChequesEmitidosByFilter(null, 100, 100, null, null, null, desde, DateTime.Today, null, null, null, null).Single();
                Assert.Equal(("A-100", "BROU", "UYU", "$", "Textil SA", 1500m), ($"{filaA.Serie}-{filaA.Numero}", filaA.BancoNombre, filaA.MonedaCod, filaA.MonedaSimbolo, filaA.Proveedor, filaA.Importe));
            }
        }

        /// <summary>
        /// A parsed file can be saved and found, bank and currency are matched by their text, and a
        /// failing batch stores none of its rows.
        /// </summary>
        [Fact]
        public void Importar_cheques_de_un_archivo_resuelve_moneda_y_banco_por_texto_y_rechaza_repetidos_sin_guardar_ninguno()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var brou = db.Guardar(new Banco { Nombre = "BROU" });
                var f = db.Facade;
                // Each file line below must give its values in the order Campos names, split by
                // the same separator.
                var formato = db.Guardar(new DataImportFormat { Nombre = "Cheques", DataImportType = DataImportType.ChequesEmitidos, Separador = ";", Campos = "Serie;Numero;Importe;BancoNombre;MonedaCod;FechaEmision;PagueseA" });
                var archivo = Path.GetTempFileName();
                try
                {
                    var hoy = DateTime.Today.ToString("yyyy-MM-dd");
                    // The bank and currency are written in lowercase and the amount uses a dot.
                    // The check after the save shows that they still resolve to BROU and USD.
                    File.WriteAllLines(archivo, new[] { $"A;1;10.5;brou;usd;{hoy};Juan" });
                    var importados = f.ParseDataFile(archivo, formato).Cast<ChequeEmitidoSelectionData>().ToList();

                    f.SaveChequesEmitidos(importados);

                    var fila = f.GetChequesEmitidosByFilter(null, null, null, null, null, null, DateTime.Today, DateTime.Today, null, null, null, null).Single();
                    // The saved row's ID equals the one now on the parsed object, so saving writes
                    // IDs back into the list it receives.
                    Assert.Equal((importados[0].ID, brou.ID, d.Dolares.ID, 10.5m, "Juan"), (fila.ID, fila.IDBanco, fila.IDMoneda, fila.Importe, fila.PagueseA));

                    // A-2 is new, but A-1 repeats the stored cheque. The save throws, and the
                    // final count shows that A-2 was not stored either.
                    File.WriteAllLines(archivo, new[] { $"A;2;5;BROU;UYU;{hoy};x", $"A;1;5;BROU;UYU;{hoy};x" });
                    Assert.Throws<BusinessException>(() => f.SaveChequesEmitidos(f.ParseDataFile(archivo, formato).Cast<ChequeEmitidoSelectionData>().ToList()));
                    // EUR matches no stored currency. Parsing and saving both run inside the
                    // lambda, so either step may raise the exception.
                    File.WriteAllLines(archivo, new[] { $"A;3;5;BROU;EUR;{hoy};x" });
                    Assert.Throws<BusinessException>(() => f.SaveChequesEmitidos(f.ParseDataFile(archivo, formato).Cast<ChequeEmitidoSelectionData>().ToList()));
                    Assert.Single(f.GetChequesEmitidosByFilter(null, null, null, null, null, null, DateTime.Today, DateTime.Today, null, null, null, null));
                }
                finally
                {
                    File.Delete(archivo);
                }
            }
        }

        /// <summary>
        /// Setting or clearing the print date throws when the cheque is already in that state, and
        /// deleting removes the cheque.
        /// </summary>
        [Fact]
        public void Imprimir_y_marcar_no_impreso_cambian_la_fecha_de_impresion_y_borrar_quita_el_cheque()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var brou = db.Guardar(new Banco { Nombre = "BROU" });
                var f = db.Facade;
                var a = Cheque("A", 1, 10, brou, d.Pesos, "x", DateTime.Today);
                var b = Cheque("A", 2, 10, brou, d.Pesos, "x", DateTime.Today);
                f.SaveChequesEmitidos(new List<ChequeEmitidoSelectionData> { a, b });
                Func<long, DateTime?> impreso = id => f.GetChequesEmitidosByFilter(null, null, null, null, null, null, DateTime.Today, DateTime.Today, null, null, null, null)
                    .Single(x => x.ID == id).FechaImpresion;

                f.SetFechaImpresionCheques(new List<long> { a.ID, b.ID }, DateTime.Now);
                Assert.NotNull(impreso(a.ID));
                // A cheque that already has a print date cannot be printed again.
                Assert.Throws<BusinessException>(() => f.SetFechaImpresionCheques(new List<long> { a.ID }, DateTime.Now));

                // Passing null clears the date only for the listed IDs; b keeps its own date.
                f.SetFechaImpresionCheques(new List<long> { a.ID }, null);
                Assert.Null(impreso(a.ID));
                Assert.NotNull(impreso(b.ID));
                Assert.Throws<BusinessException>(() => f.SetFechaImpresionCheques(new List<long> { a.ID }, null));

                f.DeleteChequeEmitido(new EntityID<ChequeEmitido>(b.ID));
                Assert.Equal(new[] { a.ID }, f.GetChequesEmitidosByFilter(null, null, null, null, null, null, DateTime.Today, DateTime.Today, null, null, null, null).Select(x => x.ID));
                // Deleting the same cheque twice raises EntityNotFoundException the second time.
                Assert.Throws<EntityNotFoundException>(() => f.DeleteChequeEmitido(new EntityID<ChequeEmitido>(b.ID)));
            }
        }

        /// <summary>
        /// Received cheques are invoice payment rows, tied to a cash box through the invoice's
        /// arqueo and to a branch through the invoice's IDSucursal. The six arguments are date from
        /// and to, branch, cash box, currency and customer.
        /// </summary>
        [Fact]
        public void Buscar_cheques_recibidos_filtra_por_dias_sucursal_caja_moneda_y_cliente()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var banco = db.Guardar(new Banco { Nombre = "BROU" });
                var caja1 = db.Guardar(new Caja { NombreCaja = "1", IDSucursal = d.Centro.ID });
                var caja2 = db.Guardar(new Caja { NombreCaja = "2", IDSucursal = d.Centro.ID });
                var arqueo1 = db.Guardar(new ArqueoCaja { Caja = caja1, IDCaja = caja1.ID, Fecha = DateTime.Today });
                var arqueo2 = db.Guardar(new ArqueoCaja { Caja = caja2, IDCaja = caja2.ID, Fecha = DateTime.Today });
                var cliente = d.Sql("INSERT INTO Cliente (Discriminador, Nombre) VALUES ('ClienteMayorista', 'Tienda Sur')");
                var otro = d.Sql("INSERT INTO Cliente (Discriminador, Nombre) VALUES ('ClienteMayorista', 'Otro')");
                Func<long, long, DateTime, bool, long> factura = (idArqueo, idCliente, fecha, anulada) =>
                    d.Sql("INSERT INTO Factura (Fecha, IDCliente, IDArqueoCaja, Anulada) VALUES (@fecha, @idCliente, @idArqueo, @anulada)", new { fecha, idCliente, idArqueo, anulada });
                // Adds a payment of 100 in the given currency, with BROU as bank. The row ID it
                // returns is what GetChequesRecibidos reports as the cheque ID.
                Func<long, Moneda, string, long> pago = (idFactura, moneda, numero) =>
                    d.Sql("INSERT INTO FacturaMedioPago (IDFactura, IDMoneda, Importe, NumeroCheque, IDBanco) VALUES (@idFactura, @idMoneda, 100, @numero, @idBanco)",
                        new { idFactura, idMoneda = moneda.ID, numero, idBanco = banco.ID });
                var hoy = DateTime.Today.AddHours(11);
                var enPesos = pago(factura(arqueo1.ID, cliente, hoy, false), d.Pesos, "111");
                var enDolares = pago(factura(arqueo1.ID, cliente, hoy, false), d.Dolares, "222");
                var deOtraCaja = pago(factura(arqueo2.ID, otro, hoy, false), d.Pesos, "333");
                // Two months back, so it falls outside the one-month range of desde and is found
                // only by the one-year search.
                var viejo = pago(factura(arqueo1.ID, cliente, hoy.AddMonths(-2), false), d.Pesos, "444");
                // Cheque on a cancelled invoice. It appears in no expected list, so cancelled
                // invoices stay out of the results.
                pago(factura(arqueo1.ID, cliente, hoy, true), d.Pesos, "555");
                // A payment with no cheque number, likewise absent from every expected list.
                pago(factura(arqueo1.ID, cliente, hoy, false), d.Pesos, null);
                // Sets every invoice inserted so far to Centro. It must run before the Norte
                // invoice is added, or that invoice would be moved to Centro too.
                d.Sql("UPDATE Factura SET IDSucursal = @id", new { id = d.Centro.ID });
                // A Norte invoice with no cash box or customer; its cheque is still found by
                // branch and by currency.
                var enNorte = pago(d.Sql("INSERT INTO Factura (Fecha, IDSucursal) VALUES (@hoy, @id)", new { hoy, id = d.Norte.ID }), d.Pesos, "666");
                var f = db.Facade;
                var desde = DateTime.Today.AddMonths(-1);

                // These lists are not sorted, so they also fix the order of the results, which
                // here follows insertion order.
                Assert.Equal(new[] { enPesos, enDolares, deOtraCaja }, f.GetChequesRecibidos(desde, DateTime.Today, d.Centro.GetEntityID(), null, null, null).Select(x => x.ID));
                Assert.Equal(new[] { enNorte }, f.GetChequesRecibidos(desde, DateTime.Today, d.Norte.GetEntityID(), null, null, null).Select(x => x.ID));
                Assert.Equal(new[] { enPesos, enDolares }, f.GetChequesRecibidos(desde, DateTime.Today, null, caja1.GetEntityID(), null, null).Select(x => x.ID));
                Assert.Equal(new[] { enPesos, deOtraCaja, enNorte }, f.GetChequesRecibidos(desde, DateTime.Today, null, null, d.Pesos.GetEntityID(), null).Select(x => x.ID));
                Assert.Equal(new[] { deOtraCaja }, f.GetChequesRecibidos(desde, DateTime.Today, null, null, null, new EntityID<Cliente>(otro)).Select(x => x.ID));
                Assert.Contains(viejo, f.GetChequesRecibidos(DateTime.Today.AddYears(-1), DateTime.Today, null, null, null, null).Select(x => x.ID));
                var fila = f.GetChequesRecibidos(desde, DateTime.Today, null, null, null, new EntityID<Cliente>(otro)).Single();
                // The row shows the bank and customer by name and the currency by its symbol.
                Assert.Equal(("333", "BROU", "Otro", "$", 100m), (fila.NumeroCheque, fila.Banco, fila.Cliente, fila.MonedaSimbolo, fila.Importe));
            }
        }
    }
}
