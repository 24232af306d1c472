/*
 * Tests the authorization search and audit through the facade, each test on its own temporary
 * database with users and branches set up by BusquedasDatos. Rows are saved with Guardar, and the
 * POS link is written with raw SQL before the searches run.
 */
using System;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The authorizations window (AutorizacionSeleccion): search and audit.</summary>
    public class BusquedasAutorizacionesTests
    {
        [Fact]
        public void Buscar_autorizaciones_filtra_por_dias_usuarios_y_estado_y_muestra_los_nombres()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var jefe = d.CrearEmpleado("jefe", "Juan", "Pérez");
                var cajero = d.CrearEmpleado("cajero", "Lía", "Gómez");
                var idPOS = d.Sql("INSERT INTO POS (IDSucursal, Numero) VALUES (@id, 3)", new { id = d.Centro.ID });
                // Yesterday at 20:00 with both users, then linked to POS number 3 of Centro. The
                // joined names and branch are checked on this row.
                var ayer = db.Guardar(new Autorizacion { Entidad = "Factura", IDEntidad = 5, Fecha = DateTime.Today.AddDays(-1).AddHours(20), UsuarioAutorizaAccion = jefe, UsuarioAutorizaSistema = cajero, TextoAutorizacion = "Descuento" });
                d.Sql("UPDATE Autorizacion SET IDPOS = @idPOS WHERE IDAutorizacion = @id", new { idPOS, id = ayer.ID });
                var hoy = db.Guardar(new Autorizacion { Entidad = "Remito", Fecha = DateTime.Now, UsuarioAutorizaAccion = cajero, EstadoAuditoria = (int)EstadoAuditoriaAutorizacion.Auditado });
                // Forty days old, so it falls outside both date ranges used below. The searches
                // without dates exclude it by their other filters.
                db.Guardar(new Autorizacion { Entidad = "Factura", Fecha = DateTime.Today.AddDays(-40), UsuarioAutorizaAccion = jefe });
                var f = db.Facade;

                var ultimoMes = f.GetAutorizaciones(DateTime.Today.AddDays(-30), DateTime.Today, null, null, null);
                // Newest first. The lower bound leaves out the 40-day-old row.
                Assert.Equal(new[] { hoy.ID, ayer.ID }, ultimoMes.Select(x => x.ID));
                var fila = ultimoMes.Last();
                Assert.Equal(("Factura", 5L, "Juan Pérez", "Lía Gómez", "Centro", 3), (fila.Entity, fila.EntityID, fila.UsuarioAutorizaAccion, fila.UsuarioAutorizaSistema, fila.Sucursal, fila.POSNumero.Value));
                // hoy has no POS, so its branch comes back null and the row is still returned.
                Assert.Null(ultimoMes.First().Sucursal);

                Assert.Equal(new[] { ayer.ID }, f.GetAutorizaciones(DateTime.Today.AddDays(-30), DateTime.Today, jefe.ID, null, null).Select(x => x.ID));
                // The fourth argument filters the system-side user. cajero acted on hoy but was
                // the system side only of ayer, so only ayer matches.
                Assert.Equal(new[] { ayer.ID }, f.GetAutorizaciones(null, null, null, cajero.ID, null).Select(x => x.ID));
                Assert.Equal(new[] { hoy.ID }, f.GetAutorizaciones(null, null, null, null, EstadoAuditoriaAutorizacion.Auditado).Select(x => x.ID));
                // From and to both set to yesterday still match ayer at 20:00, so the upper bound
                // takes in the whole day and not just its midnight.
                Assert.Equal(new[] { ayer.ID }, f.GetAutorizaciones(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1), null, null, null).Select(x => x.ID));
            }
        }

        [Fact]
        public void Auditar_autorizacion_la_cambia_de_estado_con_comentario_y_auditor()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                // d is not used again. The auditor name "ana" checked below is expected from what
                // it sets up.
                var d = new BusquedasDatos(db);
                var autorizacion = db.Guardar(new Autorizacion { Entidad = "Factura", Fecha = DateTime.Now }).GetEntityID();
                var f = db.Facade;

                f.AuditarAutorizacion(autorizacion, EstadoAuditoriaAutorizacion.No_Auditar, "no corresponde");

                var fila = f.GetAutorizaciones(null, null, null, null, null).Single();
                Assert.Equal((EstadoAuditoriaAutorizacion.No_Auditar, "no corresponde", "ana"), (fila.EstadoAuditoriaAutorizacion, fila.ComentariosAuditoria, fila.NombreUsuarioAuditoria));
                // A repeated audit to the same state with no comment is refused.
                Assert.Throws<BusinessException>(() => f.AuditarAutorizacion(autorizacion, EstadoAuditoriaAutorizacion.No_Auditar, null));
                // An ID with no row raises EntityNotFoundException rather than a business error.
                Assert.Throws<EntityNotFoundException>(() => f.AuditarAutorizacion(new EntityID<Autorizacion>(999), EstadoAuditoriaAutorizacion.Auditado, null));
            }
        }
    }
}
