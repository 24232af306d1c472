/*
 * Checks logins against salted PBKDF2 hashes, stores new hashes, assigns roles over a scope,
 * grants functions to roles and answers permission questions. GetUsuario reads only the stored
 * hash first and loads the full user once VerificarPassword accepts it; SetPassword writes the
 * string HashPassword builds. Both permission checks first look for a grant with no scope type,
 * which counts everywhere. Otherwise they compare each grant's (TipoAmbito, IDAmbito) pair with
 * the (table, ID) pairs that Ambitos returns for the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Users and permissions: a user holds roles (UsuarioRol), each over a scope (a Deposito,
    /// Sucursal, Empresa or GrupoComercial, or everywhere); a role grants functions
    /// (RolFuncion, FuncionesSeguridadCodes). A permission over a scope covers every entity that
    /// falls in it (see Ambitos). The password is kept as a salted PBKDF2 hash.
    /// </summary>
    public partial class CommonFacade
    {
        /// <summary>
        /// Only new hashes use this count. The count is written into the stored string and
        /// VerificarPassword reads it back from there, so changing this constant leaves existing
        /// passwords valid.
        /// </summary>
        private const int IteracionesHash = 100000;

        /// <summary>The full active user of that name and password; null when either does not match.</summary>
        public Usuario GetUsuario(string nombreUsuario, string password, QueryHelper queryHelper = null)
        {
            long id;
            using (var ctx = AbrirContexto(queryHelper))
            using (var cmd = ctx.Comando("SELECT IDUsuario, PasswordHash FROM Usuario WHERE NombreUsuario = @nombreUsuario COLLATE NOCASE AND Activo = 1", new { nombreUsuario = nombreUsuario?.Trim() }))
            using (var reader = cmd.ExecuteReader())
            {
                // An unknown or inactive name, a null hash and a wrong password all give the same
                // null. The name is trimmed and compared without case.
                if (!reader.Read() || reader.IsDBNull(1) || !VerificarPassword(password, reader.GetString(1)))
                    return null;
                id = reader.GetInt64(0);
            }
            // The ID is read inside the reader's scope, and the full user is loaded only after the
            // reader and context are disposed.
            return GetObjectByID<Usuario>(id, queryHelper);
        }

        public void SetPassword(long idUsuario, string password, QueryHelper queryHelper = null)
        {
            // Only null and "" are rejected; a password of spaces is hashed like any other.
            if (string.IsNullOrEmpty(password))
                throw new BusinessException("La contraseña no puede ser vacía.");
            // Zero rows updated means no user has that ID.
            using (var ctx = AbrirContexto(queryHelper))
                if (ctx.Ejecutar("UPDATE Usuario SET PasswordHash = @hash WHERE IDUsuario = @idUsuario", new { hash = HashPassword(password), idUsuario }) == 0)
                    throw new BusinessException($"No existe el usuario {idUsuario}.");
        }

        /// <summary>Gives the user the role over the scope entity (everywhere when it is null).</summary>
        public void AsignarRol(long idUsuario, long idRol, ISTEntity ambito, QueryHelper queryHelper = null)
        {
            // The scope is stored as the table its runtime type maps to, plus its ID. A null scope
            // stores null in both columns, which the permission checks read as everywhere. Nothing
            // here prevents a duplicate assignment.
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Ejecutar("INSERT INTO UsuarioRol (IDUsuario, IDRol, TipoAmbito, IDAmbito) VALUES (@idUsuario, @idRol, @tipo, @id)",
                    new { idUsuario, idRol, tipo = ambito == null ? null : ctx.MapeoDe(ambito.GetType()).Tabla, id = ambito?.ID });
        }

        public void AgregarFuncionRol(long idRol, string codigoFuncion, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                ctx.Ejecutar("INSERT INTO RolFuncion (IDRol, CodigoFuncion) VALUES (@idRol, @codigoFuncion)", new { idRol, codigoFuncion });
        }

        /// <summary>The functions that the user's roles grant, each with the scope of the role.</summary>
        public List<PermisoFuncionUsuario> GetPermisosUsuario(long idUsuario, QueryHelper queryHelper = null)
        {
            var permisos = new List<PermisoFuncionUsuario>();
            using (var ctx = AbrirContexto(queryHelper))
            using (var cmd = ctx.Comando(@"SELECT rf.CodigoFuncion, ur.IDRol, ur.TipoAmbito, ur.IDAmbito
                FROM UsuarioRol ur JOIN RolFuncion rf ON rf.IDRol = ur.IDRol
                WHERE ur.IDUsuario = @idUsuario ORDER BY ur.IDUsuarioRol, rf.IDRolFuncion", new { idUsuario }))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                    permisos.Add(new PermisoFuncionUsuario
                    {
                        CodigoFuncion = reader.GetString(0),
                        IDRol = reader.GetInt64(1),
                        TipoAmbito = reader.IsDBNull(2) ? null : reader.GetString(2),
                        IDAmbito = reader.IsDBNull(3) ? (long?)null : reader.GetInt64(3),
                    });
            return permisos;
        }

        /// <summary>
        /// Whether the permissions (the session's, from GetPermisosUsuario) grant the function over
        /// the entity: one of them is given everywhere or over a scope the entity falls in.
        /// </summary>
        public bool UsuarioTienePermiso(string codigoFuncion, ISTEntity entidad, List<PermisoFuncionUsuario> permisos)
        {
            // A null permission list is treated as empty, so the answer is false.
            var delCodigo = (permisos ?? new List<PermisoFuncionUsuario>()).Where(p => p.CodigoFuncion == codigoFuncion).ToList();
            if (delCodigo.Count == 0)
                return false;
            // A grant with no scope decides before the entity is looked at. Because of this order,
            // a null entity still passes when such a grant exists.
            if (delCodigo.Any(p => p.TipoAmbito == null))
                return true;
            if (entidad == null)
                return false;
            using (var ctx = AbrirContexto())
            {
                var ambitos = Ambitos(ctx, entidad);
                // A scope matches only when both the table name and the ID are equal.
                return delCodigo.Any(p => ambitos.Any(a => a.Item1 == p.TipoAmbito && a.Item2 == p.IDAmbito));
            }
        }

        /// <summary>Whether the user holds one of the roles, everywhere or over a scope the entity falls in.</summary>
        public bool UsuarioTieneAlgunoDeLosRoles(EntityID<Usuario> usuario, List<EntityID<Rol>> roles, ISTEntity entidad, QueryHelper queryHelper = null)
        {
            // Null or empty roles give false without touching the database.
            if (roles == null || roles.Count == 0)
                return false;
            var idsRoles = roles.Select(r => r.ID).ToList();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var asignados = new List<Tuple<string, long?>>();
                using (var cmd = ctx.Comando("SELECT IDRol, TipoAmbito, IDAmbito FROM UsuarioRol WHERE IDUsuario = @idUsuario", new { idUsuario = usuario.ID }))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        if (idsRoles.Contains(reader.GetInt64(0)))
                            asignados.Add(Tuple.Create(reader.IsDBNull(1) ? null : reader.GetString(1), reader.IsDBNull(2) ? (long?)null : reader.GetInt64(2)));
                // An assignment with no scope type grants everywhere, so the entity is not needed.
                if (asignados.Any(a => a.Item1 == null))
                    return true;
                if (entidad == null || asignados.Count == 0)
                    return false;
                var ambitos = Ambitos(ctx, entidad);
                return asignados.Any(a => ambitos.Any(x => x.Item1 == a.Item1 && x.Item2 == a.Item2));
            }
        }

        private static string HashPassword(string password)
        {
            // A new 16-byte random salt per call means the same password gives a different stored
            // string each time.
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            // Stored as "PBKDF2$count$salt$key", with salt and key in Base64 and a 32-byte key.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, IteracionesHash))
                return $"PBKDF2${IteracionesHash}${Convert.ToBase64String(salt)}${Convert.ToBase64String(pbkdf2.GetBytes(32))}";
        }

        private static bool VerificarPassword(string password, string guardado)
        {
            var partes = guardado.Split('$');
            // Any other format gives false instead of an exception.
            if (password == null || partes.Length != 4 || partes[0] != "PBKDF2")
                return false;
            var esperado = Convert.FromBase64String(partes[3]);
            byte[] calculado;
            // The key is derived again with the stored salt and count, at the stored key's length.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(partes[2]), int.Parse(partes[1])))
                calculado = pbkdf2.GetBytes(esperado.Length);
            // Every byte is compared without stopping early. For example, equal arrays leave 0,
            // while one differing bit anywhere makes the total nonzero and the result false.
            var diferencia = 0;
            for (var i = 0; i < esperado.Length; i++)
                diferencia |= esperado[i] ^ calculado[i];
            return diferencia == 0;
        }
    }
}
