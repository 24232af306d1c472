/*
 * Tests the import of received e-invoices as purchase invoices, against a temporary database.
 * CrearEFactura writes an e-invoice header and two detail lines with raw SQL, and Parametros
 * builds the import parameters that each import call takes. The first test walks the whole path:
 * the dashboard list, the line detail with its computed prices, mapping a line to an SKU,
 * importing, and then the mapping being offered again for a later e-invoice of the same provider.
 * The second test checks the import's refusals in the order it meets them, and the third checks
 * which payment types a branch offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The e-invoice import: the dashboard lists the received e-invoices, the import screen maps
    /// their lines to SKUs and turns one into a purchase invoice that moves stock and remembers
    /// the mappings; the rules it rests on.
    /// </summary>
    public class EFacturaTests
    {
        /// <summary>
        /// Inserts the header and takes the highest IDEFactura as the row just written. It then
        /// adds two lines, one with an item code and a discount and one with a NULL code, and
        /// returns that ID so a test can select or re-read the e-invoice.
        /// </summary>
        private static long CrearEFactura(StockDatos d, DateTime fecha, int fmaPago = 2)
        {
            // The date goes in as text in yyyy-MM-dd HH:mm:ss form; the first test creates it at
            // 9:00 and still expects the dashboard query for today to find it.
            d.Sql(@"INSERT INTO EFactura (FEIDDocTipoCFE, FEIDDocSerie, FEIDDocNro, FEIDDocFchEmis, FEIDDocFmaPago, FEEMIRUCEmisor, FEEMIRznSoc, FETOTTpoMoneda, FETOTMntTotal)
                VALUES (111, 'A', 1500, @fecha, @fmaPago, 210000000012, 'Textil SA', 'UYU', 1220)", new { fecha = fecha.ToString("yyyy-MM-dd HH:mm:ss"), fmaPago });
            var id = (long)d.Facade.ExecuteSelectSQL("SELECT max(IDEFactura) AS Id FROM EFactura", null).Rows[0][0];
            d.Sql(@"INSERT INTO EFacturaDetalle (IDEFactura, DETNroLinDet, DETCodItem, DETNomItem, DETCantidad, DETIndFact, DETPrecioUnitario, DETDescuentoMonto)
                VALUES (@id, 1, 'R-01', 'Remera lisa', 10, 3, 110, 100), (@id, 2, NULL, 'Flete', 1, 6, 50, 0)", new { id });
            return id;
        }

        private static ImportEFacturaCompraMgr.ImportEFacturaParams Parametros(StockDatos d, POS pos, Proveedor proveedor, TipoDocumento tipo, TerminoPago termino)
        {
            // The branch, observation and order texts are fixed here, while the document type and
            // payment term are passed through so a test can pass null for the term.
            return new ImportEFacturaCompraMgr.ImportEFacturaParams(d.Centro.GetEntityID(), pos.GetEntityID(), proveedor.GetEntityID(), "obs", "OC-9", tipo, termino, null);
        }

        [Fact]
        public void Una_efactura_se_importa_como_factura_de_compra_que_mueve_stock_y_recuerda_el_mapeo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // Points the branch's sales warehouse at DepCentro, the warehouse whose stock the
                // test checks after importing.
                d.Sql("UPDATE Sucursal SET IDDepositoVentas = @d WHERE IDSucursal = @s", new { d = d.DepCentro.ID, s = d.Centro.ID });
                // Creates a 22% tax and assigns it to every company product; the second test shows
                // the import refusing a line before such a tax exists.
                d.Sql("INSERT INTO Impuesto (Codigo, Tasa) VALUES ('IVA', 22); UPDATE ProductoEmpresa SET IDImpuesto = (SELECT max(IDImpuesto) FROM Impuesto);");
                var pos = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                var tipo = db.Guardar(new TipoDocumento { Nombre = "Compra crédito", Tipo = TipoDoc.Entrada, MueveStock = true });
                var termino = db.Guardar(new TerminoPago { Nombre = "30 días" });
                var id = CrearEFactura(d, DateTime.Today.AddHours(9));

                // Only one e-invoice exists and it is dated today, so Single holds; it starts as
                // not imported.
                var efactura = d.Facade.GetEFacturas(DateTime.Today, DateTime.Today).Single();
                Assert.Equal((id, false, CFEDataTipoCFE.eFactura), (efactura.ID, efactura.IsImportada, efactura.TipoCFEDescripcion));
                var lineas = d.Facade.GetEFacturaDetalle(efactura);
                var remera = lineas.First();
                // Worked example: the line has 10 units at 110 with a discount of 100, so 10 × 110
                // − 100 = 1000 for the line, 1000 / 10 = 100 a unit before tax, and 100 × 1.22 =
                // 122 with the 22% rate.
                Assert.Equal((100m, 122m, 1000m, 22m), (remera.PrecioUnitarioSinIVA, remera.PrecioUnitarioConIVA, remera.TotalLinea, remera.TasaIVAEFactura.Value));

                var proveedor = new Proveedor { Codigo = "210000000012", NumRegImpositivo = "210000000012", Nombre = "Textil SA", DatosEmpresa = new DatosEmpresa() };
                d.Facade.SaveProveedor(proveedor);
                // Looks the SKU up by the value "7790001"; the mapping check at the end expects
                // this to be Remera.
                remera.SKUEmpresaMilelio = d.Facade.GetSKUEmpersaForFacturacion(null, "7790001", null, null);
                // Only the coded line is added to the selection, so the freight line is not
                // imported.
                efactura.EFacturaDetalles.Add(remera);
                // The import creates the purchase invoice, moves the 10 units into stock and marks
                // the e-invoice imported, as the next asserts check.
                var compra = d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, termino));

                Assert.Equal(compra.ID, d.Facade.GetFacturaCompra(compra).Single().ID);
                Assert.Equal("Textil SA", d.Facade.GetFacturaCompra(compra).Single().Proveedor);
                Assert.Equal(10, d.Stock(d.DepCentro, d.Remera));
                Assert.True(d.Facade.GetEFacturas(DateTime.Today, DateTime.Today).Single().IsImportada);

                // A second e-invoice with the same two lines, read back from its ID alone.
                var segunda = d.Facade.GetEFacturaDetalle(new EFacturaSelectionData { ID = CrearEFactura(d, DateTime.Today) });
                // Fills the lines from the mapping the earlier import saved for this provider: the
                // coded line gets Remera and its 22% rate, while the line with a NULL code stays
                // unmapped.
                d.Facade.SetCodigosMilelioMapeadosParaDetalle(segunda, proveedor.ID);
                Assert.Equal((d.Remera.ID, 22m), (segunda.First().IDSKUEmpresa.Value, segunda.First().TasaIVAMilelio.Value));
                Assert.Null(segunda.Last().IDSKUEmpresa);
            }
        }

        [Fact]
        public void No_se_importa_dos_veces_ni_sin_articulo_ni_sin_termino_de_pago_ni_con_otro_iva()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var pos = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                // MueveStock is false here because this test checks refusals only, not stock.
                var tipo = db.Guardar(new TipoDocumento { Nombre = "Compra crédito", Tipo = TipoDoc.Entrada, MueveStock = false });
                var termino = db.Guardar(new TerminoPago { Nombre = "30 días" });
                var proveedor = new Proveedor { Codigo = "1", Nombre = "Textil SA" };
                d.Facade.SaveProveedor(proveedor);
                // A second provider with the same Codigo is refused.
                Assert.Throws<BusinessException>(() => d.Facade.SaveProveedor(new Proveedor { Codigo = "1", Nombre = "Otro" }));
                var efactura = new EFacturaSelectionData { ID = CrearEFactura(d, DateTime.Today), FEEMIRznSoc = "Textil SA" };
                var linea = d.Facade.GetEFacturaDetalle(efactura).First();
                efactura.EFacturaDetalles.Add(linea);

                // Refused while the line has no SKU.
                Assert.Throws<BusinessException>(() => d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, termino)));
                linea.SKUEmpresaMilelio = d.Remera;
                // With an SKU but no tax defined yet, the refusal message names IVA.
                Assert.Contains("IVA", Assert.Throws<BusinessException>(() => d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, termino))).Message);
                d.Sql("INSERT INTO Impuesto (Codigo, Tasa) VALUES ('IVA', 22); UPDATE ProductoEmpresa SET IDImpuesto = (SELECT max(IDImpuesto) FROM Impuesto);");
                // Re-reads the SKU after the tax exists, so that it carries the new rate; the
                // object set two lines up was read before the tax was created.
                linea.SKUEmpresaMilelio = d.Facade.GetSKUEmpersaForFacturacion(d.Remera.GetEntityID(), null, null, null);
                // A null payment term is refused.
                Assert.Throws<BusinessException>(() => d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, null)));
                d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, termino));
                // Importing the same e-invoice a second time is refused with the message "ya fue
                // importada".
                Assert.Contains("ya fue importada", Assert.Throws<BusinessException>(() => d.Facade.ImportarEFactura(efactura, Parametros(d, pos, proveedor, tipo, termino))).Message);
            }
        }

        [Fact]
        public void Los_medios_de_pago_son_los_que_habilita_la_sucursal()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var efectivo = db.Guardar(new TipoMedioPago { Nombre = "Efectivo" });
                db.Guardar(new TipoMedioPago { Nombre = "Cheque" });
                // With no rows in TipoMedioPagoSucursal, both types are returned as enabled.
                Assert.Equal(2, d.Facade.GetTiposMedioPagoSucursalHabilitados().Count);
                d.Sql("INSERT INTO TipoMedioPagoSucursal (IDSucursal, IDTipoMedioPago) VALUES (@s, @m)", new { s = d.Centro.ID, m = efectivo.ID });
                // Once the branch has a link row, only the linked type is returned.
                Assert.Equal("Efectivo", d.Facade.GetTiposMedioPagoSucursalHabilitados().Single().Nombre);
            }
        }
    }
}
