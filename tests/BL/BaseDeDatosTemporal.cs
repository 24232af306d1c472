using System;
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

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            foreach (var archivo in new[] { Ruta, Ruta + "-journal", Ruta + "-wal", Ruta + "-shm" })
                if (File.Exists(archivo))
                    File.Delete(archivo);
        }
    }
}
