/*
 * Tests the calls behind the web order's edit form and the RMA screens, against a temporary
 * database. The order tests save the editable fields through SaveOrdenWeb and check which changes
 * are refused once the order has a pending remito or has been cancelled. The RMA tests start a
 * local ServidorRmaApi on a free port and point the RMA URL parameter at it before any RMA call,
 * so that states, RMAs and spare parts go through that server. Async calls are awaited with Wait
 * or Result, but inside Assert.Throws they use GetAwaiter().GetResult(), so the BusinessException
 * reaches the assertion itself rather than wrapped in an AggregateException.
 */
using System;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.OMS;
using MileLio.Stubs.RmaApi;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The calls of the web order's edit form and of the return screens.</summary>
    public class EdicionOrdenWebYRMATests
    {
        [Fact]
        public void Editar_orden_web_guarda_despachante_observacion_y_sucursal_de_retiro()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var orden = d.Orden("A-1", new DateTime(2024, 5, 1), d.Centro, d.Factura(true), OrderType.PICKUP,
                    Tuple.Create(d.Remera, 1, d.Norte));

                // Reads the stored order first, so the edit starts from what was saved.
                var editada = db.Facade.GetObjectByID<OrdenWeb>(orden.ID);
                editada.Despachante = "DAC";
                editada.Observation = "Llamar antes";
                editada.PickupBranch = d.Sur;
                // The order number and lines are not edited; the asserts below check that they
                // survive the save.
                db.Facade.SaveOrdenWeb(editada);

                var leida = db.Facade.GetObjectByID<OrdenWeb>(orden.ID);
                Assert.Equal("DAC", leida.Despachante);
                Assert.Equal("Llamar antes", leida.Observation);
                Assert.Equal(d.Sur.ID, leida.PickupBranch.ID);
                Assert.Equal("A-1", leida.NroOrdenWeb);
                Assert.Single(leida.Lineas);
            }
        }

        [Fact]
        public void Orden_web_con_remito_o_finalizada_no_cambia_lo_que_no_debe()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new OMSDatos(db);
                var orden = d.Orden("A-2", new DateTime(2024, 5, 1), d.Centro, d.Factura(true), OrderType.PICKUP,
                    Tuple.Create(d.Remera, 1, d.Norte));
                // A pending remito for the order, which locks the pickup branch from here on.
                d.Remito(orden.ID, d.DepositoNorte, d.DepositoCentro, Commons.Utils.EstadoRemito.PENDIENTE, d.Remera, 1);

                var editada = db.Facade.GetObjectByID<OrdenWeb>(orden.ID);
                editada.PickupBranch = d.Sur;
                // Moving the pickup to another branch is refused once a remito exists.
                Assert.Throws<BusinessException>(() => db.Facade.SaveOrdenWeb(editada));

                // With the original branch, Centro, restored, the save goes through and only the
                // dispatcher changes.
                editada.PickupBranch = d.Centro;
                editada.Despachante = "UES";
                db.Facade.SaveOrdenWeb(editada);
                Assert.Equal("UES", db.Facade.GetObjectByID<OrdenWeb>(orden.ID).Despachante);

                // Cancels the order directly in the table. The edited object still holds its
                // earlier state, so the refusal below follows the stored row.
                d.Sql("UPDATE OrdenWeb SET Estado = @p0 WHERE IDOrdenWeb = @p1", (long)OrdenWebEstado.Cancelada, orden.ID);
                editada.Despachante = "Otro";
                Assert.Throws<BusinessException>(() => db.Facade.SaveOrdenWeb(editada));
                // Nothing of the refused save is written.
                Assert.Equal("UES", db.Facade.GetObjectByID<OrdenWeb>(orden.ID).Despachante);

                // An ID with no order behind it is refused too.
                editada.ID = 999;
                Assert.Throws<BusinessException>(() => db.Facade.SaveOrdenWeb(editada));
            }
        }

        [Fact]
        public void Un_rma_abierto_a_mano_se_repara_cambia_de_estado_y_suma_sus_repuestos()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var servicio = new ServidorRmaApi(ServidorRmaApi.PuertoLibre()))
            {
                var d = new StockDatos(db);
                var f = d.Facade;
                // Points the RMA URL parameter at the local server; this has to come before any
                // RMA call.
                f.SetValorParametro(null, ParametrosCodes.URL_API_RMA, servicio.Direccion);
                f.NuevoEstadoRma(0, 10, false, "Blue", "Recibido", -1L).Wait();
                f.NuevoEstadoRma(2, 50, false, "Orange", "En reparación", -1L).Wait();
                f.NuevoEstadoRma(5, 100, true, "Green", "Entregado", -1L).Wait();
                var cliente = new ClienteFinalRetail { Nombre = "Ana", Apellido = "Gómez", DocumentoIdentidad = "4.321.765-1", Celular = "099 111" };
                f.SaveClienteFinalRetail(cliente);

                // Resultado carries the new RMA's ID as text, hence the parse. The fault note has
                // blanks around it, and the read below shows it trimmed.
                var id = long.Parse(f.NewRma(new EntityID<Cliente>(cliente.ID), d.Remera.GetEntityID(), 1, " No enciende ", null).Result.Data.Resultado);
                // Created with no client and with garantía set; it comes back with no client and
                // Centro as its origin branch.
                var sinCliente = long.Parse(f.NewRma(null, d.Pantalon.GetEntityID(), 2, "Costura abierta", true).Result.Data.Resultado);

                var rma = f.GetRmasByID(id).Result.Data;
                Assert.Equal(("Ana Gómez", "4.321.765-1", "099 111", "No enciende", 1, "Recibido"),
                    (rma.ClienteNombre, rma.ClienteCedula, rma.ClienteCelular, rma.NotaFalla, rma.Cantidad, rma.Estado));
                // A garantía left null at creation stays null.
                Assert.Null(rma.EsGarantia);
                var deSucursal = f.GetRmasByID(sinCliente).Result.Data;
                Assert.Null(deSucursal.IdCliente);
                Assert.Equal("Centro", deSucursal.SucursalOrigen);
                Assert.True(deSucursal.EsGarantia);

                var enReparacion = f.GetEstadosRma().Result.Data.Single(x => x.Nombre == "En reparación");
                f.CambiarEstadoRma(id, enReparacion.IdEstado).Wait();
                f.SetGarantiaRma(id, false).Wait();
                f.AgregarRepuestoRma(id, d.Pantalon.GetEntityID(), 2, 75.5m).Wait();
                f.AgregarRepuestoRma(id, d.Remera.GetEntityID(), 1, 10m).Wait();

                rma = f.GetRmasByID(id).Result.Data;
                Assert.Equal("En reparación", rma.Estado);
                Assert.False(rma.EsGarantia);
                // Worked example: 2 × 75.5 = 151 for the first part and 1 × 10 = 10 for the
                // second, in the order they were added.
                Assert.Equal(new[] { 151m, 10m }, rma.RmaSkuRepuesto.Select(x => x.PrecioTotal));
                Assert.Equal("$", rma.PresupuestoMonedaSimbolo);
                // Filtering by 2, the first argument "En reparación" was created with, finds only
                // this RMA, because the other one is still in "Recibido".
                Assert.Equal(id, f.GetRmasByEstado(2, DateTime.Today, DateTime.Today).Result.Data.Single().Id);
            }
        }

        [Fact]
        public void Un_rma_necesita_articulo_cantidad_y_falla_y_solo_cambia_a_estados_no_finales()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var servicio = new ServidorRmaApi(ServidorRmaApi.PuertoLibre()))
            {
                var d = new StockDatos(db);
                var f = d.Facade;
                f.SetValorParametro(null, ParametrosCodes.URL_API_RMA, servicio.Direccion);
                // At first the only state is one marked final.
                f.NuevoEstadoRma(5, 100, true, "Green", "Entregado", -1L).Wait();

                // Refused in turn: no SKU, a quantity of zero, a blank note, and a client ID with
                // no client.
                Assert.Throws<BusinessException>(() => f.NewRma(null, null, 1, "Falla", null).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.NewRma(null, d.Remera.GetEntityID(), 0, "Falla", null).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.NewRma(null, d.Remera.GetEntityID(), 1, " ", null).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.NewRma(new EntityID<Cliente>(999), d.Remera.GetEntityID(), 1, "Falla", null).GetAwaiter().GetResult());

                var id = long.Parse(f.NewRma(null, d.Remera.GetEntityID(), 1, "Falla", null).Result.Data.Resultado);
                // Single holds because only one final state exists.
                var final = f.GetEstadosRma(true).Result.Data.Single();
                // CambiarEstadoRma refuses the final state; the RMA reaches it through
                // FinalizarRma below.
                Assert.Throws<BusinessException>(() => f.CambiarEstadoRma(id, final.IdEstado).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.CambiarEstadoRma(id, 999).GetAwaiter().GetResult());
                // Spare parts need a quantity above zero, a price that is not negative and an
                // existing SKU, and garantía needs an existing RMA.
                Assert.Throws<BusinessException>(() => f.AgregarRepuestoRma(id, d.Remera.GetEntityID(), 0, 10m).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.AgregarRepuestoRma(id, d.Remera.GetEntityID(), 1, -1m).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.AgregarRepuestoRma(id, new EntityID<SKUEmpresa>(999), 1, 1m).GetAwaiter().GetResult());
                Assert.Throws<BusinessException>(() => f.SetGarantiaRma(999, true).GetAwaiter().GetResult());

                f.FinalizarRma(id, final.IdEstado, "Sin reparación", DateTime.Now).Wait();
                // Adds a non-final state after finalizing, so that the last check has a target.
                f.NuevoEstadoRma(0, 0, false, "Blue", "Recibido", -1L).Wait();
                // A finalized RMA can no longer change state, not even to a non-final one.
                Assert.Throws<BusinessException>(() => f.CambiarEstadoRma(id, f.GetEstadosRma().Result.Data.Single(x => !x.EsFinal).IdEstado).GetAwaiter().GetResult());
            }
        }
    }
}
