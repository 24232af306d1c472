/*
 * Checks the simple catalog searches of the facade and their delete rules, each test on its own
 * temporary database. Rows come from Guardar or, for other columns and tables, from raw SQL
 * through BusquedasDatos. StockDatos supplies products with stock for the product test. The
 * assertions pin down how text filters match (partial, case-insensitive, accented text as typed),
 * the order of each list, and which deletes are refused, which remove rows and which only mark
 * them.
 */
using System;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The plain search windows: areas, faults, seasons, promotions, suppliers, wholesale
    /// customers, sellers, company products and import folders, and the user and branch lookups
    /// of the register and authorization windows.
    /// </summary>
    public class BusquedasCatalogosTests
    {
        [Fact]
        public void Buscar_areas_fallas_y_temporadas_por_su_texto()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var f = db.Facade;
                var ventas = db.Guardar(new Area { Codigo = "VEN", Nombre = "Ventas" });
                var deposito = db.Guardar(new Area { Codigo = "DEP", Nombre = "Depósito" });
                var costura = db.Guardar(new TipoFalla { Nombre = "Costura" });
                db.Guardar(new FallaMercaderia { Falla = "Descosido", TipoFalla = costura });
                db.Guardar(new FallaMercaderia { Falla = "Mancha" });
                var verano = db.Guardar(new Temporada { Codigo = "V25", Nombre = "Verano" });
                var invierno = db.Guardar(new Temporada { Codigo = "I25", Nombre = "Invierno" });

                // The first filter matches VEN or Ventas. Depósito has neither, so only Ventas
                // comes back.
                Assert.Equal(new[] { ventas.ID }, f.GetAreasByFilters("ve", null).Select(x => x.ID));
                // The second filter matches inside the accented name.
                Assert.Equal(new[] { deposito.ID }, f.GetAreasByFilters(null, "pós").Select(x => x.ID));
                // With no filters, every area comes back, ordered by name.
                Assert.Equal(new[] { "Depósito", "Ventas" }, f.GetAreasByFilters(null, null).Select(x => x.Nombre));

                var fallas = f.GetFallasByFilters("desco");
                // The fault's type comes back by its name.
                Assert.Equal(new[] { ("Descosido", "Costura") }, fallas.Select(x => (x.Falla, x.Tipo)));
                // Null returns both faults, including the one with no type.
                Assert.Equal(2, f.GetFallasByFilters(null).Count);

                // Invierno comes before Verano, the reverse of the order in which they were saved.
                Assert.Equal(new[] { invierno.ID, verano.ID }, f.GetTemporadasByFilters(null).Select(x => x.ID));
                Assert.Equal(new[] { ("V25", "Verano") }, f.GetTemporadasByFilters("vera").Select(x => (x.Codigo, x.Nombre)));
            }
        }

        [Fact]
        public void Buscar_promociones_por_nombre_y_tipo_con_su_empresa()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var f = db.Facade;
                db.Guardar(new Promocion { Nombre = "2x1 remeras", Descripcion = "Lleve dos", Habilitada = true, Empresa = d.Empresa });
                db.Guardar(new Promocion { Nombre = "Liquidación" });
                // Inserted directly so that this promotion has TipoPromocionComision 1.
                d.Sql("INSERT INTO Promocion (Nombre, TipoPromocionComision) VALUES ('2x1 de otro tipo', 1)");

                // The name matches case-insensitively. The default type filters out the type-1
                // row, so only one 2x1 promotion matches.
                var promo = f.GetPromocionesByFilters("2X1", default(TipoPromocionComision)).Single();
                Assert.Equal(("2x1 remeras", "Lleve dos", true, d.Empresa.ID), (promo.Nombre, promo.Descripcion, promo.Habilitada, promo.IDEmpresa));
                // Without a name, only the default-type rows come back: "2x1 remeras" and
                // "Liquidación".
                Assert.Equal(2, f.GetPromocionesByFilters(null, default(TipoPromocionComision)).Count);
            }
        }

        [Fact]
        public void Buscar_proveedores_de_la_empresa_y_borrar_solo_los_que_no_se_usan()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var f = db.Facade;
                var textil = db.Guardar(new Proveedor { Codigo = "P1", Nombre = "Textil SA", NumRegImpositivo = "2100" });
                var ajeno = db.Guardar(new Proveedor { Codigo = "P2", Nombre = "Textil Norte", NumRegImpositivo = "3100" });
                var otraEmpresa = db.Guardar(new Empresa { Nombre = "Otra" });
                // Moves ajeno to another company so the company filter can tell the two suppliers
                // apart.
                d.Sql("UPDATE Proveedor SET IDEmpresa = @e WHERE IDProveedor = @id", new { e = otraEmpresa.ID, id = ajeno.ID });

                // With the company filter on, the other company's supplier drops out.
                Assert.Equal(new[] { textil.ID }, f.GetProveedoresByFilters(null, "textil", null, true).Select(x => x.ID));
                Assert.Equal(2, f.GetProveedoresByFilters(null, "textil", null, false).Count);
                // The tax number matches partially: 31 finds 3100.
                Assert.Equal(new[] { ajeno.ID }, f.GetProveedoresByFilters(ruc: "31", filtrarPorEmpresa: false).Select(x => x.ID));
                Assert.Equal(new[] { ("P1", "2100") }, f.GetProveedoresByFilters("p1").Select(x => (x.Codigo, x.NumRegImpositivo)));

                // An order that references textil, which puts it in use.
                d.Sql("INSERT INTO Orden (IDProveedor) VALUES (@id)", new { id = textil.ID });
                Assert.Throws<BusinessException>(() => f.DeleteProveedor(textil.GetEntityID()));
                // An unused supplier is removed for good. Later searches miss it, and a second
                // delete finds no row.
                f.DeleteProveedor(ajeno.GetEntityID());
                Assert.Equal(new[] { textil.ID }, f.GetProveedoresByFilters(filtrarPorEmpresa: false).Select(x => x.ID));
                Assert.Throws<EntityNotFoundException>(() => f.DeleteProveedor(ajeno.GetEntityID()));
            }
        }

        [Fact]
        public void Buscar_clientes_mayoristas_y_borrarlos_los_marca_borrados()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var f = db.Facade;
                // Company data, an address link and a category are set up in SQL so the joined
                // columns can be checked: city, category name and company name.
                var idDatos = d.Sql("INSERT INTO DatosEmpresa DEFAULT VALUES");
                var idDireccion = d.Sql("INSERT INTO Direccion (Ciudad) VALUES ('Salto')");
                d.Sql("INSERT INTO DatosEmpresaDireccion (IDDatosEmpresa, IDDireccion) VALUES (@idDatos, @idDireccion)", new { idDatos, idDireccion });
                var cat = d.Sql("INSERT INTO CategoriaClienteRetail (Nombre) VALUES ('Oro')");
                var tienda = d.Sql(@"INSERT INTO Cliente (Discriminador, Codigo, Nombre, Telefono2, EmpresaCliente, NumeroRegistroImpositivo, IDCategoriaCliente, IDDatosEmpresa)
                    VALUES ('ClienteMayorista', 'C1', 'Tienda Sur', '099 123', 'Sur SRL', '2155', @cat, @idDatos)", new { cat, idDatos });
                var moroso = d.Sql("INSERT INTO Cliente (Discriminador, Codigo, Nombre, ListaNegra) VALUES ('ClienteMayorista', 'C2', 'Moroso', 1)");
                // A customer of another type whose name also contains "tienda". It shows that the
                // wholesale search leaves such rows out.
                d.Sql("INSERT INTO Cliente (Discriminador, Codigo, Nombre) VALUES ('Empleado', 'C3', 'Tienda Empleado')");

                // Code, name and phone all match partially. The phone is found in Telefono2.
                Assert.Equal(new[] { tienda }, f.GetClientesMayoristasByFilters("c", "tienda", "123").Select(x => x.ID));
                Assert.Equal(new[] { tienda }, f.GetClientesMayoristasByFilters(rucNumero: "215").Select(x => x.ID));
                Assert.Equal(new[] { tienda }, f.GetClientesMayoristasByFilters(empresa: "sur").Select(x => x.ID));
                Assert.Equal(new[] { tienda }, f.GetClientesMayoristasByFilters(ciudad: "salt").Select(x => x.ID));
                // By default the blacklisted customer is left out.
                Assert.Equal(new[] { tienda }, f.GetClientesMayoristasByFilters().Select(x => x.ID));
                // With isBlackListed true both come back, Moroso before Tienda Sur.
                Assert.Equal(new[] { moroso, tienda }, f.GetClientesMayoristasByFilters(isBlackListed: true).Select(x => x.ID));
                var fila = f.GetClientesMayoristasByFilters("C1").Single();
                // EmpresaCliente comes back as RazonSocial, and the category by its name.
                Assert.Equal(("Sur SRL", "Oro", false), (fila.RazonSocial, fila.ClasificacionClienteRetail, fila.Borrado));

                // Delete only marks the customer. The default search then hides it, isActive false
                // shows it with Borrado set, and a second delete is refused.
                f.DeleteClienteMayorista(new EntityID<Cliente>(tienda));
                Assert.Empty(f.GetClientesMayoristasByFilters("C1"));
                Assert.True(f.GetClientesMayoristasByFilters("C1", isActive: false).Single().Borrado);
                Assert.Throws<BusinessException>(() => f.DeleteClienteMayorista(new EntityID<Cliente>(tienda)));
            }
        }

        [Fact]
        public void Buscar_vendedores_de_la_sucursal_por_usuario_nombre_y_tipo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var f = db.Facade;
                var vendedor = db.Guardar(new TipoEmpleado { Nombre = "Vendedor" });
                // Lía and Juan work in Centro, Juan with no employee type. Pepe is in Norte.
                var lia = d.CrearEmpleado("lia", "Lía", "Gómez", vendedor.ID, d.Centro);
                var juan = d.CrearEmpleado("juan", "Juan", "Pérez", null, d.Centro);
                d.CrearEmpleado("pepe", "Pepe", "Gómez", vendedor.ID, d.Norte);

                // Only the Centro employees come back, even though no branch is passed.
                Assert.Equal(new[] { lia.ID, juan.ID }, f.GetVendedoresSucursalByFilter(null, null, null, true).Select(x => x.ID));
                // The name filter matches across first and last name.
                Assert.Equal(new[] { lia.ID }, f.GetVendedoresSucursalByFilter(null, "lía gó", vendedor.ID, true).Select(x => x.ID));
                // An empty name is taken as no filter.
                Assert.Equal(new[] { juan.ID }, f.GetVendedoresSucursalByFilter("JU", "", null, true).Select(x => x.ID));
                var fila = f.GetVendedoresSucursalByFilter("lia", null, null, true).Single();
                Assert.Equal(("lia", "Lía", "Gómez", "Vendedor", 7L), (fila.NombreUsuario, fila.Nombre, fila.Apellido, fila.TipoEmpleado, fila.NumeroEmpleado));

                d.Sql("UPDATE Usuario SET Activo = 0 WHERE IDUsuario = @id", new { id = juan.ID });
                // With the last argument true, the inactive user is dropped. False brings juan
                // back, and the Norte employee is still left out.
                Assert.Equal(new[] { lia.ID }, f.GetVendedoresSucursalByFilter(null, null, null, true).Select(x => x.ID));
                Assert.Equal(2, f.GetVendedoresSucursalByFilter(null, null, null, false).Count);
            }
        }

        [Fact]
        public void Buscar_usuarios_por_codigo_y_por_su_rol_en_la_sucursal_y_sucursales_sin_borradas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var f = db.Facade;
                var rol = db.Guardar(new Rol());
                var deCentro = db.Guardar(new Usuario { NombreUsuario = "marta" });
                var deEmpresa = db.Guardar(new Usuario { NombreUsuario = "martin" });
                var deNorte = db.Guardar(new Usuario { NombreUsuario = "mario" });
                // Each user gets the same role at a different level: one branch, the company, and
                // the other branch.
                f.AsignarRol(deCentro.ID, rol.ID, d.Centro);
                f.AsignarRol(deEmpresa.ID, rol.ID, d.Empresa);
                f.AsignarRol(deNorte.ID, rol.ID, d.Norte);
                d.Sql("UPDATE Usuario SET Activo = 0 WHERE IDUsuario = @id", new { id = deEmpresa.ID });

                // Partial username match, ordered by name, inactive users included.
                Assert.Equal(new[] { "mario", "marta", "martin" }, f.GetUsuariosByFilters(null, "mar").Select(x => x.NombreUsuario));
                // Filtering by role and Centro also returns the user whose role is at the company
                // level, since Centro belongs to that company. Norte's user is left out.
                Assert.Equal(new[] { deCentro.ID, deEmpresa.ID }, f.GetUsuariosByFilters(null, null, rol.GetEntityID(), d.Centro.GetEntityID()).Select(x => x.ID).OrderBy(x => x));
                // The last argument true drops the inactive company-level user.
                Assert.Equal(new[] { deCentro.ID }, f.GetUsuariosByFilters(null, "mar", null, d.Centro.GetEntityID(), true).Select(x => x.ID));

                d.Sql("UPDATE Sucursal SET Borrado = 1 WHERE IDSucursal = @id", new { id = d.Norte.ID });
                // The branch search leaves out the deleted branch unless the last argument is
                // true.
                Assert.Equal(new[] { "Centro" }, f.GetSucursalesByFilters(null, null, null, false).Select(x => x.Nombre));
                Assert.Equal(new[] { "Centro", "Norte" }, f.GetSucursalesByFilters(null, null, d.Empresa.GetEntityID(), true).Select(x => x.Nombre));
                Assert.Equal(new[] { "Norte" }, f.GetSucursalesByFilters(null, "nor", null, true).Select(x => x.Nombre));
            }
        }

        [Fact]
        public void Buscar_usuarios_por_el_nombre_de_su_empleado()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new BusquedasDatos(db);
                var lia = d.CrearEmpleado("lia", "Lía", "Gómez");
                d.CrearEmpleado("juan", "Juan", "Pérez");

                // The first filter also matches the employee's full name, and the row's Nombre is
                // that full name.
                var fila = db.Facade.GetUsuariosByFilters("lía gó", null, null, null, true).Single();
                Assert.Equal((lia.ID, "Lía Gómez"), (fila.ID, fila.Nombre));
            }
        }

        [Fact]
        public void Borrar_producto_de_la_empresa_solo_sin_movimientos_y_cambiar_su_imagen()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                // Loads each SKU with its company product and takes the product.
                var remera = f.GetEmptyObjectByID<SKUEmpresa>(d.Remera.ID, null, false, x => x.ProductoEmpresa).ProductoEmpresa;
                var pantalon = f.GetEmptyObjectByID<SKUEmpresa>(d.Pantalon.ID, null, false, x => x.ProductoEmpresa).ProductoEmpresa;
                d.PonerStock(d.DepCentro, d.Remera, 2);

                // The shirt has stock, so its product cannot be deleted.
                Assert.Throws<BusinessException>(() => f.DeleteProductoEmpesa(remera.GetEntityID()));
                // Deleting the product with no movements removes the product, its SKU and the
                // barcode row checked below.
                f.DeleteProductoEmpesa(pantalon.GetEntityID());
                Assert.Null(f.GetObjectByID<ProductoEmpresa>(pantalon.ID));
                Assert.Null(f.GetObjectByID<SKUEmpresa>(d.Pantalon.ID));
                Assert.Equal(0L, Convert.ToInt64(f.ExecuteSelectSQL("SELECT count(*) FROM CodigoBarra WHERE CodigoBarras = '7790002'", null).Rows[0][0]));

                var imagen = db.Guardar(new Imagen { Img = new byte[] { 1, 2 } });
                // Sets the product's main image. An unknown image ID is not found.
                f.SetImagenProducto(new EntityID<Producto>(remera.IDProducto), imagen.GetEntityID());
                Assert.Equal(imagen.ID, f.GetObjectByID<Producto>(remera.IDProducto).IDImagenPrincipal);
                Assert.Throws<EntityNotFoundException>(() => f.SetImagenProducto(new EntityID<Producto>(remera.IDProducto), new EntityID<Imagen>(999)));
            }
        }

        [Fact]
        public void Carpetas_de_importacion_se_buscan_por_numero_descripcion_y_estado_y_solo_se_eliminan_abiertas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var f = db.Facade;
                var abierta = db.Guardar(new CarpetaImportacion { NumeroCarpeta = "IMP-1", Descripcion = "Telas China", Estado = "Abierta", FechaApertura = DateTime.Today });
                var cerrada = db.Guardar(new CarpetaImportacion { NumeroCarpeta = "IMP-2", Descripcion = "Botones", Estado = "Cerrada", FechaApertura = DateTime.Today.AddDays(-9) });
                var pasada = db.Guardar(new CarpetaImportacion { NumeroCarpeta = "IMP-3", Descripcion = "Telas India", Estado = "Abierta", FechaApertura = DateTime.Today.AddDays(-3), FechaPasajeContabilidad = DateTime.Today });

                // Newest FechaApertura first.
                Assert.Equal(new[] { abierta.ID, pasada.ID, cerrada.ID }, f.GetCarpetasDeImportacionByFilter(null, null, null, null).Select(x => x.ID));
                // Description and state filters applied together.
                Assert.Equal(new[] { abierta.ID, pasada.ID }, f.GetCarpetasDeImportacionByFilter(null, "telas", "Abierta", null).Select(x => x.ID));
                Assert.Equal(new[] { cerrada.ID }, f.GetCarpetasDeImportacionByFilter("imp-2", null, null, null).Select(x => x.ID));

                // Only open folders with no accounting date can be deleted, so the closed folder
                // and the passed folder are both refused.
                Assert.Throws<BusinessException>(() => f.EliminarCarpetaImportacion(cerrada.ID, null));
                Assert.Throws<BusinessException>(() => f.EliminarCarpetaImportacion(pasada.ID, null));
                // Marking pending clears the accounting date. A second mark is then refused, and
                // the folder can be deleted.
                f.MarcarAsientoPendienteGeneracionCarpetaImportacion(pasada.GetEntityID());
                Assert.Null(f.GetObjectByID<CarpetaImportacion>(pasada.ID).FechaPasajeContabilidad);
                Assert.Throws<BusinessException>(() => f.MarcarAsientoPendienteGeneracionCarpetaImportacion(pasada.GetEntityID()));
                f.EliminarCarpetaImportacion(pasada.ID, null);
                f.EliminarCarpetaImportacion(abierta.ID, null);
                Assert.Equal(new[] { cerrada.ID }, f.GetCarpetasDeImportacionByFilter(null, null, null, null).Select(x => x.ID));
            }
        }
    }
}
