using System;
using MileLio.Common.BL;
using MileLio.Entities;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The data that the search window tests start from: a company (local currency UYU, and the
    /// dollar) with two branches, Centro and Norte, and a user in session at Centro.
    /// </summary>
    internal class BusquedasDatos
    {
        public BusquedasDatos(BaseDeDatosTemporal db)
        {
            Db = db;
            Pesos = db.Guardar(new Moneda { Codigo = "UYU", Simbolo = "$", Nombre = "Pesos" });
            Dolares = db.Guardar(new Moneda { Codigo = "USD", Simbolo = "U$S", Nombre = "Dólares" });
            Empresa = db.Guardar(new Empresa { Nombre = "E", Moneda = Pesos });
            Centro = db.Guardar(new Sucursal { Nombre = "Centro", Empresa = Empresa });
            Norte = db.Guardar(new Sucursal { Nombre = "Norte", Empresa = Empresa });
            Usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
            db.Facade.SetSesion(Usuario, null, Centro.ID);
        }

        public BaseDeDatosTemporal Db { get; }
        public CommonFacade Facade => Db.Facade;
        public Moneda Pesos { get; }
        public Moneda Dolares { get; }
        public Empresa Empresa { get; }
        public Sucursal Centro { get; }
        public Sucursal Norte { get; }
        public Usuario Usuario { get; }

        /// <summary>Runs SQL on the database, for the data that no call of these windows writes; the ID of the row it inserted.</summary>
        public long Sql(string sql, object parametros = null)
        {
            return Db.Insertar(sql, parametros);
        }

        public object Valor(string sql, object parametros = null)
        {
            return Db.Sql(sql, parametros);
        }

        /// <summary>An employee (a customer row) with its user.</summary>
        public Usuario CrearEmpleado(string nombreUsuario, string nombre, string apellido, long? idTipoEmpleado = null, Sucursal sucursal = null)
        {
            var idEmpleado = Sql("INSERT INTO Cliente (Discriminador, Nombre, Apellido, NumeroEmpleado, IDTipoEmpleado) VALUES ('Empleado', @nombre, @apellido, 7, @idTipoEmpleado)",
                new { nombre, apellido, idTipoEmpleado });
            if (sucursal != null)
                Sql("INSERT INTO SucursalEmpleadosFijos (IDCliente, IDSucursal) VALUES (@idEmpleado, @idSucursal)", new { idEmpleado, idSucursal = sucursal.ID });
            var usuario = Db.Guardar(new Usuario { NombreUsuario = nombreUsuario });
            Sql("UPDATE Usuario SET IDEmpleado = @idEmpleado WHERE IDUsuario = @id", new { idEmpleado, id = usuario.ID });
            return usuario;
        }
    }
}
