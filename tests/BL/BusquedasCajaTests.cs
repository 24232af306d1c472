/*
 * Exercises the register-count functions of the facade: filtered search of counts and their
 * values, audit state changes, editing a value, writing the accounting entry file and its
 * accounting mark, and the EPL Z ticket. Each test builds a temporary database and fills it
 * through the nested Datos class, which saves counts and computes their difference itself. Files
 * written by a test go to unique temporary paths, and a finally block removes them, so a failing
 * assertion still leaves nothing behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MileLio.Common.BL;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The register counts window (ArqueoSelection): search, audit, values, accounting entries and the Z ticket.</summary>
    public class BusquedasCajaTests
    {
        /// <summary>
        /// Test data on top of BusquedasDatos: one register in Centro, one in Norte, and cash and
        /// card as payment types. All of them are saved when the object is built.
        /// </summary>
        private class Datos : BusquedasDatos
        {
            public Datos(BaseDeDatosTemporal db) : base(db)
            {
                CajaCentro = db.Guardar(new Caja { NombreCaja = "Caja 1", IDSucursal = Centro.ID });
                CajaNorte = db.Guardar(new Caja { NombreCaja = "Caja N", IDSucursal = Norte.ID });
                Efectivo = db.Guardar(new TipoMedioPago { Nombre = "Efectivo" });
                Tarjeta = db.Guardar(new TipoMedioPago { Nombre = "Tarjeta" });
            }

            public Caja CajaCentro { get; }
            public Caja CajaNorte { get; }
            public TipoMedioPago Efectivo { get; }
            public TipoMedioPago Tarjeta { get; }

            /// <summary>
            /// Saves a count for the register with the shared user and series "A". NumeroInterno is
            /// 10 plus the type's value, which is why the closing's entry file is expected as
            /// Asiento_A-11. MontoDiferencia is the sum of real minus theoretical over the values,
            /// for example (480 − 500) + (10 − 10) = −20. With no values, the list is empty and the
            /// difference is 0.
            /// </summary>
            public ArqueoCaja Arqueo(Caja caja, TipoArqueo tipo, DateTime fecha, ArqueoCaja apertura = null, EstadoAuditoria estado = EstadoAuditoria.Solicitado, params ArqueoValorCaja[] valores)
            {
                var lista = new TrackableCollection<ArqueoValorCaja>();
                foreach (var v in valores)
                    lista.Add(v);
                return Db.Guardar(new ArqueoCaja
                {
                    Caja = caja,
                    IDCaja = caja.ID,
                    Usuario = Usuario,
                    Fecha = fecha,
                    tTipoArqueo = (int)tipo,
                    tEstadoAuditoria = (int)estado,
                    IDAperturaCaja = apertura?.ID,
                    SerieInterna = "A",
                    NumeroInterno = 10 + (int)tipo,
                    MontoDiferencia = valores.Sum(v => v.MontoReal - v.MontoTeorico),
                    Valores = lista,
                });
            }

            /// <summary>
            /// Builds an unsaved value row. It is stored with its count when Arqueo saves that
            /// count.
            /// </summary>
            public ArqueoValorCaja Valor(TipoMedioPago medio, Moneda moneda, decimal teorico, decimal real)
            {
                return new ArqueoValorCaja { TipoMedioPago = medio, Moneda = moneda, MontoTeorico = teorico, MontoReal = real };
            }
        }

        [Fact]
        public void Buscar_arqueos_filtra_por_sucursal_caja_tipo_y_fechas_y_trae_sus_valores()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var hoy = DateTime.Today.AddHours(9);
                // An opening at 9:00 today. The closing eight hours later points back to it
                // through apertura.
                var apertura = d.Arqueo(d.CajaCentro, TipoArqueo.Apertura, hoy, valores: d.Valor(d.Efectivo, d.Pesos, 100, 100));
                var cierre = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, hoy.AddHours(8), apertura, valores: new[] { d.Valor(d.Efectivo, d.Pesos, 500, 480), d.Valor(d.Tarjeta, d.Dolares, 10, 10) });
                var otraApertura = d.Arqueo(d.CajaNorte, TipoArqueo.Apertura, hoy);
                // Ten days old, so the today-to-tomorrow range below leaves it out.
                d.Arqueo(d.CajaCentro, TipoArqueo.Apertura, hoy.AddDays(-10));
                var f = db.Facade;

                var deCentro = f.GetArqueosCaja(null, d.Centro, null, DateTime.Today, DateTime.Today.AddDays(1), null);
                // Within Centro the oldest comes first: the opening, then the closing. The branch
                // filter leaves out Norte's count.
                Assert.Equal(new[] { apertura.ID, cierre.ID }, deCentro.Select(x => x.ID));
                var filaCierre = deCentro.Last();
                Assert.Equal(("Caja 1", "Centro", "ana", TipoArqueo.Cierre, apertura.ID, -20m), (filaCierre.NombreCaja, filaCierre.NombreSucursal, filaCierre.NombreUsuario, filaCierre.TipoArqueo, filaCierre.IDAperturaCaja.Value, filaCierre.MontoDiferencia));
                // Values come back with the payment type and currency names, in the order they
                // were added.
                Assert.Equal(new[] { ("Efectivo", "Pesos", 480m), ("Tarjeta", "Dólares", 10m) }, filaCierre.Valores.Select(v => (v.TipoMedioPago, v.Moneda, v.MontoReal)));

                // Register, user and the optional type together leave only the closing.
                Assert.Equal(new[] { cierre.ID }, f.GetArqueosCaja(null, null, d.CajaCentro, DateTime.MinValue, DateTime.MaxValue, d.Usuario, TipoArqueo.Cierre).Select(x => x.ID));
                Assert.Equal(new[] { otraApertura.ID }, f.GetArqueosCaja(null, d.Norte, null, DateTime.MinValue, DateTime.MaxValue, null).Select(x => x.ID));
                Assert.Equal(new[] { apertura.ID }, f.GetArqueosCaja(apertura.GetEntityID(), null, null, DateTime.MinValue, DateTime.MaxValue, null).Select(x => x.ID));

                // The closing is found from its opening through IDAperturaCaja. An opening with no
                // closing gives null.
                Assert.Equal(cierre.ID, f.GetArqueoCierreOfApertura(apertura.GetEntityID()).ID);
                Assert.Null(f.GetArqueoCierreOfApertura(otraApertura.GetEntityID()));

                d.Sql("UPDATE ArqueoCaja SET FechaEntrega = @ahora WHERE IDArqueoCaja = @id", new { ahora = DateTime.Now, id = cierre.ID });
                // With the last argument true, closings that have a FechaEntrega are left out.
                // cierre is the only closing, so nothing remains.
                Assert.Empty(f.GetArqueosCaja(null, null, null, DateTime.MinValue, DateTime.MaxValue, null, TipoArqueo.Cierre, true));
            }
        }

        [Fact]
        public void Auditar_arqueo_sigue_los_pasos_que_ofrece_la_pantalla()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var f = db.Facade;
                // Sets the difference limit to 100, so the count below (350 against 500) is 150
                // over it.
                f.SetValorParametro(null, ParametrosCodes.DIF_MAX_ARQUEO_INGNORA_NOTIFICACION, "100");
                var arqueo = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, DateTime.Now, valores: d.Valor(d.Efectivo, d.Pesos, 500, 350)).GetEntityID();
                // Re-reads the row on each call, so every assertion sees the state after the
                // latest audit.
                Func<ArqueoCajaSelectionData> fila = () => f.GetArqueosCaja(arqueo, null, null, DateTime.MinValue, DateTime.MaxValue, null).Single();

                f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Revisado, "visto");
                Assert.Equal((EstadoAuditoria.Revisado, "visto"), (fila().EstadoAuditoria, fila().ComentariosAuditoria));
                // The auditor stored on the row is the shared user of Datos.
                Assert.Equal(d.Usuario.ID, Convert.ToInt64(d.Valor("SELECT IDUsuarioAuditoria FROM ArqueoCaja WHERE IDArqueoCaja = @id", new { id = arqueo.ID })));
                // Going straight from Revisado to Auditado_EnEspera is refused. The count first
                // goes back to Solicitado.
                Assert.Throws<BusinessException>(() => f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Auditado_EnEspera, null));

                f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Solicitado, null);
                f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Auditado_EnEspera, null);
                // A difference of 150 over the limit of 100 only goes back pending with differences.
                Assert.Throws<BusinessException>(() => f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Solicitado, null));
                f.AuditarArqueoCaja(arqueo, EstadoAuditoria.SolicitadoPendienteConDiferencias, "revisar");
                Assert.Equal(EstadoAuditoria.SolicitadoPendienteConDiferencias, fila().EstadoAuditoria);
                // Once the count is pending with differences, moving it to Revisado is refused.
                Assert.Throws<BusinessException>(() => f.AuditarArqueoCaja(arqueo, EstadoAuditoria.Revisado, null));
            }
        }

        [Fact]
        public void Modificar_un_valor_recalcula_la_diferencia_en_moneda_local()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var arqueo = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, DateTime.Now, valores: new[] { d.Valor(d.Efectivo, d.Pesos, 500, 480), d.Valor(d.Tarjeta, d.Dolares, 10, 4) });
                var f = db.Facade;
                // The cash value, first because it was added first in Arqueo.
                var efectivo = arqueo.Valores.First();

                f.ActualizarValorArqueo(efectivo.GetEntityID(), 500, 530);

                var fila = f.GetArqueosCaja(arqueo.GetEntityID(), null, null, DateTime.MinValue, DateTime.MaxValue, null).Single();
                Assert.Equal((500m, 530m), (fila.Valores.First().MontoTeorico, fila.Valores.First().MontoReal));
                // The expected 30 is the pesos row alone, 530 − 500. Adding the dollar row's 4 −
                // 10 as it stands would give 24, so that row does not enter at face value.
                Assert.Equal(30m, fila.MontoDiferencia);
                // An unknown value ID raises EntityNotFoundException.
                Assert.Throws<EntityNotFoundException>(() => f.ActualizarValorArqueo(new EntityID<ArqueoValorCaja>(999), 1, 1));
            }
        }

        [Fact]
        public void Generar_asiento_de_un_cierre_lo_escribe_y_lo_pasa_a_contabilidad_hasta_que_se_reprocesa()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var f = db.Facade;
                var apertura = d.Arqueo(d.CajaCentro, TipoArqueo.Apertura, DateTime.Now.AddHours(-8));
                var cierre = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, DateTime.Now, apertura, valores: new[] { d.Valor(d.Efectivo, d.Pesos, 500, 480), d.Valor(d.Tarjeta, d.Pesos, 20, 20) }).GetEntityID();
                // A unique folder for each run. The finally block deletes it along with everything
                // written into it.
                var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "asientos-" + Guid.NewGuid().ToString("N"))).FullName;
                try
                {
                    var log = Path.Combine(dir, "log.txt");
                    // Returns true when the entry file is written.
                    Assert.True(f.GenerarAsiento(cierre, dir, log, true, ';', true, 5));

                    var lineas = File.ReadAllLines(Path.Combine(dir, "Asiento_A-11.txt"));
                    Assert.Equal("Fecha;Sucursal;Caja;Cuenta;Moneda;Debe;Haber;Concepto", lineas[0]);
                    // Fields 3 to 6 of each line are account, currency, debit and credit. Cash 480
                    // and card 20 are debits, and the register's account takes their sum, 500, as
                    // the credit, so the entry balances.
                    Assert.Equal(new[] { "Efectivo;Pesos;480.00;", "Tarjeta;Pesos;20.00;", "Caja Caja 1;Pesos;;500.00" }, lineas.Skip(1).Select(l => string.Join(";", l.Split(';').Skip(3).Take(4))));
                    Assert.Contains("asiento generado", File.ReadAllText(log));
                    // The count of closings passed to accounting is per branch: 1 for Centro, 0
                    // for Norte.
                    Assert.Equal(1, f.GetCierresPasadosAContabilidad(DateTime.Today, DateTime.Today, d.Centro.GetEntityID()));
                    Assert.Equal(0, f.GetCierresPasadosAContabilidad(DateTime.Today, DateTime.Today, d.Norte.GetEntityID()));

                    // Reprocessing the day with no branch clears the mark for every branch, so the
                    // count drops to 0.
                    f.ReprocesarCierresPasadosAContabilidad(DateTime.Today, DateTime.Today, null);
                    Assert.Equal(0, f.GetCierresPasadosAContabilidad(DateTime.Today, DateTime.Today, null));
                    // A closing that is not passed to accounting cannot be marked pending.
                    Assert.Throws<BusinessException>(() => f.MarcarAsientoPendienteGeneracion(cierre));

                    // After it is generated again (sixth argument false), the closing can once
                    // more be marked pending, and that clears FechaPasajeContabilidad.
                    f.GenerarAsiento(cierre, dir, log, true, ';', false, 5);
                    f.MarcarAsientoPendienteGeneracion(cierre);
                    Assert.Null(f.GetArqueosCaja(cierre, null, null, DateTime.MinValue, DateTime.MaxValue, null).Single().FechaPasajeContabilidad);
                }
                finally
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void Generar_asiento_rechaza_aperturas_y_registra_en_el_log_los_importes_que_no_entran()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var f = db.Facade;
                var apertura = d.Arqueo(d.CajaCentro, TipoArqueo.Apertura, DateTime.Now);
                var cierre = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, DateTime.Now, apertura, valores: d.Valor(d.Efectivo, d.Pesos, 123456, 123456)).GetEntityID();
                var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "asientos-" + Guid.NewGuid().ToString("N"))).FullName;
                try
                {
                    var log = Path.Combine(dir, "log.txt");
                    // Openings are refused, and so is an output folder that does not exist.
                    Assert.Throws<BusinessException>(() => f.GenerarAsiento(apertura.GetEntityID(), dir, log, true, ';', true, 5));
                    Assert.Throws<BusinessException>(() => f.GenerarAsiento(cierre, Path.Combine(dir, "no"), log, true, ';', true, 5));

                    // The amount 123456 is the one expected not to fit under the last argument 5.
                    // The call returns false, logs the amount, writes no Asiento file and leaves
                    // the closing unpassed.
                    Assert.False(f.GenerarAsiento(cierre, dir, log, true, ';', true, 5));
                    Assert.Contains("123456.00", File.ReadAllText(log));
                    Assert.Empty(Directory.GetFiles(dir, "Asiento_*"));
                    Assert.Equal(0, f.GetCierresPasadosAContabilidad(DateTime.Today, DateTime.Today, null));
                }
                finally
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void Reimprimir_cierre_Z_escribe_EPL_en_la_impresora_y_solo_de_cierres()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new Datos(db);
                var f = db.Facade;
                var apertura = d.Arqueo(d.CajaCentro, TipoArqueo.Apertura, DateTime.Now.AddHours(-8));
                var cierre = d.Arqueo(d.CajaCentro, TipoArqueo.Cierre, DateTime.Now, apertura, valores: d.Valor(d.Efectivo, d.Pesos, 500, 480)).GetEntityID();
                // The printer argument is a path. The ticket is written to this temporary file and
                // read back.
                var impresora = Path.Combine(Path.GetTempPath(), "cierrez-" + Guid.NewGuid().ToString("N") + ".prn");
                try
                {
                    f.PrintCierreZEPL(cierre, impresora);

                    // Read as Latin-1, the encoding in which the accented text is compared.
                    var epl = File.ReadAllText(impresora, Encoding.Latin1);
                    Assert.Contains("\"CIERRE Z\"", epl);
                    Assert.Contains("Efectivo Pesos: 480.00 (teórico 500.00)", epl);
                    Assert.Contains("Diferencia: -20.00", epl);
                    // The label ends with the EPL print command P1 and a newline.
                    Assert.EndsWith("P1\n", epl);
                    Assert.Throws<BusinessException>(() => f.PrintCierreZEPL(apertura.GetEntityID(), impresora));
                    // The internal document type is found by its code regardless of case. An
                    // unknown code is a business error.
                    var cierreZ = f.GetTipoDocumentoInterno("cierre_z");
                    Assert.Equal(("CIERRE_Z", true), (cierreZ.Codigo, cierreZ.InternoSistema));
                    Assert.Equal(cierreZ.ID, f.GetTipoDocumentoInterno("CIERRE_Z").ID);
                    Assert.Throws<BusinessException>(() => f.GetTipoDocumentoInterno("NO_EXISTE"));
                }
                finally
                {
                    File.Delete(impresora);
                }
            }
        }
    }
}
