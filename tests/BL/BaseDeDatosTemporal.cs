using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Data.Sqlite;
using MileLio.Common.BL;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// A facade over a new SQLite database file, laid down from the shipped schema on first use;
    /// the file is deleted on Dispose.
    /// </summary>
    public sealed class BaseDeDatosTemporal : IDisposable
    {
        public BaseDeDatosTemporal()
        {
            Ruta = Path.Combine(Path.GetTempPath(), "milelio-test-" + Guid.NewGuid().ToString("N") + ".db");
            ConnectionString = "Data Source=" + Ruta;
            Facade = new CommonFacade(ConnectionString);
        }

        public string Ruta { get; }

        public string ConnectionString { get; }

        public CommonFacade Facade { get; }

        /// <summary>Saves the entity through the facade and returns it, with its ID.</summary>
        public T Guardar<T>(T entidad)
        {
            Facade.SaveObject(entidad);
            return entidad;
        }

        /// <summary>
        /// Runs SQL on the database, for the data that no call writes (parameters: the properties
        /// of an object, or a dictionary); the first column of its first row, null when none.
        /// </summary>
        public object Sql(string sql, object parametros = null)
        {
            var valores = parametros as IDictionary<string, object>
                ?? parametros?.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parametros))
                ?? new Dictionary<string, object>();
            using (var cn = new SqliteConnection(ConnectionString))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    foreach (var v in valores)
                        cmd.Parameters.AddWithValue("@" + v.Key, v.Value ?? DBNull.Value);
                    var valor = cmd.ExecuteScalar();
                    return valor is DBNull ? null : valor;
                }
            }
        }

        /// <summary>Runs an INSERT as Sql does; the ID of the row it inserted.</summary>
        public long Insertar(string sql, object parametros = null)
        {
            return Convert.ToInt64(Sql(sql + "; SELECT last_insert_rowid();", parametros));
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            foreach (var archivo in new[] { Ruta, Ruta + "-journal", Ruta + "-wal", Ruta + "-shm" })
                if (File.Exists(archivo))
                    File.Delete(archivo);
        }
    }
}
