/*
 * Checks how parameter values resolve through the facade of a temporary database. Codes with no
 * stored value fall back to a default or to an empty value, and unknown codes fail. A value at the
 * sucursal wins over the empresa's, which wins over one set with a null scope. Reads are kept
 * until forceDbRefresh, and a GetParametros batch can be passed to the reads. The OMS and RMA
 * tables are updated through raw SQL.
 */
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>Parameters: defaults, values by scope, the batch of GetParametros, and the OMS and RMA tables that their screens update.</summary>
    public class ParametrosTests
    {
        /// <summary>
        /// Saves an empresa with a new commercial group, then a sucursal under it, so each test
        /// gets a sucursal whose Empresa is set for scope lookups.
        /// </summary>
        private static Sucursal CrearSucursal(BaseDeDatosTemporal db)
        {
            var empresa = db.Guardar(new Empresa { Nombre = "E", GrupoComercial = new GrupoComercial() });
            return db.Guardar(new Sucursal { Nombre = "S", Empresa = empresa });
        }

        [Fact]
        public void Sin_valor_da_el_valor_por_defecto_o_no_esta_definido()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = CrearSucursal(db);

                // Nothing is stored at any scope, so these read the codes' defaults: 2 decimals,
                // and false for the flag.
                Assert.Equal(2, db.Facade.GetValorParametro(sucursal, ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR).GetInt());
                Assert.False(db.Facade.GetValorParametro(sucursal, ParametrosCodes.USO_CIRCUITO_REMITO).GetBoolean());

                // With no default, Valor and the entity id are null, and GetBoolean reads null as
                // false.
                var noFijado = db.Facade.GetValorParametro(sucursal, ParametrosCodes.TARJETA_FIDELIZACION_POR_DEFECTO);
                Assert.Null(noFijado.Valor);
                Assert.Null(noFijado.GetIDEntidad());
                Assert.False(noFijado.GetBoolean());

                // Both reading and writing check the code against the known ones, even with a null
                // scope.
                Assert.Throws<ErrorDeProgramacionException>(() => db.Facade.GetValorParametro(sucursal, "NO_EXISTE"));
                Assert.Throws<ErrorDeProgramacionException>(() => db.Facade.SetValorParametro(null, "NO_EXISTE", "1"));
            }
        }

        [Fact]
        public void Gana_el_valor_del_ambito_mas_cercano()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = CrearSucursal(db);
                // This sucursal's empresa has no value of its own, so it shows what the null scope
                // gives.
                var otra = db.Guardar(new Sucursal { Nombre = "Otra", Empresa = db.Guardar(new Empresa()) });
                var codigo = ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR;

                // A null scope writes the value for every scope, and the empresa overrides it only
                // for its own sucursales: 3 here and 4 for the other one.
                db.Facade.SetValorParametro(null, codigo, "4");
                db.Facade.SetValorParametro(sucursal.Empresa, codigo, "3");
                Assert.Equal(3, db.Facade.GetValorParametro(sucursal, codigo).GetInt());
                Assert.Equal(4, db.Facade.GetValorParametro(otra, codigo).GetInt());

                // Zero counts as a value, not as unset. The sucursal reads 0 while its empresa,
                // passed as a scope, still reads 3.
                db.Facade.SetValorParametro(sucursal, codigo, "0");
                Assert.Equal(0, db.Facade.GetValorParametro(sucursal, codigo).GetInt());
                Assert.Equal(3, db.Facade.GetValorParametro(sucursal.Empresa, codigo).GetInt());

                // Setting null clears the sucursal's value, so the read falls back to the
                // empresa's 3. These reads don't pass forceDbRefresh, so the asserts rely on a
                // facade set showing at once.
                db.Facade.SetValorParametro(sucursal, codigo, null);
                Assert.Equal(3, db.Facade.GetValorParametro(sucursal, codigo).GetInt());
            }
        }

        [Fact]
        public void GetParametros_lee_en_un_lote_que_GetValorParametro_resuelve()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = CrearSucursal(db);
                db.Facade.SetValorParametro(sucursal.Empresa, ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL, "1");

                var lote = db.Facade.GetParametros(null, ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL, ParametrosCodes.REQUERIR_DIRECCION_CLIENTES);
                // Two codes give three entries, so the batch does not hold one entry per code.
                Assert.Equal(3, lote.Count);

                // Scope still applies when resolving from the batch: the empresa's "1" reaches the
                // sucursal, and the code left unset reads false.
                Assert.True(db.Facade.GetValorParametro(sucursal, ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL, forceDbRefresh: true, lote).GetBoolean());
                Assert.False(db.Facade.GetValorParametro(sucursal, ParametrosCodes.REQUERIR_DIRECCION_CLIENTES, true, lote).GetBoolean());
                // This code was not requested in the batch, yet the read still returns its default
                // of 2.
                Assert.Equal(2, db.Facade.GetValorParametro(sucursal, ParametrosCodes.CANTIDAD_DECIMALES_AL_FACTURAR, true, lote).GetInt());
            }
        }

        [Fact]
        public void Los_valores_leidos_se_guardan_hasta_forceDbRefresh()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var sucursal = CrearSucursal(db);
                var codigo = ParametrosCodes.USO_CIRCUITO_REMITO;
                Assert.False(db.Facade.GetValorParametro(sucursal, codigo).GetBoolean());

                // The row goes into ParametroInst directly, not through the facade. The false kept
                // from the earlier read hides it until forceDbRefresh reads the table again.
                db.Facade.ExecuteNonSelectSQL($"INSERT INTO ParametroInst (CodigoParametro, Valor) VALUES ('{codigo}', '1')");
                Assert.False(db.Facade.GetValorParametro(sucursal, codigo).GetBoolean());
                Assert.True(db.Facade.GetValorParametro(sucursal, codigo, true).GetBoolean());
            }
        }

        [Fact]
        public void Las_tablas_de_OMS_y_RMA_tienen_las_filas_que_actualizan_sus_pantallas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                // With the default second argument, an update that matches no row throws. With
                // false, it returns the affected count, 0, as the last two statements show.
                db.Facade.ExecuteNonSelectSQL("update Parametros_OMS set Valor_Parametro = '7' where Nombre_Parametro = 'SUCURSAL_ABASTECIMIENTO'");
                db.Facade.ExecuteNonSelectSQL("update Parametros_RMA set Valor_Parametro = '9' where Nombre_Parametro = 'ID_REPORTE_ETIQUETAS'", false);

                var oms = db.Facade.ExecuteSelectSQL("SELECT Nombre_Parametro, Valor_Parametro FROM Parametros_OMS ORDER BY Nombre_Parametro", null);
                Assert.Equal(6, oms.Rows.Count);
                // DataRowCollection is not generic, hence the Cast before Single.
                Assert.Equal("7", oms.Rows.Cast<System.Data.DataRow>().Single(r => (string)r[0] == "SUCURSAL_ABASTECIMIENTO")[1]);
                var rma = db.Facade.ExecuteSelectSQL("SELECT Valor_Parametro FROM Parametros_RMA WHERE Nombre_Parametro = 'ID_REPORTE_ETIQUETAS'", null);
                Assert.Equal("9", rma.Rows[0][0]);

                Assert.Equal(0, db.Facade.ExecuteNonSelectSQL("update Parametros_RMA set Valor_Parametro = '1' where Nombre_Parametro = 'NO_EXISTE'", false));
                Assert.Throws<BusinessException>(() => db.Facade.ExecuteNonSelectSQL("update Parametros_OMS set Valor_Parametro = '1' where Nombre_Parametro = 'NO_EXISTE'"));
            }
        }
    }
}
