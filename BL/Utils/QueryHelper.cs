using System;
using System.Collections.Generic;
using MileLio.Entities;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// The context that a screen passes to its facade calls: one connection that they share and
    /// the entities already read through it, so that reading an entity again gives the same object
    /// (calls made with noTracking read fresh ones). The connection is the facade's unless
    /// SetMainServerContext binds it to the main server.
    /// </summary>
    public class QueryHelper : IDisposable
    {
        private ConexionCompartida _Conexion;
        private string _ConnectionString;

        internal Dictionary<Tuple<string, long>, object> Entidades { get; private set; } = new Dictionary<Tuple<string, long>, object>();

        internal Usuario Usuario { get; private set; }

        /// <summary>
        /// Binds this context to the main server's database, acting for the given user.
        /// </summary>
        public void SetMainServerContext(string connectionString, Usuario usuario)
        {
            CerrarConexion();
            _ConnectionString = connectionString;
            Usuario = usuario;
            ReCreateContext();
        }

        /// <summary>
        /// Forgets the entities read so far, so that the next calls read them from the database.
        /// </summary>
        public void ReCreateContext()
        {
            Entidades = new Dictionary<Tuple<string, long>, object>();
        }

        internal ConexionCompartida GetConexion(string connectionStringFacade)
        {
            if (_ConnectionString == null)
                _ConnectionString = connectionStringFacade;
            if (_Conexion == null)
                _Conexion = new ConexionCompartida(_ConnectionString);
            return _Conexion;
        }

        private void CerrarConexion()
        {
            _Conexion?.Dispose();
            _Conexion = null;
        }

        public void Dispose()
        {
            CerrarConexion();
            ReCreateContext();
        }
    }
}
