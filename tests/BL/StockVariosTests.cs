/*
 * Checks lookups the stock screens share, each test on its own throwaway database. Report layouts
 * are filtered by type and name, printer mappings are looked up per POS and document type,
 * document types are limited to active ones, and an article list is parsed from a delimited file.
 */
using System;
using System.IO;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// What the stock screens share with the rest: the report layouts and printer mappings that
    /// ReportHelper offers, document types, and reading a list of articles from a file.
    /// </summary>
    public class StockVariosTests
    {
        /// <summary>
        /// Two printer mappings at one POS: an ordinary one for document type -5000, and a label
        /// mapping that points at the Etiqueta layout.
        /// </summary>
        [Fact]
        public void Los_reportes_y_las_impresoras_son_los_del_tipo_y_el_pos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                db.Guardar(new ReporteLayout { Nombre = "Remito A4", TipoReporte = TipoReporte.Remito, Layout = "<Reporte />" });
                db.Guardar(new ReporteLayout { Nombre = "Bulto", TipoReporte = TipoReporte.Bulto });
                var etiqueta = db.Guardar(new ReporteLayout { Nombre = "Etiqueta", TipoReporte = TipoReporte.Etiquedas_Productos });
                var pos = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                d.Sql("INSERT INTO MapeoImpresoraLocal (IDPOS, IDTipoDocumento, IDReporteLayout, NombreImpresoraSistema, EsEtiquetas) VALUES (@p, -5000, NULL, 'bultos:9100', 0), (@p, 0, @e, 'zebra', 1)",
                    new { p = pos.ID, e = etiqueta.ID });

                Assert.Equal(new[] { "Remito A4" }, db.Facade.GetAllReprteLayout(null, TipoReporte.Remito).Select(x => x.Nombre));
                // An empty name filter plus Bulto as an extra type returns both the Remito and the
                // Bulto layout.
                Assert.Equal(2, db.Facade.GetAllReprteLayout("", TipoReporte.Remito, false, false, TipoReporte.Bulto).Count);
                // With both trailing flags false, the single layout matching "REM" comes back
                // without its Layout text, even though "<Reporte />" was saved.
                Assert.Null(((ReporteLayout)db.Facade.GetAllReprteLayout("REM", TipoReporte.Remito, false, false).Single()).Layout);
                Assert.Equal("bultos:9100", db.Facade.FindMapeoImpresora(-5000, pos.ID).NombreImpresoraSistema);
                // A document type with no mapping at the POS gives null, not an exception.
                Assert.Null(db.Facade.FindMapeoImpresora(-6000, pos.ID));
                // The label lookup finds the row with EsEtiquetas set, and its IDReporteLayout
                // leads to the Etiqueta layout.
                var mapeo = db.Facade.GetMapeoImpresoraEtiquetas(pos.ID);
                Assert.Equal("Etiqueta", db.Facade.GetReporteLayoutById(mapeo.IDReporteLayout.Value).Nombre);
            }
        }

        /// <summary>
        /// Only active document types are returned, optionally filtered by kind. The deactivated
        /// Factura leaves 2 of the 3 saved types.
        /// </summary>
        [Fact]
        public void Los_tipos_de_documento_son_los_activos_del_tipo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                db.Guardar(new TipoDocumento { Nombre = "Remito", Tipo = TipoDoc.REMITO });
                db.Guardar(new TipoDocumento { Nombre = "Remito manual", Tipo = TipoDoc.REMITO, Manual = true });
                var baja = db.Guardar(new TipoDocumento { Nombre = "Factura", Tipo = TipoDoc.FACTURA });
                new StockDatos(db).Sql("UPDATE TipoDocumento SET Activo = 0 WHERE IDTipoDocumento = @id", new { id = baja.ID });

                Assert.Equal(new[] { "Remito manual" }, db.Facade.GetTiposDocumento(TipoDoc.REMITO).Where(x => x.Manual).Select(x => x.Nombre));
                Assert.Equal(2, db.Facade.GetTiposDocumento().Count);
            }
        }

        /// <summary>
        /// A tab-separated list whose field list starts empty, so the first column is skipped.
        /// </summary>
        [Fact]
        public void Una_lista_de_articulos_se_lee_con_su_formato()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var formato = db.Guardar(new DataImportFormat { Nombre = "Lista", DataImportType = DataImportType.Remito, Separador = "\\t", Campos = ";CodigoSKU;Cantidad" });
                var archivo = Path.GetTempFileName();
                // Besides two good rows, the file has a blank line and a row whose quantity is the
                // word "dos". The last row uses a decimal point.
                File.WriteAllLines(archivo, new[] { "x\t7790001\t2", "", "x\t7790002\tdos", "x\t7790003\t1.5" });
                try
                {
                    // By default a bad row makes the whole parse throw. Passing true leaves out
                    // the blank and bad rows and keeps the two good ones.
                    Assert.Throws<BusinessException>(() => db.Facade.ParseDataFile(archivo, formato));
                    var lineas = db.Facade.ParseDataFile(archivo, formato, true).Cast<RemitoSelectionData.RemitoLineaSelectionData>().ToList();
                    Assert.Equal(new[] { "7790001", "7790003" }, lineas.Select(x => x.CodigoSKU));
                    Assert.Equal(new[] { 2, 1.5 }, lineas.Select(x => x.Cantidad));
                    formato.Campos = "CodigoSKU;Color";
                    // A field list naming Color, a field this format cannot take, makes parsing
                    // throw.
                    Assert.Throws<BusinessException>(() => db.Facade.ParseDataFile(archivo, formato));
                }
                finally
                {
                    File.Delete(archivo);
                }
            }
        }
    }
}
