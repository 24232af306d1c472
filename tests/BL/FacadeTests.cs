/*
 * Tests the session setup, reading through a QueryHelper pointed at another database, the schema a
 * new database receives, and the local currency. Each test builds its own temporary database, and
 * the central-server test builds two so that one read can be checked against each.
 */
using System.Data;
using System.IO;
using System.Linq;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The session, the main server's database, the schema of a new database and the local currency.</summary>
    public class FacadeTests
    {
        [Fact]
        public void SetSesion_carga_empresa_y_sucursal_y_la_moneda_local_es_la_de_la_empresa()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var empresa = db.Guardar(new Empresa { Nombre = "E", Moneda = new Moneda { Codigo = "UYU" } });
                var sucursal = db.Guardar(new Sucursal { Nombre = "S", Empresa = empresa });
                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                // Before SetSesion there is no company to take the currency from, so
                // GetMonedaLocal fails as a programming error.
                Assert.Throws<ErrorDeProgramacionException>(() => db.Facade.GetMonedaLocal());

                // Loads the branch by its ID, together with its company and that company's
                // currency.
                db.Facade.SetSesion(usuario, null, sucursal.ID);

                Assert.Equal("S", db.Facade.Sucursal.Nombre);
                Assert.Equal("E", db.Facade.Empresa.Nombre);
                Assert.Equal("UYU", db.Facade.Empresa.Moneda.Codigo);
                Assert.Equal("UYU", db.Facade.GetMonedaLocal().Codigo);
                // A branch ID the test never created is refused.
                Assert.Throws<BusinessException>(() => db.Facade.SetSesion(usuario, null, 999));
            }
        }

        [Fact]
        public void Un_QueryHelper_del_servidor_central_lee_de_esa_base()
        {
            using (var local = new BaseDeDatosTemporal())
            using (var central = new BaseDeDatosTemporal())
            using (var qh = new QueryHelper())
            {
                central.Guardar(new Moneda { Codigo = "USD" });

                // Without a main-server context the helper reads the local database, where USD
                // does not exist.
                Assert.Null(local.Facade.GetObjectByCode<Moneda>("USD", qh));
                // From here on the same helper reads through the central connection.
                qh.SetMainServerContext(central.ConnectionString, null);
                Assert.NotNull(local.Facade.GetObjectByCode<Moneda>("USD", qh));
            }
        }

        [Fact]
        public void Una_base_nueva_recibe_el_esquema_con_cada_parametro_definido()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                Assert.False(File.Exists(db.Ruta));
                var definidos = db.Facade.ExecuteSelectSQL("SELECT Codigo FROM Parametro", null).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
                // Every field of ParametrosCodes, read by reflection, must have a matching
                // Parametro row.
                Assert.All(typeof(ParametrosCodes).GetFields().Select(f => (string)f.GetValue(null)), codigo => Assert.Contains(codigo, definidos));
                db.Guardar(new Moneda { Codigo = "UYU" });

                // A second facade on the same connection string sees data saved through the first.
                var otra = new CommonFacade(db.ConnectionString);
                Assert.Equal("UYU", otra.GetObjectByCode<Moneda>("UYU").Codigo);
            }
        }
    }
}
