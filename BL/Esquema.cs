using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The tables and columns of one database (per connection string). The shipped Schema.sql is
    /// applied when the database is opened with no table in it.
    /// </summary>
    internal class Esquema
    {
        /// <summary>
        /// Keyed by the full connection string, so two different strings naming the same file get
        /// separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Esquema> _Esquemas = new ConcurrentDictionary<string, Esquema>();

        private readonly Dictionary<string, HashSet<string>> _Tablas = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Entries have the form "table.column" and are matched without regard to letter case.
        /// </summary>
        private readonly HashSet<string> _NoNulas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// One Mapeo per entity type, built lazily by MapeoDe and shared by every caller of this
        /// schema.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Mapeo> _Mapeos = new ConcurrentDictionary<Type, Mapeo>();

        public static string ScriptSchema
        {
            get
            {
                using (var stream = typeof(Esquema).Assembly.GetManifestResourceStream("MileLio.Common.BL.Schema.sql"))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        public static Esquema Obtener(SqliteConnection conexion)
        {
            // ConcurrentDictionary.GetOrAdd may run the factory more than once when first calls
            // overlap, and the factory then touches the database each time.
            return _Esquemas.GetOrAdd(conexion.ConnectionString, cs =>
            {
                AplicarSiVacia(conexion);
                return Leer(conexion);
            });
        }

        private static void AplicarSiVacia(SqliteConnection conexion)
        {
            // Counting outside a transaction lets an already populated database skip the
            // transaction. The count is repeated inside the transaction before the script runs.
            if (ContarTablas(conexion, null) > 0)
                return;
            using (var tx = conexion.BeginTransaction())
            {
                if (ContarTablas(conexion, tx) == 0)
                {
                    using (var cmd = conexion.CreateCommand())
                    {
                        cmd.Transaction = tx;
                        cmd.CommandText = ScriptSchema;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
        }

        private static long ContarTablas(SqliteConnection conexion, SqliteTransaction tx)
        {
            using (var cmd = conexion.CreateCommand())
            {
                cmd.Transaction = tx;
                // This count includes internal sqlite_ tables, unlike Leer, so any table at all
                // marks the database as set up.
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
                return (long)cmd.ExecuteScalar();
            }
        }

        private static Esquema Leer(SqliteConnection conexion)
        {
            var esquema = new Esquema();
            var nombres = new List<string>();
            using (var cmd = conexion.CreateCommand())
            {
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        nombres.Add(reader.GetString(0));
            }
            foreach (var tabla in nombres)
            {
                var columnas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (var cmd = conexion.CreateCommand())
                {
                    cmd.CommandText = $"PRAGMA table_info([{tabla}])";
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                        {
                            columnas.Add(reader.GetString(1));
                            if (reader.GetInt64(3) != 0)
                                esquema._NoNulas.Add(tabla + "." + reader.GetString(1));
                        }
                }
                esquema._Tablas[tabla] = columnas;
            }
            return esquema;
        }

        public bool TieneTabla(string tabla)
        {
            return tabla != null && _Tablas.ContainsKey(tabla);
        }

        public bool TieneColumna(string tabla, string columna)
        {
            return tabla != null && _Tablas.TryGetValue(tabla, out var columnas) && columnas.Contains(columna);
        }

        public bool EsNoNula(string tabla, string columna)
        {
            return _NoNulas.Contains(tabla + "." + columna);
        }

        public IEnumerable<string> TablasConColumna(string columna)
        {
            // The query is evaluated lazily, on each enumeration.
            return _Tablas.Where(t => t.Value.Contains(columna)).Select(t => t.Key);
        }

        public Mapeo MapeoDe(Type tipo)
        {
            return _Mapeos.GetOrAdd(tipo, t => new Mapeo(t, this));
        }
    }
}
