/*
 * Wraps one shared SQLite connection and an identity map keyed by (table, key), so that a row read
 * twice in the same map gives the same object. Rows become entities through each type's Mapeo: the
 * discriminator column picks the concrete class, and references and lists are loaded in batches of
 * at most 500 keys. Saves walk the object graph recursively inside one transaction. Deletes either
 * mark the row or cascade through owned lists, and then check that no other table still holds a
 * deleted key. The first context opened on a thread becomes the active one, so nested calls on
 * that thread share its connection and transaction. Static weak tables attach to each entity the
 * foreign keys that have no property and the keys its lists held, so this state outlives the
 * context that read the entity.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Data.Sqlite;
using MileLio.Commons.Exceptions;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// One unit of data access of a facade call: the shared connection (and its transaction) and
    /// the entities already read (an entity read twice is the same object). Reads, loads the
    /// navigations that the include paths name, saves and deletes entities by the rule of
    /// <see cref="Mapeo"/>. Get one with <c>CommonFacade.AbrirContexto(queryHelper)</c>.
    /// </summary>
    internal sealed class Contexto : IDisposable
    {
        /// <summary>
        /// Key lists are cut into blocks of this many parameters for each IN clause. For example,
        /// 1200 distinct keys are read as blocks of 500, 500 and 200.
        /// </summary>
        private const int MaxParametros = 500;
        /// <summary>
        /// A table whose mapping has a bool column of this name is only marked on delete; its row
        /// is kept.
        /// </summary>
        private const string ColumnaBorrado = "Borrado";

        /// <summary>
        /// Each thread has its own value. It holds the connection of the first context opened on
        /// the thread, and only that context clears it on Dispose.
        /// </summary>
        [ThreadStatic]
        private static ConexionCompartida _Activa;

        /// <summary>
        /// For references without a foreign-key property, this holds the value of their FK column
        /// for each object. Entries go away with the object, and a later context can still save the
        /// value.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<string, long?>> _FKsSinPropiedad = new ConditionalWeakTable<object, Dictionary<string, long?>>();
        /// <summary>
        /// For each object and list property name, this holds the keys the list is known to hold.
        /// Having an entry means the list has been read or saved.
        /// </summary>
        private static readonly ConditionalWeakTable<object, Dictionary<string, HashSet<long>>> _ListasCargadas = new ConditionalWeakTable<object, Dictionary<string, HashSet<long>>>();
        /// <summary>
        /// Maps a root type and a discriminator name to its concrete class. The cache is shared by
        /// all threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, string>, Type> _TiposConcretos = new ConcurrentDictionary<Tuple<Type, string>, Type>();

        private readonly ConexionCompartida _Compartida;
        /// <summary>
        /// Either the QueryHelper's map, shared across calls, or a fresh one for this call.
        /// </summary>
        private readonly Dictionary<Tuple<string, long>, object> _Entidades;
        /// <summary>
        /// True when this context created the shared connection and must dispose it.
        /// </summary>
        private readonly bool _Propia;
        /// <summary>
        /// True when this context set _Activa, so only its Dispose resets it.
        /// </summary>
        private readonly bool _Activadora;

        public Contexto(ConexionCompartida compartida, Dictionary<Tuple<string, long>, object> entidades, bool propia, Usuario usuario)
        {
            _Compartida = compartida;
            _Entidades = entidades;
            _Propia = propia;
            Usuario = usuario;
            // A nested context leaves the active connection as it is, so disposing the nested
            // context does not clear it.
            if (_Activa == null)
            {
                _Activa = compartida;
                _Activadora = true;
            }
        }

        /// <summary>
        /// The connection of the outermost context open on this thread for that database, so
        /// that a call made inside another one (even without a QueryHelper) shares its connection
        /// and transaction.
        /// </summary>
        public static ConexionCompartida Activa(string connectionString)
        {
            // The connection strings must match exactly. An active connection to another database
            // is not reused.
            return _Activa != null && _Activa.ConnectionString == connectionString ? _Activa : null;
        }

        public SqliteConnection Conexion => _Compartida.Conexion;

        public SqliteTransaction Transaccion => _Compartida.Transaccion;

        public Usuario Usuario { get; }

        public Esquema Esquema
        {
            get
            {
                // Reading Conexion opens the connection on first use, and opening it is what loads
                // the schema. Without this read, Esquema could still be null.
                var abierta = Conexion;
                return _Compartida.Esquema;
            }
        }

        public Mapeo MapeoDe(Type tipo)
        {
            return Esquema.MapeoDe(tipo);
        }

        public void Dispose()
        {
            // When the context is disposed, an outer context's active mark survives an inner
            // context's disposal.
            if (_Activadora)
                _Activa = null;
            // A connection borrowed from a QueryHelper or from an outer context stays open.
            // Disposing the shared connection also disposes a transaction left in course.
            if (_Propia)
                _Compartida.Dispose();
        }

        #region SQL

        /// <summary>
        /// A command in the current transaction. The parameters are the public properties of an
        /// object (or the entries of a dictionary), named @Property in the SQL.
        /// </summary>
        public SqliteCommand Comando(string sql, object parametros = null)
        {
            var cmd = Conexion.CreateCommand();
            cmd.CommandText = sql;
            // This is null when no transaction is in course, so the command then runs on its own.
            cmd.Transaction = Transaccion;
            // Dictionary keys may be given with or without "@", and both forms work. Values are
            // converted by ConversorValores.Escribir.
            if (parametros is IDictionary<string, object> dic)
            {
                foreach (var kv in dic)
                    cmd.Parameters.AddWithValue(kv.Key.StartsWith("@") ? kv.Key : "@" + kv.Key, ConversorValores.Escribir(kv.Value));
            }
            else if (parametros != null)
            {
                foreach (var p in parametros.GetType().GetProperties())
                    cmd.Parameters.AddWithValue("@" + p.Name, ConversorValores.Escribir(p.GetValue(parametros)));
            }
            return cmd;
        }

        public int Ejecutar(string sql, object parametros = null)
        {
            using (var cmd = Comando(sql, parametros))
                return cmd.ExecuteNonQuery();
        }

        public object Escalar(string sql, object parametros = null)
        {
            using (var cmd = Comando(sql, parametros))
            {
                var valor = cmd.ExecuteScalar();
                // Both a NULL value and no row at all come back as null. ComprobarSinUso relies on
                // this to test for a match.
                return valor is DBNull ? null : valor;
            }
        }

        /// <summary>
        /// Runs the action in a transaction, or inside the one in course when there is one.
        /// </summary>
        public void EnTransaccion(Action accion)
        {
            // Wraps the action as a function so that both overloads share one transaction logic.
            EnTransaccion(() =>
            {
                accion();
                return true;
            });
        }

        public T EnTransaccion<T>(Func<T> accion)
        {
            // When a transaction is already in course, the action joins it and the outer call
            // decides the commit.
            if (_Compartida.Transaccion != null)
                return accion();
            // If the action throws, Commit is never reached, and disposing the uncommitted
            // transaction rolls it back.
            using (var tx = Conexion.BeginTransaction())
            {
                _Compartida.Transaccion = tx;
                try
                {
                    var resultado = accion();
                    tx.Commit();
                    return resultado;
                }
                finally
                {
                    // Cleared in every case so that later commands are not given a finished
                    // transaction.
                    _Compartida.Transaccion = null;
                }
            }
        }

        private static string ListaParametros(IList<long> valores, Dictionary<string, object> parametros)
        {
            var nombres = new List<string>();
            for (int i = 0; i < valores.Count; i++)
            {
                nombres.Add("@__p" + i);
                parametros["@__p" + i] = valores[i];
            }
            return string.Join(", ", nombres);
        }

        private static IEnumerable<List<long>> EnBloques(IEnumerable<long> valores)
        {
            // Duplicates are removed before cutting, so a key repeated by several parents is asked
            // for only once.
            var lista = valores.Distinct().ToList();
            for (int i = 0; i < lista.Count; i += MaxParametros)
                yield return lista.Skip(i).Take(MaxParametros).ToList();
        }

        #endregion

        #region Lectura

        public List<T> Leer<T>(string where = null, object parametros = null)
        {
            return Leer(typeof(T), where, parametros).Select(x => x.Item1).Cast<T>().ToList();
        }

        /// <summary>
        /// The entities of the type's table (only those of the type and its subclasses) that meet
        /// the condition, in key order; with each, the value of <paramref name="columnaExtra"/>.
        /// </summary>
        public List<Tuple<object, object>> Leer(Type tipo, string where, object parametros, string columnaExtra = null)
        {
            var m = MapeoDe(tipo);
            // WHERE 1 = 1 lets every later condition be appended with AND.
            var sql = new StringBuilder($"SELECT * FROM [{m.Tabla}] WHERE 1 = 1");
            var todos = new Dictionary<string, object>();
            // Object properties are turned into @Name entries so that they can sit in the same
            // dictionary as the discriminator parameters.
            if (parametros is IDictionary<string, object> dic)
                foreach (var kv in dic)
                    todos[kv.Key] = kv.Value;
            else if (parametros != null)
                foreach (var p in parametros.GetType().GetProperties())
                    todos["@" + p.Name] = p.GetValue(parametros);
            // When a table holds a hierarchy and a subclass is asked for, the rows are restricted
            // to the class names that the subclass's mapping lists.
            if (m.TieneDiscriminador && tipo != m.Raiz)
            {
                var nombres = m.NombresDeClases;
                var marcas = new List<string>();
                for (int i = 0; i < nombres.Count; i++)
                {
                    marcas.Add("@__d" + i);
                    todos["@__d" + i] = nombres[i];
                }
                sql.Append($" AND [{Mapeo.ColumnaDiscriminador}] IN ({string.Join(", ", marcas)})");
            }
            // The caller's condition is put in parentheses so that an OR inside it stays within
            // the AND. For example, "IDEmpresa IS NULL OR IDEmpresa = @p" becomes "AND (IDEmpresa
            // IS NULL OR IDEmpresa = @p)".
            if (!string.IsNullOrWhiteSpace(where))
                sql.Append(" AND (").Append(where).Append(")");
            sql.Append($" ORDER BY [{m.ColumnaClave}]");

            var resultado = new List<Tuple<object, object>>();
            using (var cmd = Comando(sql.ToString(), todos))
            using (var reader = cmd.ExecuteReader())
            {
                var ordinales = Ordinales(reader);
                while (reader.Read())
                {
                    var obj = Materializar(m, reader, ordinales);
                    // The extra column is read by name without case. CargarLista uses it to learn
                    // each child's parent key.
                    var extra = columnaExtra != null ? reader.GetValue(ordinales[columnaExtra]) : null;
                    resultado.Add(Tuple.Create(obj, extra is DBNull ? null : extra));
                }
            }
            return resultado;
        }

        /// <summary>The entities of the type with those keys (those already read are not read again).</summary>
        public Dictionary<long, object> PorIDs(Type tipo, IEnumerable<long> ids)
        {
            var m = MapeoDe(tipo);
            var resultado = new Dictionary<long, object>();
            var faltan = new List<long>();
            foreach (var id in ids.Distinct())
            {
                // A cached object counts only when it is of the requested type; otherwise the key
                // is read from the database. Keys with no row are simply absent from the result.
                if (_Entidades.TryGetValue(Tuple.Create(m.Tabla, id), out var obj) && tipo.IsInstanceOfType(obj))
                    resultado[id] = obj;
                else
                    faltan.Add(id);
            }
            foreach (var bloque in EnBloques(faltan))
            {
                var parametros = new Dictionary<string, object>();
                var lista = ListaParametros(bloque, parametros);
                // The result is keyed by the key read back, so the caller looks each entity up by
                // its foreign-key value.
                foreach (var fila in Leer(tipo, $"[{m.ColumnaClave}] IN ({lista})", parametros))
                    resultado[m.GetClave(fila.Item1)] = fila.Item1;
            }
            return resultado;
        }

        private static Dictionary<string, int> Ordinales(SqliteDataReader reader)
        {
            // Names are matched without case, and when SELECT * repeats a name, its first column
            // wins.
            var ordinales = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
                if (!ordinales.ContainsKey(reader.GetName(i)))
                    ordinales[reader.GetName(i)] = i;
            return ordinales;
        }

        private object Materializar(Mapeo m, SqliteDataReader reader, Dictionary<string, int> ordinales)
        {
            var id = reader.GetInt64(ordinales[m.ColumnaClave]);
            var clave = Tuple.Create(m.Tabla, id);
            // An entity already in the map is returned as it is, so a read does not overwrite
            // changes made in memory. Refrescar is the way to reload its columns.
            if (_Entidades.TryGetValue(clave, out var existente))
                return existente;
            var tipo = m.Tipo;
            // A row whose discriminator is NULL becomes the mapped type itself.
            if (m.TieneDiscriminador && !reader.IsDBNull(ordinales[Mapeo.ColumnaDiscriminador]))
                tipo = TipoConcreto(m, reader.GetString(ordinales[Mapeo.ColumnaDiscriminador]));
            var mc = MapeoDe(tipo);
            // The second argument allows classes whose parameterless constructor is not public.
            var obj = Activator.CreateInstance(tipo, true);
            Asignar(mc, obj, id, reader, ordinales);
            // The entity is registered under the root table and its key, the same key PorIDs looks
            // up.
            _Entidades[clave] = obj;
            return obj;
        }

        private static Type TipoConcreto(Mapeo m, string nombre)
        {
            // Searches the root's assembly for a non-abstract class with that simple name that
            // derives from the root. The name must therefore match what GuardarInterno writes,
            // which is the runtime class name. An unknown name throws, and nothing is cached for
            // it.
            return _TiposConcretos.GetOrAdd(Tuple.Create(m.Raiz, nombre), k =>
                m.Raiz.Assembly.GetTypes().FirstOrDefault(t => t.Name == nombre && m.Raiz.IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new ErrorDeProgramacionException($"No hay una clase {nombre} derivada de {m.Raiz.Name}."));
        }

        private void Asignar(Mapeo m, object obj, long id, SqliteDataReader reader, Dictionary<string, int> ordinales)
        {
            // The key is set first. Only the columns present in the reader are assigned.
            m.SetClave(obj, id);
            foreach (var columna in m.Columnas)
                if (ordinales.TryGetValue(columna.Key, out var i))
                    columna.Value.SetValue(obj, ConversorValores.Leer(reader.GetValue(i), columna.Value.PropertyType));
            // References without an FK property keep their column value in the weak table; a NULL
            // in the database is stored as null.
            foreach (var nav in m.Navegaciones.Values.Where(n => !n.EsLista && n.Error == null && n.PropiedadFK == null))
                if (ordinales.TryGetValue(nav.ColumnaFK, out var i))
                    FKsSinPropiedad(obj)[nav.ColumnaFK] = reader.IsDBNull(i) ? (long?)null : reader.GetInt64(i);
        }

        /// <summary>
        /// Reads again the columns of an entity into it; false when its row no longer exists.
        /// References whose key changed are set to null.
        /// </summary>
        public bool Refrescar(object obj)
        {
            var m = MapeoDe(obj.GetType());
            var id = m.GetClave(obj);
            using (var cmd = Comando($"SELECT * FROM [{m.Tabla}] WHERE [{m.ColumnaClave}] = @id", new { id }))
            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                    return false;
                Asignar(m, obj, id, reader, Ordinales(reader));
            }
            // After the reload, a loaded reference whose target key no longer matches the FK is
            // dropped so that it can be loaded again. For example, if the loaded Deposito has key
            // 3 and the FK now reads 5, the property becomes null.
            foreach (var nav in m.Navegaciones.Values.Where(n => !n.EsLista && n.Error == null))
            {
                var destino = nav.Propiedad.GetValue(obj);
                if (destino != null && ValorFK(obj, nav) != MapeoDe(destino.GetType()).GetClave(destino))
                    nav.Propiedad.SetValue(obj, null);
            }
            // The object becomes the map's entity for its row, replacing any other copy that was
            // read before.
            _Entidades[Tuple.Create(m.Tabla, id)] = obj;
            return true;
        }

        #endregion

        #region Navegaciones

        /// <summary>
        /// Loads, along each path of property names, the references and lists that are null (or,
        /// for lists, not read yet), or all of them when <paramref name="forzar"/>.
        /// </summary>
        public void Incluir(IEnumerable<object> objetos, IEnumerable<string[]> rutas, bool forzar)
        {
            var lista = objetos.Where(o => o != null).ToList();
            foreach (var ruta in rutas)
            {
                // Every path starts again from the given objects. Each step goes on from the
                // objects that the previous step loaded.
                var nivel = lista;
                foreach (var nombre in ruta)
                {
                    // A step that reached nothing ends that path.
                    if (nivel.Count == 0)
                        break;
                    nivel = CargarNavegacion(nivel, nombre, forzar);
                }
            }
        }

        /// <summary>
        /// Loads every reference and list of the objects that the schema can load, one level deep
        /// (the loaded objects get their columns only).
        /// </summary>
        public void CargarNavegacionesDirectas(IEnumerable<object> objetos)
        {
            // Objects are grouped by runtime type because each subclass has its own mapping and
            // navigations. Navigations whose mapping records an error are skipped.
            foreach (var grupo in objetos.Where(o => o != null).GroupBy(o => o.GetType()))
                foreach (var nav in MapeoDe(grupo.Key).Navegaciones.Values.Where(n => n.Error == null).ToList())
                    CargarNavegacion(grupo.ToList(), nav.Propiedad.Name, false);
        }

        private List<object> CargarNavegacion(List<object> objetos, string nombre, bool forzar)
        {
            var siguientes = new List<object>();
            // An object reached twice is loaded once. The objects are grouped by runtime type
            // because the navigation is looked up in each type's own mapping.
            foreach (var grupo in objetos.Distinct(PorReferencia.Instancia).GroupBy(o => o.GetType()))
            {
                var m = MapeoDe(grupo.Key);
                var nav = m.Navegacion(nombre);
                var lista = grupo.ToList();
                if (nav.EsLista)
                    siguientes.AddRange(CargarLista(m, nav, lista, forzar));
                else
                    siguientes.AddRange(CargarReferencia(nav, lista, forzar));
            }
            return siguientes;
        }

        private IEnumerable<object> CargarReferencia(Navegacion nav, List<object> objetos, bool forzar)
        {
            // Only null references are loaded unless forzar is set, in which case all are read
            // again.
            var pendientes = objetos.Where(o => forzar || nav.Propiedad.GetValue(o) == null).ToList();
            var ids = pendientes.Select(o => ValorFK(o, nav)).Where(v => v.HasValue).Select(v => v.Value);
            var destinos = PorIDs(nav.TipoDestino, ids);
            foreach (var o in pendientes)
            {
                var fk = ValorFK(o, nav);
                // A foreign key with no matching row leaves the reference null.
                nav.Propiedad.SetValue(o, fk.HasValue && destinos.TryGetValue(fk.Value, out var d) ? d : null);
            }
            // Returns the targets of all given objects, including references that were already
            // loaded, so the next step of the path continues from them.
            return objetos.Select(o => nav.Propiedad.GetValue(o)).Where(v => v != null).ToList();
        }

        private IEnumerable<object> CargarLista(Mapeo m, Navegacion nav, List<object> objetos, bool forzar)
        {
            var nombre = nav.Propiedad.Name;
            // An entity that has not been inserted (key 0) has no children in the database. A list
            // that is set and already marked as loaded is kept unless forzar is set.
            var padres = objetos.Where(o => m.GetClave(o) != 0
                && (forzar || nav.Propiedad.GetValue(o) == null || !ListaCargada(o, nombre))).ToList();
            var hijos = new Dictionary<long, List<object>>();
            foreach (var bloque in EnBloques(padres.Select(m.GetClave)))
            {
                var parametros = new Dictionary<string, object>();
                var lista = ListaParametros(bloque, parametros);
                // One-to-many lists read the child rows whose FK column points at the parents, and
                // bring back that column to group the children.
                if (nav.ColumnaFKHijo != null)
                {
                    foreach (var fila in Leer(nav.TipoDestino, $"[{nav.ColumnaFKHijo}] IN ({lista})", parametros, nav.ColumnaFKHijo))
                        Agregar(hijos, Convert.ToInt64(fila.Item2), fila.Item1);
                }
                else
                {
                    // Lists through a table of pairs read the pairs in rowid order, which is the
                    // order in which GuardarInterno inserted them, and then read the children by
                    // key.
                    var pares = new List<Tuple<long, long>>();
                    var sql = $"SELECT [ID{m.Tabla}], [{nav.ColumnaHijoIntermedia}] FROM [{nav.TablaIntermedia}] WHERE [ID{m.Tabla}] IN ({lista}) ORDER BY rowid";
                    using (var cmd = Comando(sql, parametros))
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            pares.Add(Tuple.Create(reader.GetInt64(0), reader.GetInt64(1)));
                    var destinos = PorIDs(nav.TipoDestino, pares.Select(p => p.Item2));
                    // A pair whose child row no longer exists is dropped.
                    foreach (var par in pares)
                        if (destinos.TryGetValue(par.Item2, out var hijo))
                            Agregar(hijos, par.Item1, hijo);
                }
            }
            foreach (var padre in padres)
            {
                hijos.TryGetValue(m.GetClave(padre), out var suyos);
                suyos = suyos ?? new List<object>();
                // A parent with no children still gets an empty list and is marked as loaded.
                AsignarLista(padre, nav, suyos);
                // One-to-many children also get their reference back to the parent, so walking
                // from a child does not read the parent again.
                if (nav.ColumnaFKHijo != null)
                    foreach (var hijo in suyos)
                        AsignarInversa(hijo, nav.ColumnaFKHijo, padre);
            }
            return objetos.SelectMany(o => (nav.Propiedad.GetValue(o) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(x => x != null).ToList();
        }

        private static void Agregar(Dictionary<long, List<object>> hijos, long padre, object hijo)
        {
            if (!hijos.TryGetValue(padre, out var lista))
                hijos[padre] = lista = new List<object>();
            lista.Add(hijo);
        }

        private void AsignarLista(object obj, Navegacion nav, List<object> items)
        {
            var tipo = nav.Propiedad.PropertyType;
            IList lista;
            if (nav.Propiedad.CanWrite)
            {
                // A writable list property gets a new collection: a List of the target type when
                // the property type is an interface or abstract, else an instance of the
                // property's own type.
                lista = tipo.IsInterface || tipo.IsAbstract
                    ? (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(nav.TipoDestino))
                    : (IList)Activator.CreateInstance(tipo);
                foreach (var item in items)
                    lista.Add(item);
                nav.Propiedad.SetValue(obj, lista);
            }
            else if ((lista = nav.Propiedad.GetValue(obj) as IList) != null)
            {
                lista.Clear();
                foreach (var item in items)
                    lista.Add(item);
            }
            // The keys of the read items become the baseline that GuardarInterno compares against
            // when it decides which rows to unlink.
            var claves = MarcarLista(obj, nav.Propiedad.Name);
            claves.Clear();
            claves.UnionWith(items.Select(h => MapeoDe(h.GetType()).GetClave(h)));
        }

        /// <summary>Sets on a child the reference to its owner, when it has one through that column.</summary>
        private void AsignarInversa(object hijo, string columnaFK, object padre)
        {
            foreach (var inversa in MapeoDe(hijo.GetType()).Navegaciones.Values)
                if (!inversa.EsLista && inversa.Error == null && inversa.ColumnaFK == columnaFK
                    && inversa.TipoDestino.IsInstanceOfType(padre) && inversa.Propiedad.GetValue(hijo) == null)
                    inversa.Propiedad.SetValue(hijo, padre);
        }

        private static Dictionary<string, long?> FKsSinPropiedad(object obj)
        {
            // Column names are looked up without case, as they are in Ordinales.
            return _FKsSinPropiedad.GetValue(obj, o => new Dictionary<string, long?>(StringComparer.OrdinalIgnoreCase));
        }

        private static bool ListaCargada(object obj, string nombre)
        {
            // True once a load or a save has marked the list, even when it holds no keys.
            return _ListasCargadas.TryGetValue(obj, out var cargadas) && cargadas.ContainsKey(nombre);
        }

        /// <summary>
        /// Marks the list as read; gives the keys of the rows that it held when read or that were
        /// saved through it since, the only rows that a save takes out when the list lacks them
        /// (and does not put back when another save took them out).
        /// </summary>
        private static HashSet<long> MarcarLista(object obj, string nombre)
        {
            var cargadas = _ListasCargadas.GetValue(obj, o => new Dictionary<string, HashSet<long>>());
            if (!cargadas.TryGetValue(nombre, out var claves))
                cargadas[nombre] = claves = new HashSet<long>();
            return claves;
        }

        /// <summary>The key of the entity that a reference points to, as stored (null when none).</summary>
        public static long? ValorFK(object obj, Navegacion nav)
        {
            if (nav.PropiedadFK != null)
            {
                var valor = nav.PropiedadFK.GetValue(obj);
                var id = valor == null ? (long?)null : Convert.ToInt64(valor);
                // A key of 0 means no reference. For example, an IDDeposito of 0 gives null.
                return id == 0 ? null : id;
            }
            // A reference whose column was never read or set gives null.
            return FKsSinPropiedad(obj).TryGetValue(nav.ColumnaFK, out var fk) ? fk : null;
        }

        private static void SetFK(object obj, Navegacion nav, long? id)
        {
            if (nav.PropiedadFK != null)
                nav.PropiedadFK.SetValue(obj, ConversorValores.Leer(id, nav.PropiedadFK.PropertyType));
            else
                FKsSinPropiedad(obj)[nav.ColumnaFK] = id;
        }

        #endregion

        #region Escritura

        /// <summary>
        /// Inserts (key 0) or updates the entity, in one transaction with: the references that are
        /// new (inserted first), and the lists that were read or that belong to a new entity (their
        /// rows are made to be those of the list, but a row that the list never held, added
        /// since it was read, stays).
        /// </summary>
        public void Guardar(object obj)
        {
            EnTransaccion(() =>
            {
                var borrados = new List<Tuple<Mapeo, long>>();
                // The set compares objects by reference, so an object reached twice in a cyclic
                // graph is saved once.
                GuardarInterno(obj, new HashSet<object>(PorReferencia.Instancia), null, borrados);
                // Rows deleted through owned lists are checked only after every write. A failing
                // check throws inside the transaction, which undoes the whole save.
                ComprobarSinUso(borrados);
            });
        }

        private void GuardarInterno(object obj, HashSet<object> guardados, Dictionary<string, object> extras, List<Tuple<Mapeo, long>> borrados)
        {
            // An object already saved in this call returns at once, which also ends cycles.
            if (!guardados.Add(obj))
                return;
            var m = MapeoDe(obj.GetType());
            if (!m.TieneTabla)
                throw new ErrorDeProgramacionException($"No hay tabla para {obj.GetType().Name}.");
            var navs = m.Navegaciones.Values.Where(n => n.Error == null).ToList();
            // References come first: a new target (key 0) is inserted before this row so that its
            // key can go into the FK.
            foreach (var nav in navs.Where(n => !n.EsLista))
            {
                var destino = nav.Propiedad.GetValue(obj);
                if (destino == null)
                    continue;
                var md = MapeoDe(destino.GetType());
                if (md.GetClave(destino) == 0)
                    GuardarInterno(destino, guardados, null, borrados);
                SetFK(obj, nav, md.GetClave(destino));
            }

            var id = m.GetClave(obj);
            var nuevo = id == 0;
            // Auditing runs before the values are collected so that the audit columns are written
            // with the row.
            Auditar(m, obj, nuevo);
            var valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var columna in m.Columnas)
                valores[columna.Key] = columna.Value.GetValue(obj);
            // FK columns without a property take their values from the weak table.
            foreach (var nav in navs.Where(n => !n.EsLista && n.PropiedadFK == null))
                valores[nav.ColumnaFK] = ValorFK(obj, nav);
            // The runtime class name is what TipoConcreto maps back to the class when the row is
            // read.
            if (m.TieneDiscriminador)
                valores[Mapeo.ColumnaDiscriminador] = obj.GetType().Name;
            // Extras are written last and win. The parent key of a one-to-many child goes in here
            // even when the child has no property for it.
            if (extras != null)
                foreach (var extra in extras)
                    valores[extra.Key] = extra.Value;

            var columnas = valores.Keys.ToList();
            var parametros = new Dictionary<string, object>();
            // Parameters are named by position (@c0, @c1, ...) so that no column name has to be a
            // valid parameter name.
            for (int i = 0; i < columnas.Count; i++)
                parametros["@c" + i] = valores[columnas[i]];
            var insertado = nuevo;
            if (!nuevo)
            {
                parametros["@id"] = id;
                var sets = columnas.Select((c, i) => $"[{c}] = @c{i}").ToList();
                // With no columns to set, a count stands in for the update so that the check below
                // still knows whether the row exists.
                var filas = sets.Count == 0
                    ? Convert.ToInt32(Escalar($"SELECT count(*) FROM [{m.Tabla}] WHERE [{m.ColumnaClave}] = @id", parametros))
                    : Ejecutar($"UPDATE [{m.Tabla}] SET {string.Join(", ", sets)} WHERE [{m.ColumnaClave}] = @id", parametros);
                // An entity with a key but no row is inserted under that same key. For example, ID
                // 42 with no row gives an INSERT with ID 42, and insertado makes its lists save as
                // for a new entity.
                if (filas == 0)
                {
                    Ejecutar($"INSERT INTO [{m.Tabla}] ([{m.ColumnaClave}]{string.Concat(columnas.Select(c => $", [{c}]"))}) VALUES (@id{string.Concat(columnas.Select((c, i) => $", @c{i}"))})", parametros);
                    insertado = true;
                }
            }
            else
            {
                // DEFAULT VALUES covers a table that has only its key.
                Ejecutar(columnas.Count == 0
                    ? $"INSERT INTO [{m.Tabla}] DEFAULT VALUES"
                    : $"INSERT INTO [{m.Tabla}] ({string.Join(", ", columnas.Select(c => $"[{c}]"))}) VALUES ({string.Join(", ", columnas.Select((c, i) => $"@c{i}"))})", parametros);
                // The rowid of the insert is taken as the new key and written back into the
                // entity.
                id = (long)Escalar("SELECT last_insert_rowid()");
                m.SetClave(obj, id);
            }
            _Entidades[Tuple.Create(m.Tabla, id)] = obj;

            foreach (var nav in navs.Where(n => n.EsLista))
            {
                // A list of an existing row that was never read or saved is left alone, so a list
                // that was not loaded does not wipe its rows.
                if (!insertado && !ListaCargada(obj, nav.Propiedad.Name))
                    continue;
                var items = (nav.Propiedad.GetValue(obj) as IEnumerable)?.Cast<object>().Where(x => x != null).ToList();
                if (items == null)
                    continue;
                var mh = MapeoDe(nav.TipoDestino);
                if (nav.ColumnaFKHijo != null)
                {
                    var conocidas = MarcarLista(obj, nav.Propiedad.Name);
                    var guardadas = new List<long>();
                    using (var cmd = Comando($"SELECT [{mh.ColumnaClave}] FROM [{mh.Tabla}] WHERE [{nav.ColumnaFKHijo}] = @id", new { id }))
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            guardadas.Add(reader.GetInt64(0));
                    // Keys the list once knew but that no longer point at this parent were taken
                    // out by another save; those children are not attached again. For example,
                    // known {1,2,3} and stored {1,3,7} give lost {2}.
                    var perdidas = new HashSet<long>(conocidas.Except(guardadas));
                    items = items.Where(h => !perdidas.Contains(MapeoDe(h.GetType()).GetClave(h))).ToList();
                    // Each child gets the parent key in its FK property and in its back references
                    // before it is saved.
                    foreach (var hijo in items)
                    {
                        var mhijo = MapeoDe(hijo.GetType());
                        if (mhijo.Columnas.TryGetValue(nav.ColumnaFKHijo, out var propiedad))
                            propiedad.SetValue(hijo, ConversorValores.Leer(id, propiedad.PropertyType));
                        foreach (var inversa in mhijo.Navegaciones.Values.Where(n => !n.EsLista && n.Error == null && n.ColumnaFK == nav.ColumnaFKHijo))
                        {
                            SetFK(hijo, inversa, id);
                            if (inversa.TipoDestino.IsInstanceOfType(obj))
                                inversa.Propiedad.SetValue(hijo, obj);
                        }
                        GuardarInterno(hijo, guardados, new Dictionary<string, object> { [nav.ColumnaFKHijo] = id }, borrados);
                    }
                    var claves = items.Select(h => MapeoDe(h.GetType()).GetClave(h)).ToList();
                    // Rows still pointing at the parent that the list knew but now lacks are
                    // unlinked or deleted. Continuing the example, with items {1} the removed rows
                    // are {3}, and 7, added elsewhere, stays.
                    var quitados = guardadas.Where(x => !claves.Contains(x) && conocidas.Contains(x)).ToList();
                    foreach (var quitado in PorIDs(nav.TipoDestino, quitados).Values)
                        Desvincular(quitado, nav, borrados);
                    // Children saved through the list now count as known, including those that
                    // were just inserted.
                    conocidas.UnionWith(claves);
                }
                else
                {
                    // New children are inserted first so that their keys exist for the pairs.
                    foreach (var hijo in items.Where(h => MapeoDe(h.GetType()).GetClave(h) == 0))
                        GuardarInterno(hijo, guardados, null, borrados);
                    // The parent's pairs are replaced as a whole and inserted in list order, which
                    // is the order in which CargarLista reads them back.
                    Ejecutar($"DELETE FROM [{nav.TablaIntermedia}] WHERE [ID{m.Tabla}] = @id", new { id });
                    foreach (var hijo in items)
                        Ejecutar($"INSERT INTO [{nav.TablaIntermedia}] ([ID{m.Tabla}], [{nav.ColumnaHijoIntermedia}]) VALUES (@id, @hijo)",
                            new { id, hijo = MapeoDe(hijo.GetType()).GetClave(hijo) });
                }
                // Marking the list makes the next save of this entity handle it, even when the row
                // already existed.
                MarcarLista(obj, nav.Propiedad.Name);
            }
        }

        /// <summary>Fills FechaCreacion/UsrCreacion on insert and FechaModificacion/UsrModificacion on update, where the table has them.</summary>
        private void Auditar(Mapeo m, object obj, bool nuevo)
        {
            var ahora = DateTime.Now;
            if (nuevo)
            {
                // The creation date is kept when already set; only null or the default date is
                // replaced.
                if (m.Columnas.TryGetValue("FechaCreacion", out var fecha) && (fecha.GetValue(obj) == null || (fecha.GetValue(obj) as DateTime?) == default(DateTime)))
                    fecha.SetValue(obj, ahora);
                // The creating user is set only when a session user exists and the column still
                // holds 0 or null.
                if (Usuario != null && m.Columnas.TryGetValue("UsrCreacion", out var usr) && Convert.ToInt64(usr.GetValue(obj) ?? 0L) == 0)
                    usr.SetValue(obj, ConversorValores.Leer(Usuario.ID, usr.PropertyType));
            }
            else
            {
                // Modification date and user are overwritten on every update.
                if (m.Columnas.TryGetValue("FechaModificacion", out var fecha))
                    fecha.SetValue(obj, ConversorValores.Leer(ahora, fecha.PropertyType));
                if (Usuario != null && m.Columnas.TryGetValue("UsrModificacion", out var usr))
                    usr.SetValue(obj, ConversorValores.Leer(Usuario.ID, usr.PropertyType));
            }
        }

        /// <summary>
        /// Deletes the entity in one transaction. An entity with a Borrado column is only marked
        /// Borrado (its rows stay, as do the rows that point to it). Any other is deleted with the
        /// rows of its owned lists and its pairs in the tables of pairs, while the rows of its
        /// other lists lose their reference to it; a row that another table still points to (by its
        /// ID&lt;Table&gt; column) is not deleted.
        /// </summary>
        public void Borrar(object obj)
        {
            EnTransaccion(() =>
            {
                var borrados = new List<Tuple<Mapeo, long>>();
                BorrarInterno(obj, borrados);
                ComprobarSinUso(borrados);
            });
        }

        private void BorrarInterno(object obj, List<Tuple<Mapeo, long>> borrados)
        {
            var m = MapeoDe(obj.GetType());
            var id = m.GetClave(obj);
            // An entity never inserted has no row, so there is nothing to delete.
            if (id == 0)
                return;
            // A soft delete skips the lists and is not added to borrados, so it is never checked
            // for use.
            if (m.Columnas.TryGetValue(ColumnaBorrado, out var borrado) && borrado.PropertyType == typeof(bool))
            {
                Ejecutar($"UPDATE [{m.Tabla}] SET [{ColumnaBorrado}] = 1 WHERE [{m.ColumnaClave}] = @id", new { id });
                borrado.SetValue(obj, true);
                return;
            }
            foreach (var nav in m.Navegaciones.Values.Where(n => n.EsLista && n.Error == null))
            {
                if (nav.ColumnaFKHijo != null)
                {
                    // Each child of a one-to-many list is deleted when the list owns it, and
                    // otherwise loses its FK.
                    foreach (var hijo in Leer(nav.TipoDestino, $"[{nav.ColumnaFKHijo}] = @id", new { id }))
                        Desvincular(hijo.Item1, nav, borrados);
                }
                else
                {
                    Ejecutar($"DELETE FROM [{nav.TablaIntermedia}] WHERE [ID{m.Tabla}] = @id", new { id });
                }
            }
            // Children and pairs go before the row itself.
            Ejecutar($"DELETE FROM [{m.Tabla}] WHERE [{m.ColumnaClave}] = @id", new { id });
            // The deleted entity leaves the map so that a later read does not return it.
            _Entidades.Remove(Tuple.Create(m.Tabla, id));
            borrados.Add(Tuple.Create(m, id));
        }

        /// <summary>A child taken out of its owner's list: deleted when the list owns it, else left without the reference.</summary>
        private void Desvincular(object hijo, Navegacion nav, List<Tuple<Mapeo, long>> borrados)
        {
            if (nav.Propia)
            {
                BorrarInterno(hijo, borrados);
                return;
            }
            var mh = MapeoDe(hijo.GetType());
            // The link is cleared in the database and in memory, both on the FK property and on
            // the back references.
            Ejecutar($"UPDATE [{mh.Tabla}] SET [{nav.ColumnaFKHijo}] = NULL WHERE [{mh.ColumnaClave}] = @id", new { id = mh.GetClave(hijo) });
            if (mh.Columnas.TryGetValue(nav.ColumnaFKHijo, out var propiedad))
                propiedad.SetValue(hijo, ConversorValores.Leer(null, propiedad.PropertyType));
            foreach (var inversa in mh.Navegaciones.Values.Where(n => !n.EsLista && n.Error == null && n.ColumnaFK == nav.ColumnaFKHijo))
            {
                SetFK(hijo, inversa, null);
                inversa.Propiedad.SetValue(hijo, null);
            }
        }

        private void ComprobarSinUso(List<Tuple<Mapeo, long>> borrados)
        {
            foreach (var borrado in borrados)
            {
                var columna = borrado.Item1.ColumnaClave;
                // Every other table with a column named like the deleted row's key column is
                // searched. For example, if key 4 was deleted from a table whose key column is
                // IDSucursal, any other row with IDSucursal = 4 throws, and the transaction is
                // undone. Rows deleted earlier in the same call no longer count.
                foreach (var tabla in Esquema.TablasConColumna(columna).Where(t => !string.Equals(t, borrado.Item1.Tabla, StringComparison.OrdinalIgnoreCase)))
                    if (Escalar($"SELECT 1 FROM [{tabla}] WHERE [{columna}] = @id LIMIT 1", new { id = borrado.Item2 }) != null)
                        throw new BusinessException($"No se puede eliminar {borrado.Item1.Tipo.Name} {borrado.Item2}: está en uso en {tabla}.");
            }
        }

        #endregion

        /// <summary>
        /// The objects that a load or a save walks, told apart by reference: an entity equals
        /// another copy of its row, and a new one changes its ID when it is inserted.
        /// </summary>
        private sealed class PorReferencia : IEqualityComparer<object>
        {
            public static readonly PorReferencia Instancia = new PorReferencia();

            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);

            /// <summary>
            /// An identity hash keeps an entity in the same bucket when insertion changes its ID,
            /// and whatever Equals or GetHashCode the entity overrides is ignored.
            /// </summary>
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
