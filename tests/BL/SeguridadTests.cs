/*
 * Tests login against a stored password hash and permission checks made through roles assigned at
 * a scope. Each test builds its own BaseDeDatosTemporal inside a using block and saves its
 * entities with Guardar. Setup then goes through the facade: SetPassword before GetUsuario, and
 * AgregarFuncionRol plus AsignarRol before GetPermisosUsuario. The list that GetPermisosUsuario
 * returns is what UsuarioTienePermiso checks against.
 */
using System.Collections.Generic;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>Login with a hashed password, and permissions and roles over scopes.</summary>
    public class SeguridadTests
    {
        [Fact]
        public void GetUsuario_valida_la_contrasena_guardada_como_hash()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                // Before SetPassword runs, the user has no password, so any login attempt must
                // return null.
                Assert.Null(db.Facade.GetUsuario("ana", "secreta"));

                db.Facade.SetPassword(usuario.ID, "secreta");

                // The name is padded and upper-case, so the lookup is expected to trim the name
                // and ignore its case.
                Assert.Equal(usuario.ID, db.Facade.GetUsuario(" ANA ", "secreta").ID);
                Assert.Null(db.Facade.GetUsuario("ana", "otra"));
                Assert.Null(db.Facade.GetUsuario("nadie", "secreta"));
                // Reads the raw PasswordHash column with SQL, so the check covers what is actually
                // stored rather than what the facade returns.
                var guardado = (string)db.Facade.ExecuteSelectSQL("SELECT PasswordHash FROM Usuario", null).Rows[0][0];
                Assert.DoesNotContain("secreta", guardado);
                // An empty password is rejected, and so is an ID with no matching user.
                Assert.Throws<BusinessException>(() => db.Facade.SetPassword(usuario.ID, ""));
                Assert.Throws<BusinessException>(() => db.Facade.SetPassword(999, "x"));
            }
        }

        [Fact]
        public void Un_usuario_inactivo_no_inicia_sesion()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                db.Facade.SetPassword(usuario.ID, "secreta");
                // Clears Activo directly in the table after a valid password is set, so the
                // inactive flag is the only reason the login below fails.
                db.Sql("UPDATE Usuario SET Activo = 0 WHERE IDUsuario = @id", new { id = usuario.ID });

                Assert.Null(db.Facade.GetUsuario("ana", "secreta"));
            }
        }

        [Fact]
        public void Un_permiso_sobre_la_empresa_alcanza_a_sus_sucursales_y_depositos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var empresa = db.Guardar(new Empresa { Nombre = "E" });
                var sucursal = db.Guardar(new Sucursal { Nombre = "S", Empresa = empresa });
                var deposito = db.Guardar(new Deposito { Nombre = "D", Sucursal = sucursal });
                var ajena = db.Guardar(new Sucursal { Nombre = "Ajena", Empresa = db.Guardar(new Empresa()) });
                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                var auditor = db.Guardar(new Rol());
                db.Facade.AgregarFuncionRol(auditor.ID, FuncionesSeguridadCodes.AUDIT_REMITO);
                // The role is granted with the company as its scope, not a branch or a warehouse.
                db.Facade.AsignarRol(usuario.ID, auditor.ID, empresa);

                // The permissions are read once here; each check below receives this list as an
                // argument.
                var permisos = db.Facade.GetPermisosUsuario(usuario.ID);

                // GetEmptyObjectByID returns a Deposito that is not fully loaded, yet the check
                // must still walk from the warehouse through its branch to the company.
                var depositoSinCargar = db.Facade.GetEmptyObjectByID<Deposito>(deposito.ID);
                Assert.True(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.AUDIT_REMITO, depositoSinCargar, permisos));
                Assert.True(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.AUDIT_REMITO, sucursal, permisos));
                // A branch of another company is outside the scope, a function the role lacks is
                // denied, and an empty permission list denies everything.
                Assert.False(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.AUDIT_REMITO, ajena, permisos));
                Assert.False(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.VER_COSTOS, sucursal, permisos));
                Assert.False(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.AUDIT_REMITO, sucursal, new List<MileLio.Common.BL.Model.PermisoFuncionUsuario>()));
            }
        }

        [Fact]
        public void Un_rol_en_todas_partes_alcanza_a_cualquier_entidad()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var usuario = db.Guardar(new Usuario { NombreUsuario = "admin" });
                var rol = db.Guardar(new Rol());
                db.Facade.AgregarFuncionRol(rol.ID, FuncionesSeguridadCodes.VER_COSTOS);
                // A null scope assigns the role everywhere, so the check with a null entity below
                // passes.
                db.Facade.AsignarRol(usuario.ID, rol.ID, null);

                Assert.True(db.Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.VER_COSTOS, null, db.Facade.GetPermisosUsuario(usuario.ID)));
            }
        }

        [Fact]
        public void UsuarioTieneAlgunoDeLosRoles_mira_los_roles_y_su_ambito()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var empresa = db.Guardar(new Empresa());
                var sucursal = db.Guardar(new Sucursal { Empresa = empresa });
                var otra = db.Guardar(new Sucursal { Empresa = empresa });
                var usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
                var encargado = db.Guardar(new Rol());
                var cajero = db.Guardar(new Rol());
                db.Facade.AsignarRol(usuario.ID, encargado.ID, sucursal);
                // The list mixes the assigned role with an unrelated one; one match is enough.
                var roles = new List<EntityID<Rol>> { encargado.GetEntityID(), db.Guardar(new Rol()).GetEntityID() };

                Assert.True(db.Facade.UsuarioTieneAlgunoDeLosRoles(usuario.GetEntityID(), roles, sucursal));
                // Another branch of the same company fails, so a branch-scoped role does not reach
                // sibling branches.
                Assert.False(db.Facade.UsuarioTieneAlgunoDeLosRoles(usuario.GetEntityID(), roles, otra));
                // A role the user was never given and an empty role list both yield false.
                Assert.False(db.Facade.UsuarioTieneAlgunoDeLosRoles(usuario.GetEntityID(), new List<EntityID<Rol>> { cajero.GetEntityID() }, sucursal));
                Assert.False(db.Facade.UsuarioTieneAlgunoDeLosRoles(usuario.GetEntityID(), new List<EntityID<Rol>>(), sucursal));
            }
        }
    }
}
