/*
 * Tests the facade's generic read, save, refresh and delete calls over the shipped schema.
 * CrearSucursal builds a company, a branch and two warehouses that most tests read back. The reads
 * differ in depth: GetObjectByID loads the columns plus direct references and lists,
 * GetEmptyObjectByID loads the columns only, and include expressions reach further along a path. A
 * QueryHelper passed across calls keeps returning the same instances until a forced read or
 * ReCreateContext, and the LoadProperties calls fill in or reread properties on such an object.
 * Saving follows the tracked collections, and deleting marks a row Borrado, removes it, or refuses
 * while another row uses it.
 */
using System.Linq;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The generic calls over the shipped schema: read full or empty, includes, codes, save, refresh, delete.</summary>
    public class EntidadesGenericasTests
    {
        /// <summary>A company with a currency and a group, and a branch with two warehouses, the first with a default location.</summary>
        private static Sucursal CrearSucursal(BaseDeDatosTemporal db, string nombre = "Centro")
        {
            // The company is saved together with its new currency and group in one call.
            var empresa = db.Guardar(new Empresa
            {
                Nombre = "Empresa " + nombre,
                Moneda = new Moneda { Codigo = "UYU", Nombre = "Peso", Simbolo = "$" },
                GrupoComercial = new GrupoComercial(),
            });
            // The location is saved on its own first and then set as the first warehouse's
            // default.
            var ubicacion = db.Guardar(new DepositoUbicacion());
            var sucursal = new Sucursal
            {
                Nombre = nombre,
                Empresa = empresa,
                Depositos = new TrackableCollection<Deposito>
                {
                    new Deposito { Nombre = nombre + " ventas", UbicacionDefault = ubicacion },
                    new Deposito { Nombre = nombre + " fondo" },
                },
            };
            // Returns the saved branch; callers reuse its ID and its child objects.
            return db.Guardar(sucursal);
        }

        [Fact]
        public void Objeto_completo_trae_referencias_y_listas_y_vacio_solo_columnas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var id = CrearSucursal(db).ID;

                var completa = db.Facade.GetObjectByID<Sucursal>(id);
                Assert.Equal("Centro", completa.Nombre);
                Assert.Equal(id, completa.IDSucursal);
                Assert.Equal("Empresa Centro", completa.Empresa.Nombre);
                // A full read goes one level deep: the company is loaded, but its currency is not.
                Assert.Null(completa.Empresa.Moneda);
                Assert.Equal(new[] { "Centro ventas", "Centro fondo" }, completa.Depositos.Select(d => d.Nombre));
                // Each child points back to the very same parent instance.
                Assert.Same(completa, completa.Depositos[0].Sucursal);
                // The warehouse's own reference sits a second level down and stays unloaded.
                Assert.Null(completa.Depositos[0].UbicacionDefault);

                var vacia = db.Facade.GetEmptyObjectByID<Sucursal>(id);
                Assert.Equal("Centro", vacia.Nombre);
                // An empty read gives columns only, so references and lists are null.
                Assert.Null(vacia.Empresa);
                Assert.Null(vacia.Depositos);
            }
        }

        [Fact]
        public void Includes_cargan_rutas_con_indice_y_first()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var creada = CrearSucursal(db);

                // An index in a path loads that element's reference, and a second path loads the
                // company's currency.
                var sucursal = db.Facade.GetObjectByID<Sucursal>(creada.ID, null, true, x => x.Depositos[0].UbicacionDefault, x => x.Empresa.Moneda);
                Assert.Equal(creada.Depositos[0].UbicacionDefault.ID, sucursal.Depositos[0].UbicacionDefault.ID);
                // The second warehouse was created without a default location.
                Assert.Null(sucursal.Depositos[1].UbicacionDefault);
                Assert.Equal("UYU", sucursal.Empresa.Moneda.Codigo);

                // First() in a path takes it into the list's elements; with a single branch, its
                // two warehouses come back loaded.
                var todas = db.Facade.GetAllEmptyObject<Empresa>(null, true, x => x.Sucursales.First().Depositos);
                Assert.Equal(2, todas.Single().Sucursales.Single().Depositos.Count);

                // Select in a path applies the rest of the path to each element of the list.
                var empresa = db.Facade.GetEmptyObjectByID<Empresa>(sucursal.Empresa.ID, null, true, x => x.Sucursales.Select(s => s.Depositos[0].UbicacionDefault));
                Assert.NotNull(empresa.Sucursales.Single().Depositos[0].UbicacionDefault);
                // A path that ends at a plain column is refused as a programming error.
                Assert.Throws<ErrorDeProgramacionException>(() => db.Facade.GetEmptyObjectByID<Empresa>(empresa.ID, null, true, x => x.Nombre));
            }
        }

        [Fact]
        public void GetAll_devuelve_todas_en_orden_de_ID()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                CrearSucursal(db, "A");
                CrearSucursal(db, "B");

                var todas = db.Facade.GetAllObject<Sucursal>(x => x.Depositos, x => x.Empresa);
                // Results come in ID order, and A was created before B.
                Assert.Equal(new[] { "A", "B" }, todas.Select(s => s.Nombre));
                Assert.All(todas, s => Assert.NotNull(s.Empresa));
                Assert.Equal(2, db.Facade.GetAllEmptyObject<Sucursal>().Count);
                // Each call to CrearSucursal adds two warehouses, so two branches give 4.
                Assert.Equal(4, db.Facade.GetAllObject<Deposito>(null, true).Count);
            }
        }

        [Fact]
        public void Codigo_busca_por_Codigo_sin_mayusculas_ni_blancos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var dolar = db.Guardar(new Moneda { Codigo = "USD", Nombre = "Dólar" });

                // The lookup ignores case and surrounding blanks.
                Assert.Equal(dolar.ID, db.Facade.GetObjectByCode<Moneda>(" usd ").ID);
                // An unknown code gives null, not an exception.
                Assert.Null(db.Facade.GetObjectByCode<Moneda>("XXX"));
                Assert.Equal("Dólar", db.Facade.GetEmptyObjectByCode<Moneda>("USD").Nombre);
                // Code lookup on Deposito is refused with ErrorDeProgramacionException.
                Assert.Throws<ErrorDeProgramacionException>(() => db.Facade.GetObjectByCode<Deposito>("X"));
            }
        }

        [Fact]
        public void Sucursal_se_busca_por_su_Codigo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = db.Guardar(new Sucursal { Nombre = "Centro" });
                // Sets the code straight in the table; the lookup below uses lowercase.
                db.Sql("UPDATE Sucursal SET Codigo = 'CEN'");

                Assert.Equal(sucursal.ID, db.Facade.GetObjectByCode<Sucursal>("cen").ID);
            }
        }

        [Fact]
        public void LoadProperties_carga_lo_que_falta_o_lo_relee()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var id = CrearSucursal(db).ID;
                var qh = new QueryHelper();
                var sucursal = db.Facade.GetEmptyObjectByID<Sucursal>(id, qh);

                // Fills only properties that are null, following the path through the company to
                // its group.
                db.Facade.LoadPropertiesIfNull(sucursal, qh, x => x.Empresa.GrupoComercial, x => x.Depositos);
                Assert.NotNull(sucursal.Empresa.GrupoComercial);
                Assert.Equal(2, sucursal.Depositos.Count);

                // Adds a third warehouse behind the loaded object's back.
                db.Facade.ExecuteNonSelectSQL($"INSERT INTO Deposito (Nombre, IDSucursal) VALUES ('Nuevo', {id})");
                db.Facade.LoadPropertiesIfNull(sucursal, qh, x => x.Depositos);
                // IfNull skips the list because it is already loaded, so the new row is not seen.
                Assert.Equal(2, sucursal.Depositos.Count);
                db.Facade.LoadPropertiesForced(sucursal, qh, x => x.Depositos);
                // The forced load rereads the list and picks up the new row.
                Assert.Equal(3, sucursal.Depositos.Count);
                // Disposed explicitly because this helper is not in a using block.
                qh.Dispose();
            }
        }

        [Fact]
        public void QueryHelper_devuelve_el_mismo_objeto_hasta_ReCreateContext()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var qh = new QueryHelper())
            {
                var id = CrearSucursal(db).ID;
                var primera = db.Facade.GetObjectByID<Sucursal>(id, qh);

                // With the same helper, even an empty read returns the instance it already holds.
                Assert.Same(primera, db.Facade.GetEmptyObjectByID<Sucursal>(id, qh));
                // Passing true gives a new instance despite the helper.
                Assert.NotSame(primera, db.Facade.GetObjectByID<Sucursal>(id, qh, true));
                qh.ReCreateContext();
                // After ReCreateContext, the helper no longer returns the old instance.
                Assert.NotSame(primera, db.Facade.GetObjectByID<Sucursal>(id, qh));
            }
        }

        [Fact]
        public void Guardar_actualiza_y_da_de_baja_los_hijos_quitados_de_la_lista()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var id = CrearSucursal(db).ID;
                var sucursal = db.Facade.GetObjectByID<Sucursal>(id);
                sucursal.Nombre = "Renombrada";
                sucursal.Depositos.RemoveWithDelete(sucursal.Depositos[1]);
                sucursal.Depositos.Add(new Deposito { Nombre = "Otro" });
                db.Facade.SaveObject(sucursal);

                var leida = db.Facade.GetObjectByID<Sucursal>(id);
                Assert.Equal("Renombrada", leida.Nombre);
                // The removed warehouse is still in the list, marked Borrado, so the check filters
                // on that flag.
                Assert.Equal(new[] { "Centro ventas", "Otro" }, leida.Depositos.Where(d => !d.Borrado).Select(d => d.Nombre));
                Assert.True(leida.Depositos.Single(d => d.Nombre == "Centro fondo").Borrado);

                var deposito = db.Facade.GetObjectByID<Deposito>(leida.Depositos[0].ID);
                deposito.Ubicaciones.Add(new DepositoUbicacion());
                deposito.Ubicaciones.Add(new DepositoUbicacion());
                db.Facade.SaveObject(deposito);
                deposito.Ubicaciones.RemoveWithDelete(deposito.Ubicaciones[0]);
                db.Facade.SaveObject(deposito);
                // Of the two locations added, the one removed with RemoveWithDelete is gone after
                // the save.
                Assert.Single(db.Facade.GetObjectByID<Deposito>(deposito.ID).Ubicaciones);

                var vacio = db.Facade.GetEmptyObjectByID<Deposito>(deposito.ID);
                // A fresh empty collection on an object from an empty read deletes nothing: only
                // children removed with RemoveWithDelete are deleted, so the location remains.
                vacio.Ubicaciones = new TrackableCollection<DepositoUbicacion>();
                db.Facade.SaveObject(vacio);
                Assert.Single(db.Facade.GetObjectByID<Deposito>(deposito.ID).Ubicaciones);
            }
        }

        [Fact]
        public void Refresh_relee_las_columnas_y_falla_si_ya_no_existe()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var moneda = db.Guardar(new Moneda { Codigo = "UYU", Nombre = "Peso" });
                // Renames the currency in the table, behind the object's back.
                db.Facade.ExecuteNonSelectSQL($"UPDATE Moneda SET Nombre = 'Peso uruguayo' WHERE IDMoneda = {moneda.ID}");

                // Refresh rereads the columns into the same object.
                db.Facade.Refresh(moneda);
                Assert.Equal("Peso uruguayo", moneda.Nombre);

                db.Facade.DeleteObject(moneda);
                // Nothing uses this currency, so its row is removed rather than marked.
                Assert.Null(db.Facade.GetObjectByID<Moneda>(moneda.ID));
                // Refreshing a row that no longer exists throws EntityNotFoundException.
                Assert.Throws<EntityNotFoundException>(() => db.Facade.Refresh(moneda));
            }
        }

        [Fact]
        public void DeleteObject_marca_Borrado_o_borra_con_sus_listas_si_nada_la_usa()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = CrearSucursal(db);
                db.Facade.DeleteObject(sucursal);
                Assert.True(db.Facade.GetObjectByID<Sucursal>(sucursal.ID).Borrado);
                // The branch's warehouses stay unmarked; the Borrado mark does not reach its
                // lists.
                Assert.Equal(2, db.Facade.GetAllEmptyObject<Deposito>().Count(d => !d.Borrado));

                var empresa = db.Facade.GetObjectByID<Empresa>(sucursal.Empresa.ID);
                // The branch uses this company, so the delete is refused and the company stays.
                Assert.Throws<BusinessException>(() => db.Facade.DeleteObject(empresa));
                Assert.NotNull(db.Facade.GetObjectByID<Empresa>(empresa.ID));

                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                db.Facade.AsignarRol(usuario.ID, db.Guardar(new Rol()).ID, null);
                // A UsuarioRol row blocks the deletion.
                Assert.Throws<BusinessException>(() => db.Facade.DeleteObject(usuario));
                db.Facade.ExecuteNonSelectSQL("DELETE FROM UsuarioRol");
                // With the role rows cleared, the user row is removed entirely.
                db.Facade.DeleteObject(usuario);
                Assert.Null(db.Facade.GetObjectByID<Usuario>(usuario.ID));
            }
        }
    }
}
