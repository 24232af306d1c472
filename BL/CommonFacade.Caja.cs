/*
 * Reads register counts with their counted values, moves them through the audit states, recomputes
 * their difference, writes and resets their accounting entries and prints the Z ticket of a
 * closing; it also lists and audits authorizations and searches, saves, marks printed and deletes
 * cheques. Each public method opens its own context through AbrirContexto and builds its WHERE
 * clause with a FiltroSql, whose Y calls add conditions joined by AND, whose Param gives the
 * placeholder of a value, and whose Where and Parametros go to the query. Every count is read
 * through Arqueos, which loads the count rows first and then all their values in one second query.
 * ArqueoPorID, the audit, the entry and the print work from those rows, and DatosCierre turns a
 * closing into the CierreCajaDatos that GenerarAsiento, GetDatosCierreCaja and PrintCierreZEPL
 * share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Registers and their counts (ArqueoSelection), authorizations (AutorizacionSeleccion) and
    /// cheques, issued and received. A register session is an opening count and its closing
    /// (whose IDAperturaCaja is the opening); each is audited through the EstadoAuditoria states
    /// and a closing is passed to accounting once its entry is generated.
    /// </summary>
    public partial class CommonFacade
    {
        #region Register counts

        /// <summary>
        /// The base query of every count read; Arqueos appends the WHERE and the ORDER BY, so
        /// filters must use its aliases a, c, s and u. Caja is an inner join, so a count whose
        /// register row is missing is never returned, while branch and user are left joins and can
        /// leave NombreSucursal and NombreUsuario null.
        /// </summary>
        private const string SqlArqueos = @"SELECT a.IDArqueoCaja AS ID, a.IDAperturaCaja, a.Fecha, a.MontoDiferencia, c.NombreCaja, a.IDCaja, c.IDSucursal,
                s.Nombre AS NombreSucursal, u.NombreUsuario, a.tTipoArqueo AS TipoArqueo, a.tEstadoAuditoria AS EstadoAuditoria, a.FechaEntrega,
                a.ComentariosEntrega, a.Comentarios, a.ComentariosAuditoría AS ComentariosAuditoria, a.TotalVentasML, a.FechaPasajeContabilidad,
                a.SerieInterna, a.NumeroInterno
            FROM ArqueoCaja a JOIN Caja c ON c.IDCaja = a.IDCaja
            LEFT JOIN Sucursal s ON s.IDSucursal = c.IDSucursal
            LEFT JOIN Usuario u ON u.IDUsuario = a.IDUsuario";

        /// <summary>
        /// The counts of the register (or of the branch's registers), made by the user, of the
        /// type, between the dates (both included), with their values; the one with that ID when
        /// given. With paraEntregaCaja only those whose cash was not delivered yet.
        /// </summary>
        public List<ArqueoCajaSelectionData> GetArqueosCaja(EntityID<ArqueoCaja> arqueo, Sucursal sucursal, Caja caja, DateTime fechaDesde, DateTime fechaHasta, Usuario usuario,
            TipoArqueo? tipo = null, bool paraEntregaCaja = false, QueryHelper queryHelper = null)
        {
            // Each argument that is given adds one more condition joined by AND; a null one leaves
            // that column unfiltered.
            var f = new FiltroSql();
            if (arqueo != null)
                f.Y("a.IDArqueoCaja = " + f.Param(arqueo.ID));
            if (sucursal != null)
                f.Y("c.IDSucursal = " + f.Param(sucursal.ID));
            if (caja != null)
                f.Y("a.IDCaja = " + f.Param(caja.ID));
            // The dates are compared with their time, unlike the whole-day filters further down: a
            // fechaHasta at midnight leaves out counts made later that same day.
            f.Y("a.Fecha >= " + f.Param(fechaDesde)).Y("a.Fecha <= " + f.Param(fechaHasta));
            if (usuario != null)
                f.Y("a.IDUsuario = " + f.Param(usuario.ID));
            if (tipo.HasValue)
                f.Y("a.tTipoArqueo = " + f.Param(tipo.Value));
            // A null FechaEntrega is a count whose cash was not delivered yet.
            f.YSi(paraEntregaCaja, "a.FechaEntrega IS NULL");
            using (var ctx = AbrirContexto(queryHelper))
                return Arqueos(ctx, f);
        }

        /// <summary>The closing of the register session that the opening began; null while it is open.</summary>
        public ArqueoCajaSelectionData GetArqueoCierreOfApertura(EntityID<ArqueoCaja> apertura, QueryHelper queryHelper = null)
        {
            // Only the row that names this opening in IDAperturaCaja and is of type Cierre
            // qualifies; with none FirstOrDefault gives null, and with several the order of
            // Arqueos picks the earliest one.
            var f = new FiltroSql();
            f.Y("a.IDAperturaCaja = " + f.Param(apertura.ID)).Y("a.tTipoArqueo = " + f.Param(TipoArqueo.Cierre));
            using (var ctx = AbrirContexto(queryHelper))
                return Arqueos(ctx, f).FirstOrDefault();
        }

        /// <summary>
        /// Moves the count to another audit state, as the auditor's buttons allow: Revisado from
        /// Solicitado; Auditado_EnEspera from Solicitado or SolicitadoPendienteConDiferencias;
        /// back to pending from Auditado_EnEspera, SolicitadoPendienteConDiferencias when the
        /// difference exceeds the branch's DIF_MAX_ARQUEO_INGNORA_NOTIFICACION and Solicitado when
        /// it is under it; Solicitado also from Revisado. Records the comments, the auditor and
        /// the time.
        /// </summary>
        public void AuditarArqueoCaja(EntityID<ArqueoCaja> arqueo, EstadoAuditoria nuevoEstado, string comentarios, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Throws EntityNotFoundException when the count does not exist.
                var fila = ArqueoPorID(ctx, arqueo.ID);
                var actual = fila.EstadoAuditoria;
                // The branch of the count's register is loaded as an entity so that the limit
                // below can be read per branch; it is null when no such branch is found.
                var sucursal = ctx.PorIDs(typeof(Sucursal), new[] { fila.IDSucursal }).Values.Cast<Sucursal>().FirstOrDefault();
                // With the parameter missing the limit is 0: then any nonzero difference may go to
                // SolicitadoPendienteConDiferencias, and Auditado_EnEspera can never go back to
                // Solicitado, since a difference is never below 0.
                var limite = GetValorParametro(sucursal, ParametrosCodes.DIF_MAX_ARQUEO_INGNORA_NOTIFICACION, true, queryHelper)?.GetInt() ?? 0;
                // The absolute value makes a shortage and a surplus count the same: with a limit
                // of 100, a difference of -150 gives 150, which allows
                // SolicitadoPendienteConDiferencias and refuses Solicitado.
                var diferencia = Math.Abs(fila.MontoDiferencia);
                bool permitido;
                switch (nuevoEstado)
                {
                    case EstadoAuditoria.Revisado:
                        permitido = actual == EstadoAuditoria.Solicitado;
                        break;
                    case EstadoAuditoria.Auditado_EnEspera:
                        permitido = actual == EstadoAuditoria.Solicitado || actual == EstadoAuditoria.SolicitadoPendienteConDiferencias;
                        break;
                    case EstadoAuditoria.SolicitadoPendienteConDiferencias:
                        // The comparison is strict: with a limit of 100 and a difference of
                        // exactly 100, neither this case nor the Solicitado case below allows
                        // leaving Auditado_EnEspera.
                        permitido = actual == EstadoAuditoria.Auditado_EnEspera && diferencia > limite;
                        break;
                    case EstadoAuditoria.Solicitado:
                        permitido = actual == EstadoAuditoria.Revisado || (actual == EstadoAuditoria.Auditado_EnEspera && diferencia < limite);
                        break;
                    // Any other target state, the current one included, is refused.
                    default:
                        permitido = false;
                        break;
                }
                // The message carries the current state and the signed difference, so the user
                // sees why the move was refused.
                if (!permitido)
                    throw new BusinessException($"El arqueo está en estado {actual} (diferencia {fila.MontoDiferencia:N2}) y no puede pasar a {nuevoEstado}.");
                // The comments replace those already stored, the auditor is the session user (null
                // without one), and the time is the local clock.
                ctx.Ejecutar(@"UPDATE ArqueoCaja SET tEstadoAuditoria = @estado, ComentariosAuditoría = @comentarios, IDUsuarioAuditoria = @usuario, FechaAuditoria = @fecha
                    WHERE IDArqueoCaja = @id", new { estado = nuevoEstado, comentarios, usuario = ctx.Usuario?.ID, fecha = DateTime.Now, id = arqueo.ID });
            }
        }

        /// <summary>
        /// Corrects the theoretical and real amounts of a counted value; the count's difference
        /// (real less theoretical of its values in the company's local currency) follows.
        /// </summary>
        public void ActualizarValorArqueo(EntityID<ArqueoValorCaja> valor, decimal montoTeorico, decimal montoReal, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Escalar gives null when the value row does not exist; the count's ID it returns
                // is later passed as a parameter, whatever its type.
                var idArqueo = ctx.Escalar("SELECT IDArqueoCaja FROM ArqueoValorCaja WHERE IDArqueoValorCaja = @id", new { id = valor.ID })
                    ?? throw new EntityNotFoundException(typeof(ArqueoValorCaja), valor.ID);
                // The local currency comes through register, branch and company with inner joins,
                // so it is null when any link is missing; the recomputation below then counts
                // every value.
                var monedaLocal = ctx.Escalar(@"SELECT e.IDMonedaLocal FROM ArqueoCaja a JOIN Caja c ON c.IDCaja = a.IDCaja JOIN Sucursal s ON s.IDSucursal = c.IDSucursal
                    JOIN Empresa e ON e.IDEmpresa = s.IDEmpresa WHERE a.IDArqueoCaja = @idArqueo", new { idArqueo });
                // The value and the count's difference are written in one transaction, so the
                // stored difference never disagrees with the stored values.
                ctx.EnTransaccion(() =>
                {
                    ctx.Ejecutar("UPDATE ArqueoValorCaja SET MontoTeorico = @montoTeorico, MontoReal = @montoReal WHERE IDArqueoValorCaja = @id", new { montoTeorico, montoReal, id = valor.ID });
                    // The difference is the sum of real less theoretical over the values in local
                    // currency or with no currency, and 0 when none is left. Example: local cash
                    // of 1000 theoretical and 950 real, plus dollars of 10 and 12, gives -50,
                    // because the dollar line is left out.
                    ctx.Ejecutar(@"UPDATE ArqueoCaja SET MontoDiferencia = (SELECT coalesce(sum(v.MontoReal - v.MontoTeorico), 0) FROM ArqueoValorCaja v
                            WHERE v.IDArqueoCaja = @idArqueo AND (@monedaLocal IS NULL OR v.IDMoneda IS NULL OR v.IDMoneda = @monedaLocal))
                        WHERE IDArqueoCaja = @idArqueo", new { idArqueo, monedaLocal });
                });
            }
        }

        /// <summary>Clears the accounting date of a count passed to accounting, so that its entry is generated again.</summary>
        public void MarcarAsientoPendienteGeneracion(EntityID<ArqueoCaja> arqueo, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Throws when the count does not exist (ArqueoPorID) or was not passed; the
                // count's type is not checked here.
                if (!ArqueoPorID(ctx, arqueo.ID).PasadoContabilidad)
                    throw new BusinessException("El arqueo no se pasó a contabilidad.");
                ctx.Ejecutar("UPDATE ArqueoCaja SET FechaPasajeContabilidad = NULL WHERE IDArqueoCaja = @id", new { id = arqueo.ID });
            }
        }

        /// <summary>The number of closings passed to accounting between the days (both whole), of the branch when given.</summary>
        public int GetCierresPasadosAContabilidad(DateTime fechaDesde, DateTime fechaHasta, EntityID<Sucursal> sucursal, QueryHelper queryHelper = null)
        {
            // The same filter as in ReprocesarCierresPasadosAContabilidad, so the number shown is
            // the number of counts that the reprocessing resets.
            var f = FiltroCierresPasados(fechaDesde, fechaHasta, sucursal);
            using (var ctx = AbrirContexto(queryHelper))
                return Convert.ToInt32(ctx.Escalar($"SELECT count(*) FROM ArqueoCaja a JOIN Caja c ON c.IDCaja = a.IDCaja WHERE {f.Where}", f.Parametros));
        }

        /// <summary>Marks those closings (see GetCierresPasadosAContabilidad) pending of their entry again.</summary>
        public void ReprocesarCierresPasadosAContabilidad(DateTime fechaDesde, DateTime fechaHasta, EntityID<Sucursal> sucursal, QueryHelper queryHelper = null)
        {
            var f = FiltroCierresPasados(fechaDesde, fechaHasta, sucursal);
            // The join to Caja, which the branch condition needs, goes into a subquery that
            // selects the IDs, and the UPDATE acts on those IDs.
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Ejecutar($"UPDATE ArqueoCaja SET FechaPasajeContabilidad = NULL WHERE IDArqueoCaja IN (SELECT a.IDArqueoCaja FROM ArqueoCaja a JOIN Caja c ON c.IDCaja = a.IDCaja WHERE {f.Where})", f.Parametros);
        }

        /// <summary>
        /// Writes the accounting entry of a closing to Asiento_&lt;number&gt;.txt in the directory:
        /// per currency, each means of payment is debited its real amount and the register
        /// credited their sum; fields split by the separator, amounts with two decimals, and a
        /// first row of headings when asked. An amount of more than importeMaximo integer digits
        /// does not fit the accounting system: then no entry is written. What was done, or each
        /// error, is appended to the log file. On success, with pasarAContabilidad, the count is
        /// marked as passed (a count passed before keeps its date). False when there were errors.
        /// </summary>
        public bool GenerarAsiento(EntityID<ArqueoCaja> arqueo, string directorio, string archivoLog, bool pasarAContabilidad, char separador, bool incluirFilaRotulos, int importeMaximo,
            QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = ArqueoPorID(ctx, arqueo.ID);
                // Only a closing has an entry; an opening or another count type is refused before
                // any file is touched.
                if (fila.TipoArqueo != TipoArqueo.Cierre)
                    throw new BusinessException(Messages.Arqueo_GenerarAsientoSoloCierres);
                // The directory must already exist; the log file's path is not checked, and
                // AppendAllText below creates the file when it is missing.
                if (string.IsNullOrWhiteSpace(directorio) || !Directory.Exists(directorio))
                    throw new BusinessException("No se encontró el directorio: " + directorio);
                var datos = DatosCierre(ctx, fila);
                // The file and the concept take the count's ID when it has no internal number,
                // otherwise the series and number text: a closing with ID 57 and NumeroInterno 0
                // writes Asiento_57.txt.
                var numero = fila.NumeroInterno == 0 ? fila.ID.ToString(CultureInfo.InvariantCulture) : datos.SerieNumero;
                // An amount fits when its absolute value is under 10 to the power importeMaximo:
                // with 9, 999999999.99 fits and 1000000000.00 is an error.
                var limite = (decimal)Math.Pow(10, importeMaximo);
                var errores = new List<string>();
                var sep = separador.ToString();
                // A zero amount becomes an empty field, so a debit line leaves Haber empty and the
                // credit line leaves Debe empty; the invariant culture gives a dot and two
                // decimals, so 1234.5 is written 1234.50.
                Func<decimal, string> importe = m => m == 0 ? "" : m.ToString("0.00", CultureInfo.InvariantCulture);
                var lineas = new List<string>();
                if (incluirFilaRotulos)
                    lineas.Add(string.Join(sep, "Fecha", "Sucursal", "Caja", "Cuenta", "Moneda", "Debe", "Haber", "Concepto"));
                // Every line of the entry carries the same concept.
                var concepto = $"Cierre de caja {numero}";
                // Each line is the closing's date as yyyy-MM-dd, the branch, the register, the
                // account, the currency, the debit, the credit and the concept, joined by the
                // separator.
                Func<string, string, decimal, decimal, string> linea = (cuenta, moneda, debe, haber) =>
                    string.Join(sep, datos.FechaCierre.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), datos.Sucursal, datos.Caja, cuenta, moneda, importe(debe), importe(haber), concepto);
                // Values with a real amount of 0 give no line; the rest are grouped by currency
                // name, and values with no currency form one group of their own whose currency
                // field is empty.
                foreach (var porMoneda in datos.Valores.Where(v => v.MontoReal != 0).GroupBy(v => v.Moneda))
                {
                    foreach (var v in porMoneda)
                    {
                        // The line is still built so that every error is found in one pass, but
                        // with any error the file is not written.
                        if (Math.Abs(v.MontoReal) >= limite)
                            errores.Add(string.Format(CultureInfo.InvariantCulture, "El importe {0:0.00} de {1} ({2}) supera los {3} dígitos del importe máximo por asiento.", v.MontoReal, v.TipoMedioPago ?? v.Nombre, v.Moneda, importeMaximo));
                        // The account is the name of the means of payment, or the value's own name
                        // when it has none.
                        lineas.Add(linea(v.TipoMedioPago ?? v.Nombre, v.Moneda, v.MontoReal, 0));
                    }
                    // Example: cash of 800 and a card of 200 in one currency give two debit lines
                    // of 800.00 and 200.00 and one credit of 1000.00 to the register. The total
                    // can exceed the limit even when each line fits, as 600000000 plus 500000000
                    // with importeMaximo 9.
                    var total = porMoneda.Sum(v => v.MontoReal);
                    if (Math.Abs(total) >= limite)
                        errores.Add(string.Format(CultureInfo.InvariantCulture, "El total {0:0.00} ({1}) supera los {2} dígitos del importe máximo por asiento.", total, porMoneda.Key, importeMaximo));
                    lineas.Add(linea("Caja " + datos.Caja, porMoneda.Key, 0, total));
                }
                // An earlier file of the same number is overwritten.
                var archivo = Path.Combine(directorio, $"Asiento_{numero}.txt");
                var log = new StringBuilder();
                // One timestamp serves both the log lines and the accounting date.
                var ahora = DateTime.Now;
                if (errores.Count == 0)
                {
                    // Encoding.UTF8 writes a byte-order mark at the start of the file.
                    File.WriteAllLines(archivo, lineas, Encoding.UTF8);
                    log.AppendLine($"{ahora:yyyy-MM-dd HH:mm:ss} Arqueo {numero}: asiento generado en {archivo}.");
                    // Without pasarAContabilidad the file is written but the count is left
                    // unmarked; a count already passed keeps its first date.
                    if (pasarAContabilidad && !fila.PasadoContabilidad)
                        ctx.Ejecutar("UPDATE ArqueoCaja SET FechaPasajeContabilidad = @ahora WHERE IDArqueoCaja = @id", new { ahora, id = fila.ID });
                }
                else
                {
                    // On errors no file is written and each error becomes its own log line with
                    // the same timestamp.
                    foreach (var error in errores)
                        log.AppendLine($"{ahora:yyyy-MM-dd HH:mm:ss} Arqueo {numero}: {error}");
                }
                // The log is appended to on success as well as on errors.
                File.AppendAllText(archivoLog, log.ToString(), Encoding.UTF8);
                // True only when every amount fit and the file was written.
                return errores.Count == 0;
            }
        }

        /// <summary>What the closing of a register prints: its session and counted values.</summary>
        public CierreCajaDatos GetDatosCierreCaja(EntityID<ArqueoCaja> arqueo, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Throws EntityNotFoundException when the count does not exist, and
                // BusinessException when it is not a closing.
                var fila = ArqueoPorID(ctx, arqueo.ID);
                if (fila.TipoArqueo != TipoArqueo.Cierre)
                    throw new BusinessException("El arqueo seleccionado no es de tipo CIERRE DE CAJA");
                return DatosCierre(ctx, fila);
            }
        }

        /// <summary>Prints the Z ticket of a closing in EPL on the printer (see ImpresoraEPL).</summary>
        public void PrintCierreZEPL(EntityID<ArqueoCaja> arqueo, string impresora, QueryHelper queryHelper = null)
        {
            // Goes through GetDatosCierreCaja, so a missing count or one that is not a closing
            // fails before anything is sent.
            var datos = GetDatosCierreCaja(arqueo, queryHelper);
            // The ticket is built whole in memory first (heading, session, values, totals) and
            // only then sent to the printer.
            var epl = new ImpresoraEPL.Documento();
            epl.Texto(4, "CIERRE Z");
            epl.Texto(2, datos.Sucursal);
            epl.Texto(2, $"Caja: {datos.Caja}  Nro: {datos.SerieNumero}");
            // The opening line appears only when the closing names an opening that is still found.
            if (datos.FechaApertura.HasValue)
                epl.Texto(2, $"Apertura: {datos.FechaApertura:dd/MM/yyyy HH:mm}");
            epl.Texto(2, $"Cierre: {datos.FechaCierre:dd/MM/yyyy HH:mm}");
            epl.Texto(2, $"Usuario: {datos.Usuario}");
            epl.Linea();
            // One line per counted value, including those with a real amount of 0, which the entry
            // leaves out.
            foreach (var v in datos.Valores)
                epl.Texto(2, string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2:0.00} (teórico {3:0.00})", v.TipoMedioPago ?? v.Nombre, v.Moneda, v.MontoReal, v.MontoTeorico));
            epl.Linea();
            epl.Texto(3, string.Format(CultureInfo.InvariantCulture, "Ventas: {0:0.00}", datos.TotalVentasML));
            epl.Texto(3, string.Format(CultureInfo.InvariantCulture, "Diferencia: {0:0.00}", datos.MontoDiferencia));
            ImpresoraEPL.Enviar(impresora, epl.ToString());
        }

        /// <summary>The system's own document types that print (the Z closing, the loan ticket), by code.</summary>
        private static readonly Dictionary<string, string> TiposDocumentoInternos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "CIERRE_Z", "Cierre Z" },
            { "PRESTAMO", "Préstamo de mercadería" },
        };

        /// <summary>
        /// The internal (InternoSistema) document type of the code, such as CIERRE_Z; one of the
        /// system's own is laid down the first time it is asked for, so that printers can be mapped to it.
        /// </summary>
        public TipoDocumento GetTipoDocumentoInterno(string codigo, QueryHelper queryHelper = null)
        {
            // InternoSistema keeps these types apart from the user's own; COLLATE NOCASE matches
            // the code whatever its letter case.
            const string donde = "InternoSistema = 1 AND Codigo = @codigo COLLATE NOCASE";
            var tipo = GetObjects<TipoDocumento>(donde, new { codigo }, queryHelper, false, false).FirstOrDefault();
            if (tipo != null)
                return tipo;
            // Only codes in TiposDocumentoInternos are created, looked up trimmed and without
            // regard to case; any other missing code throws.
            if (codigo == null || !TiposDocumentoInternos.TryGetValue(codigo.Trim(), out var nombre))
                throw new BusinessException($"No existe el tipo de documento interno {codigo}.");
            // Stored trimmed and in capitals, as internal, and as a type that does not move stock.
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Ejecutar("INSERT INTO TipoDocumento (Codigo, Nombre, InternoSistema, MueveStock) VALUES (@codigo, @nombre, 1, 0)", new { codigo = codigo.Trim().ToUpperInvariant(), nombre });
            // Read again so that the caller gets the stored row with its ID.
            return GetObjects<TipoDocumento>(donde, new { codigo }, queryHelper, false, false).First();
        }

        /// <summary>
        /// Closings already passed to accounting, over whole days: from midnight of fechaDesde up
        /// to, but not including, midnight after fechaHasta, so two times on the same day select
        /// all of that day.
        /// </summary>
        private static FiltroSql FiltroCierresPasados(DateTime fechaDesde, DateTime fechaHasta, EntityID<Sucursal> sucursal)
        {
            var f = new FiltroSql();
            f.Y("a.tTipoArqueo = " + f.Param(TipoArqueo.Cierre)).Y("a.FechaPasajeContabilidad IS NOT NULL");
            f.Y("a.Fecha >= " + f.Param(fechaDesde.Date)).Y("a.Fecha < " + f.Param(fechaHasta.Date.AddDays(1)));
            if (sucursal != null)
                f.Y("c.IDSucursal = " + f.Param(sucursal.ID));
            return f;
        }

        /// <summary>
        /// Throws EntityNotFoundException rather than returning null, so callers can use the row
        /// directly.
        /// </summary>
        private static ArqueoCajaSelectionData ArqueoPorID(Contexto ctx, long id)
        {
            var f = new FiltroSql();
            f.Y("a.IDArqueoCaja = " + f.Param(id));
            return Arqueos(ctx, f).FirstOrDefault() ?? throw new EntityNotFoundException(typeof(ArqueoCaja), id);
        }

        /// <summary>
        /// Reads the counts with the filter, then all their values in one query keyed by count ID,
        /// and hangs each count's list on it.
        /// </summary>
        private static List<ArqueoCajaSelectionData> Arqueos(Contexto ctx, FiltroSql f)
        {
            // This order (branch name, date, ID) is the order of the grid and decides which row
            // FirstOrDefault picks in the callers.
            var arqueos = LectorFilas.Leer<ArqueoCajaSelectionData>(ctx, $"{SqlArqueos} WHERE {f.Where} ORDER BY s.Nombre, a.Fecha, a.IDArqueoCaja", f.Parametros);
            var valores = new Dictionary<long, List<ArqueoCajaValorSelectionData>>();
            var fv = new FiltroSql();
            // The columns are read by position, and two of them are called Nombre, so this SELECT
            // list and the reads below must keep the same order.
            var sql = $@"SELECT v.IDArqueoCaja, v.IDArqueoValorCaja, v.tTipoValorArqueo, m.Nombre, t.Nombre, t.TipoMPago, v.Nombre, v.MontoTeorico, v.MontoReal
                FROM ArqueoValorCaja v LEFT JOIN Moneda m ON m.IDMoneda = v.IDMoneda LEFT JOIN TipoMedioPago t ON t.IDTipoMedioPago = v.IDTipoMedioPago
                WHERE v.IDArqueoCaja IN ({fv.Lista(arqueos.Select(x => x.ID))}) ORDER BY v.IDArqueoValorCaja";
            // The command and reader are disposed as soon as every value is read.
            using (var cmd = ctx.Comando(sql, fv.Parametros))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    // A count's list is created at its first value.
                    if (!valores.TryGetValue(r.GetInt64(0), out var lista))
                        valores[r.GetInt64(0)] = lista = new List<ArqueoCajaValorSelectionData>();
                    // Columns 3, 4 and 6 come from left joins or nullable fields and are
                    // null-checked; the amounts are read as double and cast to decimal.
                    lista.Add(new ArqueoCajaValorSelectionData
                    {
                        ID = r.GetInt64(1),
                        TipoValorArqueo = (TipoValorArqueo)r.GetInt64(2),
                        Moneda = r.IsDBNull(3) ? null : r.GetString(3),
                        TipoMedioPago = r.IsDBNull(4) ? null : r.GetString(4),
                        TipoMedioPagoTipo = (TipoMPago)ConversorValores.Leer(r.GetValue(5), typeof(TipoMPago)),
                        Nombre = r.IsDBNull(6) ? null : r.GetString(6),
                        MontoTeorico = (decimal)r.GetDouble(7),
                        MontoReal = (decimal)r.GetDouble(8),
                    });
                }
            // Every count gets a list, empty when it has no values, so callers never meet a null
            // Valores.
            foreach (var a in arqueos)
                a.Valores = valores.TryGetValue(a.ID, out var lista) ? lista : new List<ArqueoCajaValorSelectionData>();
            return arqueos;
        }

        private static CierreCajaDatos DatosCierre(Contexto ctx, ArqueoCajaSelectionData cierre)
        {
            // The opening's date is read only when the closing names an opening; otherwise, or
            // when no row is found, the value stays null and FechaApertura is null.
            var apertura = cierre.IDAperturaCaja.HasValue ? ctx.Escalar("SELECT Fecha FROM ArqueoCaja WHERE IDArqueoCaja = @id", new { id = cierre.IDAperturaCaja.Value }) : null;
            // Valores is copied with ToList, so changing the returned list does not change the
            // count's own list.
            return new CierreCajaDatos
            {
                Sucursal = cierre.NombreSucursal,
                Caja = cierre.NombreCaja,
                Usuario = cierre.NombreUsuario,
                SerieNumero = NumeroDocumento(cierre.SerieInterna, cierre.NumeroInterno),
                FechaApertura = (DateTime?)ConversorValores.Leer(apertura, typeof(DateTime?)),
                FechaCierre = cierre.Fecha,
                TotalVentasML = cierre.TotalVentasML,
                MontoDiferencia = cierre.MontoDiferencia,
                Comentarios = cierre.Comentarios,
                Valores = cierre.Valores.ToList(),
            };
        }

        #endregion

        #region Authorizations

        /// <summary>
        /// The authorizations given between the days (both whole), by the user that authorized
        /// the action and the one that authorized it in the system, in the audit state, newest first.
        /// </summary>
        public List<AutorizacionSelectionData> GetAutorizaciones(DateTime? fechaDesde, DateTime? fechaHasta, long? idUsuarioAutorizaAccion, long? idUsuarioAutorizaSistema,
            EstadoAuditoriaAutorizacion? estado, QueryHelper queryHelper = null)
        {
            // Each given filter adds a condition; a null one leaves that side open.
            var f = new FiltroSql();
            // fechaDesde starts at midnight of its day and fechaHasta ends before midnight of the
            // next, so both days are whole.
            if (fechaDesde.HasValue)
                f.Y("a.Fecha >= " + f.Param(fechaDesde.Value.Date));
            if (fechaHasta.HasValue)
                f.Y("a.Fecha < " + f.Param(fechaHasta.Value.Date.AddDays(1)));
            if (idUsuarioAutorizaAccion.HasValue)
                f.Y("a.IDUsuarioAutorizaAccion = " + f.Param(idUsuarioAutorizaAccion.Value));
            if (idUsuarioAutorizaSistema.HasValue)
                f.Y("a.IDUsuarioAutorizaSistema = " + f.Param(idUsuarioAutorizaSistema.Value));
            if (estado.HasValue)
                f.Y("a.EstadoAuditoria = " + f.Param(estado.Value));
            // Every join is a left join, so an authorization with no users, POS or auditor is
            // still listed. Sucursal is null when there is no POS and empty when the POS has no
            // branch.
            var sql = $@"SELECT a.IDAutorizacion AS ID, a.Entidad AS Entity, a.IDEntidad AS EntityID, a.Fecha,
                    {string.Format(NombreCliente, "e1")} AS UsuarioAutorizaAccion, {string.Format(NombreCliente, "e2")} AS UsuarioAutorizaSistema,
                    a.TextoAutorizacion, a.TextoAutorizacionUsuario, CASE WHEN p.IDPOS IS NULL THEN NULL ELSE coalesce(s.Nombre, '') END AS Sucursal,
                    p.Numero AS POSNumero, a.EstadoAuditoria AS EstadoAuditoriaAutorizacion, a.ComentariosAuditoria, ua.NombreUsuario AS NombreUsuarioAuditoria
                FROM Autorizacion a
                LEFT JOIN Usuario u1 ON u1.IDUsuario = a.IDUsuarioAutorizaAccion LEFT JOIN Cliente e1 ON e1.IDCliente = u1.IDEmpleado
                LEFT JOIN Usuario u2 ON u2.IDUsuario = a.IDUsuarioAutorizaSistema LEFT JOIN Cliente e2 ON e2.IDCliente = u2.IDEmpleado
                LEFT JOIN POS p ON p.IDPOS = a.IDPOS LEFT JOIN Sucursal s ON s.IDSucursal = p.IDSucursal
                LEFT JOIN Usuario ua ON ua.IDUsuario = a.IDUsuarioAuditoria
                WHERE {f.Where} ORDER BY a.Fecha DESC, a.IDAutorizacion DESC";
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<AutorizacionSelectionData>(ctx, sql, f.Parametros);
        }

        /// <summary>Gives the authorization another audit state (not the one it has), with the comments and the auditor.</summary>
        public void AuditarAutorizacion(EntityID<Autorizacion> autorizacion, EstadoAuditoriaAutorizacion nuevoEstado, string comentarios, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                // Escalar gives null when the authorization does not exist.
                var actual = ctx.Escalar("SELECT EstadoAuditoria FROM Autorizacion WHERE IDAutorizacion = @id", new { id = autorizacion.ID })
                    ?? throw new EntityNotFoundException(typeof(Autorizacion), autorizacion.ID);
                // Only a move to the same state is refused; any other state may follow any state.
                if ((EstadoAuditoriaAutorizacion)Convert.ToInt32(actual) == nuevoEstado)
                    throw new BusinessException($"La autorización ya está en estado {nuevoEstado}.");
                // The auditor is recorded but no audit time, unlike the counts.
                ctx.Ejecutar("UPDATE Autorizacion SET EstadoAuditoria = @nuevoEstado, ComentariosAuditoria = @comentarios, IDUsuarioAuditoria = @usuario WHERE IDAutorizacion = @id",
                    new { nuevoEstado, comentarios, usuario = ctx.Usuario?.ID, id = autorizacion.ID });
            }
        }

        #endregion

        #region Cheques

        /// <summary>
        /// The cheques received as payment of the sales (not annulled) of the days (both whole),
        /// made in the branch, at the register, in the currency, from the customer when given; oldest
        /// first.
        /// </summary>
        public List<ChequeRecibidoSelectionData> GetChequesRecibidos(DateTime fechaDesde, DateTime fechaHasta, EntityID<Sucursal> sucursal, EntityID<Caja> caja, EntityID<Moneda> moneda, EntityID<Cliente> cliente,
            QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            // A payment with a cheque number is taken as a cheque; the payments of annulled sales
            // are left out.
            f.Y("mp.NumeroCheque IS NOT NULL").Y("fa.Anulada = 0");
            // Whole days, as in GetAutorizaciones, but both dates are always applied.
            f.Y("fa.Fecha >= " + f.Param(fechaDesde.Date)).Y("fa.Fecha < " + f.Param(fechaHasta.Date.AddDays(1)));
            if (sucursal != null)
                f.Y("fa.IDSucursal = " + f.Param(sucursal.ID));
            // The register is reached through the sale's count, so with a register given, sales
            // with no count are left out.
            if (caja != null)
                f.Y("a.IDCaja = " + f.Param(caja.ID));
            if (moneda != null)
                f.Y("mp.IDMoneda = " + f.Param(moneda.ID));
            if (cliente != null)
                f.Y("fa.IDCliente = " + f.Param(cliente.ID));
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<ChequeRecibidoSelectionData>(ctx, $@"SELECT mp.IDFacturaMedioPago AS ID, fa.Fecha, trim(coalesce(c.Nombre, '') || ' ' || coalesce(c.Apellido, '')) AS Cliente,
                        mp.NumeroCheque, b.Nombre AS Banco, mp.FechaVencimiento, m.Simbolo AS MonedaSimbolo, mp.Importe
                    FROM FacturaMedioPago mp JOIN Factura fa ON fa.IDFactura = mp.IDFactura
                    LEFT JOIN ArqueoCaja a ON a.IDArqueoCaja = fa.IDArqueoCaja LEFT JOIN Cliente c ON c.IDCliente = fa.IDCliente
                    LEFT JOIN Banco b ON b.IDBanco = mp.IDBanco LEFT JOIN Moneda m ON m.IDMoneda = mp.IDMoneda
                    WHERE {f.Where} ORDER BY fa.Fecha, mp.IDFacturaMedioPago", f.Parametros);
        }

        /// <summary>
        /// The issued cheques by series, number range, currency, supplier, bank, issue days (both
        /// whole), payee, amount range and state.
        /// </summary>
        public List<ChequeEmitidoSelectionData> GetChequesEmitidosByFilter(string serie, int? numeroDesde, int? numeroHasta, EntityID<Moneda> moneda, EntityID<Proveedor> proveedor,
            EntityID<Banco> banco, DateTime fechaDesde, DateTime fechaHasta, string pagueseA, int? importeDesde, int? importeHasta, EstadoChequeEmitido? estado, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            // The series must match whole, trimmed and without regard to case, unlike the text
            // filters that match any part.
            if (!string.IsNullOrWhiteSpace(serie))
                f.Y("ch.Serie = " + f.Param(serie.Trim()) + " COLLATE NOCASE");
            // The number and amount bounds include both ends.
            if (numeroDesde.HasValue)
                f.Y("ch.Numero >= " + f.Param(numeroDesde.Value));
            if (numeroHasta.HasValue)
                f.Y("ch.Numero <= " + f.Param(numeroHasta.Value));
            if (moneda != null)
                f.Y("ch.IDMoneda = " + f.Param(moneda.ID));
            if (proveedor != null)
                f.Y("ch.IDProveedor = " + f.Param(proveedor.ID));
            if (banco != null)
                f.Y("ch.IDBanco = " + f.Param(banco.ID));
            // Both issue dates are always applied, over whole days.
            f.Y("ch.FechaEmision >= " + f.Param(fechaDesde.Date)).Y("ch.FechaEmision < " + f.Param(fechaHasta.Date.AddDays(1)));
            LectorFilas.YContiene(f, "ch.PagueseA", pagueseA);
            if (importeDesde.HasValue)
                f.Y("ch.Importe >= " + f.Param(importeDesde.Value));
            if (importeHasta.HasValue)
                f.Y("ch.Importe <= " + f.Param(importeHasta.Value));
            if (estado.HasValue)
                f.Y("ch.Estado = " + f.Param(estado.Value));
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<ChequeEmitidoSelectionData>(ctx, $@"SELECT ch.IDChequeEmitido AS ID, ch.FechaPagoDiferido, ch.PagueseA, m.Codigo AS MonedaCod, ch.Importe, ch.Numero,
                        ch.Serie, b.Nombre AS BancoNombre, ch.Estado, ch.FechaEmision, ch.FechaImpresion, p.Nombre AS Proveedor, ch.IngresoManual,
                        m.Simbolo AS MonedaSimbolo, ch.IDMoneda, ch.IDBanco, ch.IDProveedor
                    FROM ChequeEmitido ch LEFT JOIN Moneda m ON m.IDMoneda = ch.IDMoneda LEFT JOIN Banco b ON b.IDBanco = ch.IDBanco
                    LEFT JOIN Proveedor p ON p.IDProveedor = ch.IDProveedor
                    WHERE {f.Where} ORDER BY ch.FechaEmision, ch.Serie, ch.Numero", f.Parametros);
        }

        /// <summary>
        /// Stores the cheques (new ones get their ID), all or none. A currency, bank or supplier
        /// not given by ID is found by the code or name the row carries (as an imported file gives
        /// them). A cheque of the same bank, series and number as another is refused.
        /// </summary>
        public void SaveChequesEmitidos(List<ChequeEmitidoSelectionData> cheques, QueryHelper queryHelper = null)
        {
            // The cheques are saved in one transaction, so an exception on any of them leaves none
            // saved.
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    foreach (var ch in cheques)
                    {
                        // An ID of 0 means no currency was picked; it is then looked up by code,
                        // symbol or name, and the row is refused when none matches.
                        if (ch.IDMoneda == 0)
                            ch.IDMoneda = IDPorTexto(ctx, "SELECT IDMoneda FROM Moneda WHERE Codigo = @t COLLATE NOCASE OR Simbolo = @t OR Nombre = @t COLLATE NOCASE", ch.MonedaCod)
                                ?? throw new BusinessException($"El cheque {ch.SerieNumero} no tiene una moneda válida ({ch.MonedaCod}).");
                        if (ch.IDBanco == 0)
                            ch.IDBanco = IDPorTexto(ctx, "SELECT IDBanco FROM Banco WHERE Nombre = @t COLLATE NOCASE OR Codigo = @t COLLATE NOCASE", ch.BancoNombre)
                                ?? throw new BusinessException($"El cheque {ch.SerieNumero} no tiene un banco válido ({ch.BancoNombre}).");
                        // A supplier is optional: only a name without an ID is looked up, and it
                        // must exist.
                        if (ch.IDProveedor == null && !string.IsNullOrWhiteSpace(ch.Proveedor))
                            ch.IDProveedor = IDPorTexto(ctx, "SELECT IDProveedor FROM Proveedor WHERE Codigo = @t COLLATE NOCASE OR Nombre = @t COLLATE NOCASE", ch.Proveedor)
                                ?? throw new BusinessException($"El cheque {ch.SerieNumero} tiene un proveedor que no existe ({ch.Proveedor}).");
                        // A missing series counts as empty, and the cheque's own row is left out
                        // so that updating it is not a repeat. Rows saved earlier in this same
                        // loop are seen too, so two cheques in the list with the same bank, series
                        // and number fail on the second.
                        var repetidos = Convert.ToInt64(ctx.Escalar(@"SELECT count(*) FROM ChequeEmitido WHERE IDBanco = @IDBanco AND coalesce(Serie, '') = coalesce(@Serie, '')
                            AND Numero = @Numero AND IDChequeEmitido <> @ID", new { ch.IDBanco, ch.Serie, ch.Numero, ch.ID }));
                        if (repetidos > 0)
                            throw new BusinessException($"Ya existe el cheque {ch.SerieNumero} del banco {ch.BancoNombre}.");
                        // The property names are those of the @ placeholders of the INSERT and the
                        // UPDATE.
                        var valores = new
                        {
                            ch.ID, ch.Serie, ch.Numero, ch.IDBanco, ch.IDMoneda, ch.Importe, ch.PagueseA, ch.IDProveedor, ch.FechaEmision, ch.FechaPagoDiferido,
                            ch.FechaImpresion, ch.Estado, ch.IngresoManual
                        };
                        // The new ID comes from last_insert_rowid in the same command and is
                        // written back into the row. The IDs resolved above and new IDs stay on
                        // the caller's objects even if a later cheque makes the transaction fail.
                        if (ch.ID == 0)
                            ch.ID = Convert.ToInt64(ctx.Escalar(@"INSERT INTO ChequeEmitido (Serie, Numero, IDBanco, IDMoneda, Importe, PagueseA, IDProveedor, FechaEmision, FechaPagoDiferido,
                                    FechaImpresion, Estado, IngresoManual)
                                VALUES (@Serie, @Numero, @IDBanco, @IDMoneda, @Importe, @PagueseA, @IDProveedor, @FechaEmision, @FechaPagoDiferido, @FechaImpresion, @Estado, @IngresoManual);
                                SELECT last_insert_rowid()", valores));
                        else if (ctx.Ejecutar(@"UPDATE ChequeEmitido SET Serie = @Serie, Numero = @Numero, IDBanco = @IDBanco, IDMoneda = @IDMoneda, Importe = @Importe, PagueseA = @PagueseA,
                                IDProveedor = @IDProveedor, FechaEmision = @FechaEmision, FechaPagoDiferido = @FechaPagoDiferido, FechaImpresion = @FechaImpresion, Estado = @Estado,
                                IngresoManual = @IngresoManual WHERE IDChequeEmitido = @ID", valores) == 0)
                            throw new EntityNotFoundException(typeof(ChequeEmitido), ch.ID);
                    }
                });
        }

        /// <summary>
        /// Sets the print date of the cheques (none of which may be printed yet) or, with a null
        /// date, marks them unprinted (all of them must be printed).
        /// </summary>
        public void SetFechaImpresionCheques(List<long> idsCheques, DateTime? fechaImpresion, QueryHelper queryHelper = null)
        {
            // All the cheques change in one transaction; one refused cheque leaves every one
            // unchanged.
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    // Distinct keeps a repeated ID from being checked a second time, which would
                    // fail as already printed.
                    foreach (var id in idsCheques.Distinct())
                    {
                        // Throws EntityNotFoundException for an ID that does not exist.
                        var cheque = LectorFilas.Leer<ChequeEmitidoSelectionData>(ctx, "SELECT IDChequeEmitido AS ID, Serie, Numero, FechaImpresion FROM ChequeEmitido WHERE IDChequeEmitido = @id", new { id })
                            .FirstOrDefault() ?? throw new EntityNotFoundException(typeof(ChequeEmitido), id);
                        if (fechaImpresion.HasValue && cheque.FechaImpresion.HasValue)
                            throw new BusinessException($"El cheque {cheque.SerieNumero} ya está impreso.");
                        if (!fechaImpresion.HasValue && !cheque.FechaImpresion.HasValue)
                            throw new BusinessException($"El cheque {cheque.SerieNumero} no está impreso.");
                        // Every cheque gets the same date, or null.
                        ctx.Ejecutar("UPDATE ChequeEmitido SET FechaImpresion = @fechaImpresion WHERE IDChequeEmitido = @id", new { fechaImpresion, id });
                    }
                });
        }

        /// <summary>
        /// Deletes the issued cheque in one statement, whatever its state, and throws
        /// EntityNotFoundException when no row was deleted.
        /// </summary>
        public void DeleteChequeEmitido(EntityID<ChequeEmitido> cheque, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                if (ctx.Ejecutar("DELETE FROM ChequeEmitido WHERE IDChequeEmitido = @id", new { id = cheque.ID }) == 0)
                    throw new EntityNotFoundException(typeof(ChequeEmitido), cheque.ID);
        }

        /// <summary>
        /// The ID of the first row that the query finds for the trimmed text; null for an empty
        /// text or no match, and the callers then throw.
        /// </summary>
        private static long? IDPorTexto(Contexto ctx, string sql, string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;
            var id = ctx.Escalar(sql, new { t = texto.Trim() });
            return id == null ? (long?)null : Convert.ToInt64(id);
        }

        #endregion
    }
}
