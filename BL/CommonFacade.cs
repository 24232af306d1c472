using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using MileLio.Common.BL.Utils;
using MileLio.Commons;
using MileLio.Commons.Exceptions;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The business facade through which every screen reaches its data, kept in one SQLite
    /// database (see Schema.sql). Each area of screens adds its calls in a file
    /// CommonFacade.&lt;Area&gt;.cs.
    /// <para>
    /// An entity read by the generic calls is "full" (its columns, and each reference and list it
    /// holds with their columns only) or "empty" (its columns only); the include expressions load
    /// more on top of either. A "code" is the entity's Codigo column.
    /// </para>
    /// </summary>
    public partial class CommonFacade
    {
        private static string _ConnectionStringConfigurado;
        private static string _MainServerConnectionStringConfigurado;
        private static FacadeType _FacadeTypeConfigurado = FacadeType.MileLioManager;

        private readonly string _ConnectionString;
        private readonly string _MainServerConnectionString;

        /// <summary>
        /// Sets from the program's settings the databases of the facades made with
        /// <c>new CommonFacade()</c>: the local one and the main server's (the same one when this
        /// is not a branch's database).
        /// </summary>
        public static void Configurar(string connectionString, string mainServerConnectionString, FacadeType facadeType)
        {
            _ConnectionStringConfigurado = connectionString;
            _MainServerConnectionStringConfigurado = mainServerConnectionString;
            _FacadeTypeConfigurado = facadeType;
        }

        public CommonFacade()
            : this(_ConnectionStringConfigurado, _MainServerConnectionStringConfigurado, _FacadeTypeConfigurado)
        {
        }

        /// <summary>
        /// A facade over the database of <paramref name="connectionString"/> (for a file,
        /// "Data Source=path"); the schema is laid down when the database is empty.
        /// </summary>
        public CommonFacade(string connectionString, string mainServerConnectionString = null, FacadeType facadeType = FacadeType.MileLioManager)
        {
            _ConnectionString = connectionString;
            _MainServerConnectionString = string.IsNullOrWhiteSpace(mainServerConnectionString) ? connectionString : mainServerConnectionString;
            FacadeType = facadeType;
        }

        public FacadeType FacadeType { get; }

        /// <summary>The user of the session (see SetSesion); null before it.</summary>
        public Usuario Usuario { get; private set; }

        /// <summary>The company of the session, with its references loaded (its currency among them).</summary>
        public Empresa Empresa { get; private set; }

        /// <summary>The branch of the session, with its references loaded; null when the session has none.</summary>
        public Sucursal Sucursal { get; private set; }

        /// <summary>
        /// True when the configured database is a branch's own and not the main server's.
        /// </summary>
        public static bool EsSucursalDB()
        {
            return !string.IsNullOrWhiteSpace(_MainServerConnectionStringConfigurado)
                && !string.Equals(_MainServerConnectionStringConfigurado, _ConnectionStringConfigurado, StringComparison.OrdinalIgnoreCase);
        }

        public string GetMainServerConnectionString()
        {
            return _MainServerConnectionString;
        }

        /// <summary>A new, closed connection to this facade's database.</summary>
        public SqliteConnection GetSqlConnection()
        {
            return new SqliteConnection(_ConnectionString);
        }

        /// <summary>
        /// Sets the session that the calls act for: the user, and the company and branch with
        /// their references (the company of the branch when no company is given).
        /// </summary>
        public void SetSesion(Usuario usuario, long? idEmpresa, long? idSucursal)
        {
            Usuario = usuario;
            Sucursal = idSucursal.HasValue ? GetObjectByID<Sucursal>(idSucursal.Value) : null;
            if (idSucursal.HasValue && Sucursal == null)
                throw new BusinessException($"No existe la sucursal {idSucursal}.");
            if (!idEmpresa.HasValue && Sucursal != null)
                idEmpresa = Sucursal.Empresa?.ID;
            Empresa = idEmpresa.HasValue ? GetObjectByID<Empresa>(idEmpresa.Value) : null;
            if (idEmpresa.HasValue && Empresa == null)
                throw new BusinessException($"No existe la empresa {idEmpresa}.");
        }

        /// <summary>
        /// The context of a call: the QueryHelper's when one is given, else the one of an outer
        /// call in course on this thread, else a new one closed with it. With noTracking the
        /// entities are read anew and not kept in the QueryHelper.
        /// </summary>
        internal Contexto AbrirContexto(QueryHelper queryHelper = null, bool noTracking = false)
        {
            var entidades = new Dictionary<Tuple<string, long>, object>();
            if (queryHelper != null)
                return new Contexto(queryHelper.GetConexion(_ConnectionString), noTracking ? entidades : queryHelper.Entidades, false, queryHelper.Usuario ?? Usuario);
            var activa = Contexto.Activa(_ConnectionString);
            if (activa != null)
                return new Contexto(activa, entidades, false, Usuario);
            return new Contexto(new ConexionCompartida(_ConnectionString), entidades, true, Usuario);
        }

        private static IEnumerable<string[]> Rutas<T>(IEnumerable<Expression<Func<T, object>>> includes)
        {
            return (includes ?? Enumerable.Empty<Expression<Func<T, object>>>()).Where(i => i != null).Select(RutaInclude.Obtener).ToList();
        }

        /// <summary>
        /// The entities of T that meet the condition (SQL over T's table, values as @parameters),
        /// full or empty, with the includes loaded. For the calls of the areas.
        /// </summary>
        internal List<T> GetObjects<T>(string where, object parametros, QueryHelper queryHelper, bool vacio, bool noTracking, params Expression<Func<T, object>>[] includes)
        {
            using (var ctx = AbrirContexto(queryHelper, noTracking))
                return Cargar(ctx, ctx.Leer(typeof(T), where, parametros).Select(x => x.Item1), vacio, includes);
        }

        private static List<T> Cargar<T>(Contexto ctx, IEnumerable<object> leidos, bool vacio, Expression<Func<T, object>>[] includes)
        {
            var objetos = leidos.ToList();
            if (!vacio)
                ctx.CargarNavegacionesDirectas(objetos);
            ctx.Incluir(objetos, Rutas(includes), false);
            return objetos.Cast<T>().ToList();
        }

        private T PorID<T>(long id, QueryHelper queryHelper, bool noTracking, bool vacio, Expression<Func<T, object>>[] includes)
        {
            using (var ctx = AbrirContexto(queryHelper, noTracking))
                return Cargar(ctx, ctx.PorIDs(typeof(T), new[] { id }).Values, vacio, includes).FirstOrDefault();
        }

        private T PorCodigo<T>(string code, QueryHelper queryHelper, bool noTracking, bool vacio, Expression<Func<T, object>>[] includes)
        {
            using (var ctx = AbrirContexto(queryHelper, noTracking))
            {
                var m = ctx.MapeoDe(typeof(T));
                if (!m.Columnas.ContainsKey("Codigo"))
                    throw new ErrorDeProgramacionException($"{typeof(T).Name} no tiene Codigo.");
                var leidos = ctx.Leer(typeof(T), "[Codigo] = @codigo COLLATE NOCASE", new { codigo = code?.Trim() }).Select(x => x.Item1).Take(1);
                return Cargar(ctx, leidos, vacio, includes).FirstOrDefault();
            }
        }

        #region Generic calls

        /// <summary>The full entity with that ID, with the includes loaded; null when there is none.</summary>
        public T GetObjectByID<T>(long id, QueryHelper queryHelper = null, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return PorID(id, queryHelper, noTracking, false, includes);
        }

        /// <summary>The entity with that ID with its columns only, plus the includes; null when there is none.</summary>
        public T GetEmptyObjectByID<T>(long id, QueryHelper queryHelper = null, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return PorID(id, queryHelper, noTracking, true, includes);
        }

        public List<T> GetAllObject<T>(params Expression<Func<T, object>>[] includes)
        {
            return GetAllObject(null, false, includes);
        }

        /// <summary>Every entity of T (its subclasses included), full, with the includes loaded, in ID order.</summary>
        public List<T> GetAllObject<T>(QueryHelper queryHelper, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return GetObjects(null, null, queryHelper, false, noTracking, includes);
        }

        /// <summary>Every entity of T with its columns only, plus the includes, in ID order.</summary>
        public List<T> GetAllEmptyObject<T>(QueryHelper queryHelper = null, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return GetObjects(null, null, queryHelper, true, noTracking, includes);
        }

        /// <summary>
        /// The full entity whose Codigo is the given one (blanks around it and letter case aside);
        /// null when there is none.
        /// </summary>
        public T GetObjectByCode<T>(string code, QueryHelper queryHelper = null, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return PorCodigo(code, queryHelper, noTracking, false, includes);
        }

        public T GetEmptyObjectByCode<T>(string code, QueryHelper queryHelper = null, bool noTracking = false, params Expression<Func<T, object>>[] includes)
        {
            return PorCodigo(code, queryHelper, noTracking, true, includes);
        }

        /// <summary>Loads along each include the references and lists that are not loaded yet.</summary>
        public void LoadPropertiesIfNull<T>(T entity, QueryHelper queryHelper, params Expression<Func<T, object>>[] includes)
        {
            if (entity == null)
                return;
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Incluir(new object[] { entity }, Rutas(includes), false);
        }

        /// <summary>Reads again from the database every reference and list along each include.</summary>
        public void LoadPropertiesForced<T>(T entity, QueryHelper queryHelper, params Expression<Func<T, object>>[] includes)
        {
            if (entity == null)
                return;
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Incluir(new object[] { entity }, Rutas(includes), true);
        }

        /// <summary>Reads the entity's columns again from the database into it.</summary>
        public void Refresh<T>(T entity, QueryHelper queryHelper = null)
        {
            if (entity == null)
                return;
            using (var ctx = AbrirContexto(queryHelper))
                if (!ctx.Refrescar(entity))
                    throw new EntityNotFoundException(entity.GetType(), ctx.MapeoDe(entity.GetType()).GetClave(entity));
        }

        /// <summary>
        /// Inserts (ID 0) or updates the entity, with its new references and the lists it was read
        /// with (or all of them when it is new).
        /// </summary>
        public void SaveObject<T>(T entity, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Guardar(entity);
        }

        /// <summary>Deletes the entity with the rows of its lists.</summary>
        public void DeleteObject<T>(T entity, QueryHelper queryHelper = null)
        {
            if (entity == null)
                return;
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Borrar(entity);
        }

        #endregion

        #region SQL, date and currency

        /// <summary>
        /// Runs a statement that returns no rows; the number of rows it changed. When
        /// <paramref name="exigirFilasAfectadas"/>, changing none is an error.
        /// </summary>
        public int ExecuteNonSelectSQL(string sql, bool exigirFilasAfectadas = true, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var filas = ctx.Ejecutar(sql);
                if (exigirFilasAfectadas && filas == 0)
                    throw new BusinessException("La instrucción no modificó ningún registro.");
                return filas;
            }
        }

        public DataTable ExecuteSelectSQL(string sql, QueryHelper queryHelper)
        {
            using (var ctx = AbrirContexto(queryHelper))
            using (var cmd = ctx.Comando(sql))
            using (var reader = cmd.ExecuteReader())
            {
                var tabla = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                    tabla.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                while (reader.Read())
                {
                    var valores = new object[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                        valores[i] = reader.IsDBNull(i) ? (object)DBNull.Value : Convert.ChangeType(reader.GetValue(i), tabla.Columns[i].DataType, CultureInfo.InvariantCulture);
                    tabla.Rows.Add(valores);
                }
                return tabla;
            }
        }

        /// <summary>The date and time of the database.</summary>
        public DateTime GetFechaActual(QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return DateTime.Parse((string)ctx.Escalar("SELECT strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')"), CultureInfo.InvariantCulture);
        }

        /// <summary>The local currency: the session company's.</summary>
        public Moneda GetMonedaLocal(QueryHelper queryHelper = null)
        {
            if (Empresa == null)
                throw new ErrorDeProgramacionException("No hay empresa en la sesión para saber su moneda local.");
            return GetEmptyObjectByID<Empresa>(Empresa.ID, queryHelper, false, x => x.Moneda)?.Moneda;
        }

        #endregion

        #region Scopes

        private static readonly Type[] NivelesAmbito = { typeof(Deposito), typeof(Sucursal), typeof(Empresa), typeof(GrupoComercial) };

        /// <summary>
        /// The scopes an entity falls in, from itself up: its Deposito, Sucursal, Empresa and
        /// GrupoComercial, each found through the reference of that name (read when not loaded)
        /// or the ID&lt;Level&gt; property. A permission or parameter value given at any of them
        /// applies to the entity; the nearest one wins.
        /// </summary>
        internal List<Tuple<string, long>> Ambitos(Contexto ctx, object entidad)
        {
            var ambitos = new List<Tuple<string, long>>();
            var nivel = -1;
            var actual = entidad;
            while (actual != null && ambitos.Count <= NivelesAmbito.Length)
            {
                var m = ctx.MapeoDe(actual.GetType());
                ambitos.Add(Tuple.Create(m.Tabla, m.GetClave(actual)));
                nivel = Math.Max(nivel, Array.FindIndex(NivelesAmbito, t => t.IsInstanceOfType(actual)));
                object siguiente = null;
                for (var j = nivel + 1; j < NivelesAmbito.Length && siguiente == null; j++)
                {
                    var tipo = NivelesAmbito[j];
                    long? id = null;
                    if (m.TieneTabla && m.Navegaciones.TryGetValue(tipo.Name, out var nav) && nav.Error == null && tipo.IsAssignableFrom(nav.TipoDestino))
                    {
                        siguiente = nav.Propiedad.GetValue(actual);
                        id = Contexto.ValorFK(actual, nav);
                    }
                    else
                    {
                        var fk = Mapeo.Propiedad(actual.GetType(), "ID" + tipo.Name);
                        var valor = fk != null && Mapeo.EsEscalar(fk.PropertyType) ? fk.GetValue(actual) : null;
                        id = valor == null ? (long?)null : Convert.ToInt64(valor);
                    }
                    if (siguiente == null && id > 0)
                        siguiente = ctx.PorIDs(tipo, new[] { id.Value }).Values.FirstOrDefault();
                    if (siguiente != null)
                        nivel = j;
                }
                actual = siguiente;
            }
            return ambitos;
        }

        #endregion
    }
}
