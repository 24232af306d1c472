using System;
using Microsoft.Data.Sqlite;
using MileLio.Commons.Exceptions;

namespace MileLio.Common.BL
{
    /// <summary>
    /// An open SQLite connection that several contexts share, with its transaction in course and
    /// the schema of its database (applied on first open when the database is empty).
    /// </summary>
    internal class ConexionCompartida : IDisposable
    {
        private SqliteConnection _Conexion;

        public ConexionCompartida(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ErrorDeProgramacionException("No hay cadena de conexión configurada para la base de datos.");
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        public SqliteTransaction Transaccion { get; set; }

        public Esquema Esquema { get; private set; }

        public SqliteConnection Conexion
        {
            get
            {
                if (_Conexion == null)
                {
                    var conexion = new SqliteConnection(ConnectionString);
                    conexion.Open();
                    Esquema = Esquema.Obtener(conexion);
                    _Conexion = conexion;
                }
                return _Conexion;
            }
        }

        public void Dispose()
        {
            Transaccion?.Dispose();
            Transaccion = null;
            _Conexion?.Dispose();
            _Conexion = null;
        }
    }
}
