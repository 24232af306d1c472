using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.OMS;
using MileLio.Stubs.ColectoresApi;
using MileLio.Stubs.EtiquetasML;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The e-commerce panel (src/eCommerce) through the facade calls it makes, the outside services against their stand-ins.</summary>
    public class OMSECommerceTests
    {
        private static long Entrada(OMSDatos d, string orden, DateTime fecha, string estado, long? factura = null, string web = "tienda", string etiqueta = null)
        {
            return d.Sql(@"INSERT INTO LogOrdenECommerce (IdOrden, LogDate, Estado, IdDocumento, Interfaz, WebOrigen, Etiqueta, DataAreaId)
                VALUES (@p0, @p1, @p2, @p3, 'MercadoLibreAPI', @p4, @p5, 'uy')", orden, fecha, estado, factura, web, etiqueta);
        }

        [Fact]
        public void El_panel_muestra_la_ultima_entrada_de_cada_orden_y_cuenta_por_estado()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var hoy = DateTime.Today;
                Entrada(d, "W-1", hoy.AddHours(8), CommonFacade.EstadoECommerceIncidencia);
                Entrada(d, "W-1", hoy.AddHours(9), CommonFacade.EstadoECommerceAFacturar, 5);
                Entrada(d, "W-2", hoy.AddHours(10), CommonFacade.EstadoECommerceIncidencia);
                // W-1 has two entries, the later one A_FACTURAR with document 5. W-2 has one entry
                // today. W-3 is three days old.
                Entrada(d, "W-3", hoy.AddDays(-3), CommonFacade.EstadoECommerceFacturada, 6);

                // The window for today ends one tick before midnight.
                var panel = db.Facade.GetLogOrdenesECommercePanel(fechaDesde: hoy, fechaHasta: hoy.AddDays(1).AddTicks(-1));
                // Only the newest entry of each order is shown, newest first: W-2 at 10:00, then
                // W-1 at 9:00. W-3 falls outside the dates.
                Assert.Equal(new[] { "W-2", "W-1" }, panel.Select(x => x.IdOrden));
                Assert.Equal(new long?[] { null, 5 }, panel.Select(x => x.IdDocumento));
                // The state filter looks only at each order's latest entry, so W-2's Incidencia
                // entry does not match A_FACTURAR.
                Assert.Equal(new[] { "W-1" }, db.Facade.GetLogOrdenesECommercePanel(estado: CommonFacade.EstadoECommerceAFacturar).Select(x => x.IdOrden));
                // W-3 is Facturada but older than fechaDesde, so the result is empty.
                Assert.Empty(db.Facade.GetLogOrdenesECommercePanel(fechaDesde: hoy, estado: CommonFacade.EstadoECommerceFacturada));
                var unaOrden = db.Facade.GetLogOrdenesECommercePanel(logReference: "W-1").Single();
                // A reference lookup returns just W-1's newest entry, the one at 9:00.
                Assert.Equal(hoy.AddHours(9), unaOrden.LogDate);
                Assert.Equal("MercadoLibreAPI", unaOrden.Interfaz);

                var cantidades = db.Facade.GetCantidadesLogOrdenesECommercePanelPorEstado(null, hoy, hoy.AddDays(1), null, null, null, null, null);
                // Counts are keyed by the stored state text, one per order, over today's latest
                // entries.
                Assert.Equal(new Dictionary<string, int> { { "A_FACTURAR", 1 }, { "INCIDENCIA", 1 } }, cantidades);
                // With no date limits all three orders count, each once, with "UY" as the sixth
                // argument.
                Assert.Equal(3, db.Facade.GetCantidadesLogOrdenesECommercePanelPorEstado(null, null, null, null, null, "UY", null, null).Values.Sum());
            }
        }

        [Fact]
        public void Reprocesar_una_orden_del_log()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                Entrada(d, "W-1", DateTime.Now.AddMinutes(-10), CommonFacade.EstadoECommerceIncidencia, etiqueta: "http://l/1.PDF");
                // Re-reads W-1's newest entry each time, since every reprocess appends a row.
                LogOrdenECommerce Ultima() => db.Facade.GetLogOrdenesECommercePanel(logReference: "W-1").Single();

                // No web order W-1 exists yet, so the state stays Incidencia, but a new log row is
                // still added, making two rows.
                var respuesta = db.Facade.ReprocesarLogOrdenECommerce(Ultima());
                Assert.Equal(CommonFacade.EstadoECommerceIncidencia, respuesta.status);
                Assert.Equal(2L, d.Valor("SELECT count(*) FROM LogOrdenECommerce WHERE IdOrden = 'W-1'"));

                var factura = d.Factura(true, Tuple.Create(d.Remera, 1.0));
                // A delivery web order W-1 tied to a suspended invoice with one Remera.
                d.Orden("W-1", DateTime.Now, d.Centro, factura, OrderType.DELIVERY);
                respuesta = db.Facade.ReprocesarLogOrdenECommerce(Ultima());
                Assert.Equal(CommonFacade.EstadoECommerceAFacturar, respuesta.status);
                // The new entry carries the invoice as its document, and the label URL carries
                // over from the earlier row.
                Assert.Equal(factura, Ultima().IdDocumento);
                Assert.Equal("http://l/1.PDF", Ultima().Etiqueta);
                // The newest row's EstadoOms is 'EnProgreso'.
                Assert.Equal("EnProgreso", d.Valor("SELECT EstadoOms FROM LogOrdenECommerce WHERE IdOrden = 'W-1' ORDER BY IDLogOrdenECommerce DESC LIMIT 1"));

                d.Sql("UPDATE Factura SET Suspendida = 0 WHERE IDFactura = @p0", factura);
                // Once the invoice is no longer suspended, reprocessing moves the order to
                // Facturada.
                Assert.Equal(CommonFacade.EstadoECommerceFacturada, db.Facade.ReprocesarLogOrdenECommerce(Ultima()).status);
                Assert.Equal(CommonFacade.EstadoECommerceFacturada, Ultima().Estado);
                // An order already Facturada cannot be reprocessed, and neither can an unknown
                // order or a null entry.
                Assert.Throws<BusinessException>(() => db.Facade.ReprocesarLogOrdenECommerce(Ultima()));
                Assert.Throws<BusinessException>(() => db.Facade.ReprocesarLogOrdenECommerce(new LogOrdenECommerce { IdOrden = "NO-EXISTE" }));
                Assert.Throws<BusinessException>(() => db.Facade.ReprocesarLogOrdenECommerce(null));
            }
        }

        [Fact]
        public void Observaciones_y_datos_impositivos_de_la_factura()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var suspendida = new EntityID<Factura>(d.Factura(true));
                var finalizada = new EntityID<Factura>(d.Factura(false));

                // Remarks are stored exactly as given, with newlines and the #OBS# marker.
                db.Facade.ModificarObservacionesFactura(suspendida, "A\n#OBS#\nB");
                Assert.Equal("A\n#OBS#\nB", db.Facade.GetFactura(suspendida).Observaciones);
                Assert.Throws<BusinessException>(() => db.Facade.ModificarObservacionesFactura(new EntityID<Factura>(999), "x"));

                // The tax number is trimmed before it is saved.
                db.Facade.ActualizarRUTFactura(suspendida, "RUT", " 211234560018 ", "Ana SA", "Rivera 1");
                Assert.Equal("211234560018", d.Valor("SELECT NumeroRegistroImpositivo FROM Factura WHERE IDFactura = @p0", suspendida.ID));
                Assert.Equal("Ana SA", d.Valor("SELECT RazonSocial FROM Factura WHERE IDFactura = @p0", suspendida.ID));
                // A finalized invoice is refused and its tax number stays null.
                Assert.Throws<BusinessException>(() => db.Facade.ActualizarRUTFactura(finalizada, "RUT", "211234560018", "Ana SA", "Rivera 1"));
                // A blank tax number is refused.
                Assert.Throws<BusinessException>(() => db.Facade.ActualizarRUTFactura(suspendida, "RUT", " ", "Ana SA", "Rivera 1"));
                Assert.Null(d.Valor("SELECT NumeroRegistroImpositivo FROM Factura WHERE IDFactura = @p0", finalizada.ID));

                // Without the TIPO_DOCUMENTO_FACTURA_WEB parameter the lookup throws.
                Assert.Throws<BusinessException>(() => db.Facade.GetTipoDocumentoWeb());
                var tipo = d.Sql("INSERT INTO TipoDocumento (Codigo, Nombre, Tipo) VALUES ('FW', 'Factura web', 0)");
                // The parameter holds the document type's key as text.
                db.Facade.SetValorParametro(null, ParametrosCodes.TIPO_DOCUMENTO_FACTURA_WEB, tipo.ToString());
                Assert.Equal(tipo, db.Facade.GetTipoDocumentoWeb().ID);
            }
        }

        [Fact]
        public async Task Etiquetas_desde_la_api_de_colectores()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var api = new ServidorColectoresApi(ServidorColectoresApi.PuertoLibre()))
            {
                var d = new OMSDatos(db);
                var f1 = d.Factura(true);
                var f2 = d.Factura(true);
                Entrada(d, "W-1", DateTime.Now, CommonFacade.EstadoECommerceAFacturar, f1);
                Entrada(d, "W-2", DateTime.Now, CommonFacade.EstadoECommerceAFacturar, f2);
                // Each order is an anonymous object with WebOrigen and the invoice ID; the second
                // has a null WebOrigen.
                var ordenes = new List<object> { new { WebOrigen = "tienda", Orden = f1 }, new { WebOrigen = (string)null, Orden = f2 } };

                var sinDireccion = await Assert.ThrowsAsync<BusinessException>(() => db.Facade.ObtenerEtiquetasDesdeLaApiDeColectoresAsync(ordenes, "tienda"));
                // The error message names the missing parameter code.
                Assert.Contains(ParametrosCodes.URL_API_COLECTORES, sinDireccion.Message);
                db.Facade.SetValorParametro(null, ParametrosCodes.URL_API_COLECTORES, api.Direccion);

                var resultado = await db.Facade.ObtenerEtiquetasDesdeLaApiDeColectoresAsync(ordenes, "tienda");
                Assert.True(resultado.Success, resultado.Message);
                var etiqueta1 = $"{api.Direccion}etiquetas/tienda/{f1}.PDF";
                // One label URL per order, joined by newlines. The order with a null WebOrigen
                // also ends up under "tienda", the second argument.
                Assert.Equal(etiqueta1 + Environment.NewLine + $"{api.Direccion}etiquetas/tienda/{f2}.PDF", resultado.Data.ToString());
                Assert.Equal(etiqueta1, db.Facade.GetLogOrdenesECommercePanel(logReference: "W-1").Single().Etiqueta);
                // The first label is written both on the order's log entry and on the invoice's
                // EnvioVenta.
                Assert.Equal(etiqueta1, db.Facade.GetFactura(new EntityID<Factura>(f1)).EnvioVenta.Etiquetas);

                var rechazo = await db.Facade.ObtenerEtiquetasDesdeLaApiDeColectoresAsync(new List<object>(), "tienda");
                // An empty order list gives a failed result rather than an exception.
                Assert.False(rechazo.Success);
                Assert.Contains("al menos una orden", rechazo.Message);

                db.Facade.SetValorParametro(null, ParametrosCodes.URL_API_COLECTORES, $"http://localhost:{ServidorColectoresApi.PuertoLibre()}/");
                // Nothing listens on a fresh free port, so the call returns Success false instead
                // of throwing.
                Assert.False((await db.Facade.ObtenerEtiquetasDesdeLaApiDeColectoresAsync(ordenes, "tienda")).Success);
            }
        }

        [Fact]
        public void Etiquetas_de_MercadoLibre_con_token()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var ml = new ServidorEtiquetasML(ServidorEtiquetasML.PuertoLibre()))
            {
                // Both parameters unset means both lookups throw.
                Assert.Throws<BusinessException>(() => db.Facade.GetWSClientCode());
                Assert.Throws<BusinessException>(() => db.Facade.GetEtiquetasMLTokenUrl());
                db.Facade.SetValorParametro(null, ParametrosCodes.WS_CLIENT_CODE, "CLI-7");
                db.Facade.SetValorParametro(null, ParametrosCodes.URL_TOKEN_ETIQUETAS_ML, ml.Direccion + "token");

                // The helper takes the label URL, the token URL and the client code, and returns
                // the PDF bytes, which mention the shipment and the client.
                var etiqueta = MercadoLibreEtiquetaHelper.ObtenerEtiqueta(ml.Direccion + "etiquetas/4455", db.Facade.GetEtiquetasMLTokenUrl(), db.Facade.GetWSClientCode());
                var texto = Encoding.ASCII.GetString(etiqueta);
                Assert.StartsWith("%PDF", texto);
                Assert.Contains("Envio 4455 cliente CLI-7", texto);

                // A wrong token URL ends in BusinessException.
                Assert.Throws<BusinessException>(() => MercadoLibreEtiquetaHelper.ObtenerEtiqueta(ml.Direccion + "etiquetas/4455", ml.Direccion + "otra", "CLI-7"));
                // A null label URL ends in BusinessException.
                Assert.Throws<BusinessException>(() => MercadoLibreEtiquetaHelper.ObtenerEtiqueta(null, ml.Direccion + "token", "CLI-7"));
            }
        }
    }
}
