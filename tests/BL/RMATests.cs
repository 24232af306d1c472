/*
 * Drives the returns flow through the facade, against a temporary database and a local returns
 * service on a free port whose address is stored as the global URL_API_RMA. Escenario sets these
 * up with two RMA states, one at stage 0 and a final one at stage 5, plus a retail client, and
 * saves delivery notes in a chosen state. Tests open RMAs from those notes, list and count them by
 * stage and date, and finalize them. They also write off or invoice spare parts posted to the
 * service through Registrar, and read the Parametros_RMA rows after raw SQL updates.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Stubs.RmaApi;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The returns screens: orders opened from a received delivery note, listed and counted by
    /// stage, closed in a final state, their spare parts written off or invoiced, with the
    /// settings that ParametrosRMA writes; the returns service is its stand-in.
    /// </summary>
    public class RMATests
    {
        /// <summary>
        /// Owns the database and the service for one test. Dispose stops the service before the
        /// database goes.
        /// </summary>
        private sealed class Escenario : IDisposable
        {
            public Escenario()
            {
                Db = new BaseDeDatosTemporal();
                D = new StockDatos(Db);
                Servicio = new ServidorRmaApi(ServidorRmaApi.PuertoLibre());
                // With a null scope, the service address applies at every scope. Clearing it later
                // makes the RMA calls fail.
                D.Facade.SetValorParametro(null, ParametrosCodes.URL_API_RMA, Servicio.Direccion);
                // The constructor cannot await, so it waits. The third argument marks a state
                // final, so GetEstadosRma(true) returns only the second one.
                D.Facade.NuevoEstadoRma(0, 10, false, "Blue", "Recibido", -1L).Wait();
                D.Facade.NuevoEstadoRma(5, 100, true, "Green", "Entregado", -1L).Wait();
                Cliente = new ClienteFinalRetail { Nombre = "Juan", Apellido = "Pérez", DocumentoIdentidad = "1.234.567-2" };
                D.Facade.SaveClienteFinalRetail(Cliente);
            }

            public BaseDeDatosTemporal Db { get; }
            public StockDatos D { get; }
            public ServidorRmaApi Servicio { get; }
            public ClienteFinalRetail Cliente { get; }

            public Remito Remito(EstadoRemito estado, Cliente cliente = null)
            {
                // Goes from DepNorte to DepCentro. The second line received nothing, and the tests
                // expect one RMA from the note, for the Remera line with its 2 units.
                var remito = new Remito
                {
                    DepositoOrigen = D.DepNorte, IDDepositoOrigen = D.DepNorte.ID, DepositoDestino = D.DepCentro, EstadoRemito = estado, Cliente = cliente,
                    FechaDocumento = DateTime.Now, Lineas = new TrackableCollection<RemitoLinea>()
                };
                remito.Lineas.Add(new RemitoLinea { SKUEmpresa = D.Remera, IDSKUEmpresa = D.Remera.ID, CantidadEnviar = 2, CantidadEnviada = 2, CantidadRecibida = 2 });
                remito.Lineas.Add(new RemitoLinea { SKUEmpresa = D.Pantalon, IDSKUEmpresa = D.Pantalon.ID, CantidadEnviar = 1, CantidadEnviada = 1, CantidadRecibida = 0 });
                return Db.Guardar(remito);
            }

            /// <summary>What the repair screen records on the order at the service.</summary>
            public void Registrar(long idRma, string accion, string json)
            {
                // The address is joined with no separator, so Direccion must end in a slash.
                // EnsureSuccessStatusCode makes a rejected post throw here and not later in the
                // test.
                using (var http = new HttpClient())
                    http.PostAsync($"{Servicio.Direccion}rmas/{idRma}/{accion}", new StringContent(json, Encoding.UTF8)).Result.EnsureSuccessStatusCode();
            }

            public void Dispose()
            {
                Servicio.Dispose();
                Db.Dispose();
            }
        }

        [Fact]
        public async Task Un_rma_se_abre_de_un_remito_recibido_y_pasa_de_etapa_al_finalizarlo()
        {
            using (var e = new Escenario())
            {
                var f = e.D.Facade;
                var remito = e.Remito(EstadoRemito.TRANSFERIDO, e.Cliente);
                await f.NewRmaByRemitoId(remito.ID);

                // Stage 0, from yesterday to today, finds the new RMA in state Recibido, with the
                // client's Nombre and Apellido joined.
                var abiertos = (await f.GetRmasByEstado(0, DateTime.Today.AddDays(-1), DateTime.Today)).Data;
                var rma = abiertos.Single();
                Assert.Equal(("Juan Pérez", "Remera", 2, "Recibido"), (rma.Cliente, rma.Producto, rma.Cantidad, rma.Estado));
                Assert.Equal("1.234.567-2", (await f.GetRmasByID(rma.Id)).Data.ClienteCedula);
                // The resume counts RMAs per stage for the date range.
                Assert.Equal(1, (await f.RMAResumeState(DateTime.Today, DateTime.Today)).Data.Single(x => x.EstadoMadre == 0).Cantidad);

                var final = (await f.GetEstadosRma(true)).Data.Single();
                await f.FinalizarRma(rma.Id, final.IdEstado, "Reparado", DateTime.Now);

                // Finalizing moves the RMA to the final state's stage 5. Stage 0 is empty and the
                // resume has a single entry, so a stage with no RMAs is left out.
                Assert.Empty((await f.GetRmasByEstado(0, DateTime.Today, DateTime.Today)).Data);
                Assert.Equal("Entregado", (await f.GetRmasByEstado(5, DateTime.Today, DateTime.Today)).Data.Single().Estado);
                Assert.Equal(5, (await f.RMAResumeState(DateTime.Today, DateTime.Today)).Data.Single().EstadoMadre);
                // -1 takes every stage, as the other tests use it. Here the future date range
                // alone leaves the list empty.
                Assert.Empty((await f.GetRmasByEstado(-1, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2))).Data);
            }
        }

        [Fact]
        public async Task Solo_un_remito_recibido_abre_rma_una_vez_y_solo_un_estado_final_lo_cierra()
        {
            using (var e = new Escenario())
            {
                var f = e.D.Facade;
                // A pending note and an unknown id are both refused. A RESUELTO note opens like a
                // TRANSFERIDO one, but only once.
                await Assert.ThrowsAsync<BusinessException>(() => f.NewRmaByRemitoId(e.Remito(EstadoRemito.PENDIENTE).ID));
                await Assert.ThrowsAsync<BusinessException>(() => f.NewRmaByRemitoId(999));
                var remito = e.Remito(EstadoRemito.RESUELTO);
                await f.NewRmaByRemitoId(remito.ID);
                Assert.Contains("ya tiene RMA", (await Assert.ThrowsAsync<BusinessException>(() => f.NewRmaByRemitoId(remito.ID))).Message);

                var rma = (await f.GetRmasByEstado(-1, DateTime.Today, DateTime.Today)).Data.Single();
                // The note left from DepNorte, and the RMA reports Norte as its origin sucursal.
                Assert.Equal("Norte", (await f.GetRmasByID(rma.Id)).Data.SucursalOrigen);
                var noFinal = (await f.GetEstadosRma()).Data.Single(x => !x.EsFinal);
                // Only a final state closes an RMA, and the final one below accepts an empty text.
                // Once the RMA is closed, it cannot be deleted.
                await Assert.ThrowsAsync<BusinessException>(() => f.FinalizarRma(rma.Id, noFinal.IdEstado, "", DateTime.Now));
                await Assert.ThrowsAsync<BusinessException>(() => f.NuevoEstadoRma(6, 0, false, "Red", "X", -1));
                await f.FinalizarRma(rma.Id, (await f.GetEstadosRma(true)).Data.Single().IdEstado, "", DateTime.Now);
                await Assert.ThrowsAsync<BusinessException>(() => f.DeleteRMA(rma.Id));

                f.SetValorParametro(null, ParametrosCodes.URL_API_RMA, null);
                // With the address cleared, the next service call fails as a business error.
                await Assert.ThrowsAsync<BusinessException>(() => f.GetEstadosRma());
            }
        }

        [Fact]
        public void Los_parametros_que_escribe_ParametrosRMA_son_los_que_se_leen()
        {
            using (var e = new Escenario())
            {
                var f = e.D.Facade;
                var pos = e.Db.Guardar(new POS { Sucursal = e.D.Centro, Numero = 3 });
                f.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{e.D.Centro.ID}' where Nombre_Parametro = 'SUCURSAL_SERVICIO_TECNICO_DEFAULT'", false);
                f.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{pos.ID}' where Nombre_Parametro = 'POS_SUCURSAL_FACTURACION'", false);
                f.ExecuteNonSelectSQL("update Parametros_RMA set Valor_Parametro = '7' where Nombre_Parametro = 'ID_REPORTE_ETIQUETAS'", false);

                // The ids were written as text. GetParametrosRMA turns the sucursal and POS ids
                // into entities and the report id into a number, and the unset document type reads
                // 0.
                var p = f.GetParametrosRMA();
                Assert.Equal((e.D.Centro.ID, pos.ID, 7L, 0L), (p.IDSucursalServicioTecnico.ID, p.IDPosFacturacion.ID, p.IDReporteEtiqueta, p.IDTipoDocFacturacion));
                // SearchPOS lists only the POS of the given sucursal: the one in Centro, and none
                // in Norte.
                Assert.Equal(pos.ID, f.SearchPOS(e.D.Centro.GetEntityID()).Single().ID);
                Assert.Empty(f.SearchPOS(e.D.Norte.GetEntityID()));
            }
        }

        [Fact]
        public async Task Los_repuestos_de_un_rma_se_dan_de_baja_una_vez_o_se_facturan_al_cliente()
        {
            using (var e = new Escenario())
            {
                var f = e.D.Facade;
                var remito = e.Remito(EstadoRemito.TRANSFERIDO, e.Cliente);
                await f.NewRmaByRemitoId(remito.ID);
                var rma = (await f.GetRmasByEstado(-1, DateTime.Today, DateTime.Today)).Data.Single();
                // This move fails because the sales deposit, the service sucursal and the parts
                // are not set up yet.
                Assert.False((await f.MoverSrockRma(rma.Id)).Success);

                // Centro's sales deposit and the default service sucursal point the move at
                // DepCentro, which then gets 5 Pantalon units.
                e.D.Sql("UPDATE Sucursal SET IDDepositoVentas = @d WHERE IDSucursal = @s", new { d = e.D.DepCentro.ID, s = e.D.Centro.ID });
                f.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{e.D.Centro.ID}' where Nombre_Parametro = 'SUCURSAL_SERVICIO_TECNICO_DEFAULT'", false);
                e.D.PonerStock(e.D.DepCentro, e.D.Pantalon, 5);
                // Records 2 Pantalon units as spare parts costing 300 in total.
                e.Registrar(rma.Id, "repuestos", $"{{\"IdSkuEmpresa\":{e.D.Pantalon.ID},\"Cantidad\":2,\"PrecioTotal\":300}}");
                // The move still fails, with a message about the parts. Only setting
                // ContabilizaStock on the SKUs changes before it succeeds.
                Assert.Contains("repuestos", (await f.MoverSrockRma(rma.Id)).Message);
                e.D.Sql("UPDATE SKU SET ContabilizaStock = 1");

                var baja = (await f.MoverSrockRma(rma.Id));
                Assert.True(baja.Success, baja.Message);
                // The write-off takes the 2 parts, 5 - 2 = 3. A second move fails and stock stays
                // 3, so parts are written off only once.
                Assert.Equal(3, e.D.Stock(e.D.DepCentro, e.D.Pantalon));
                Assert.False((await f.MoverSrockRma(rma.Id)).Success);
                Assert.Equal(3, e.D.Stock(e.D.DepCentro, e.D.Pantalon));

                var pos = e.Db.Guardar(new POS { Sucursal = e.D.Centro, Numero = 1 });
                var tipo = e.Db.Guardar(new TipoDocumento { Nombre = "e-Ticket", Tipo = TipoDoc.Factura });
                f.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{pos.ID}' where Nombre_Parametro = 'POS_SUCURSAL_FACTURACION'", false);
                // Invoicing is refused until the service records the RMA as outside warranty.
                await Assert.ThrowsAsync<BusinessException>(() => f.CreateFacturaRMA(rma.Id, "", tipo.ID));
                e.Registrar(rma.Id, "garantia", "{\"EsGarantia\":false}");
                // The invoice goes to the note's client through the configured POS in Centro. Its
                // unit price is the total over the quantity: 300 / 2 = 150.
                var factura = (await f.CreateFacturaRMA(rma.Id, "cambio de cierre", tipo.ID));
                var linea = factura.Lineas.Single();
                Assert.Equal((e.Cliente.ID, pos.ID, e.D.Centro.ID), (factura.Cliente.ID, factura.POS.ID, factura.Sucursal.ID));
                Assert.Equal((e.D.Pantalon.ID, 2.0, 150m), (linea.SKUEmpresa.ID, linea.Cantidad, linea.PrecioUnitario));
                // An unknown invoice id cannot be linked as the RMA's final invoice.
                await Assert.ThrowsAsync<BusinessException>(() => f.AsociarFacturaFinalRMA(rma.Id, 999));
            }
        }
    }
}
