using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The search windows (src/Busquedas): each filter call takes the fields its window fills
    /// (an empty text or a null value does not filter; a text matches any part of the field,
    /// letter case aside) and returns the rows of its grid, ordered as the grid first shows them.
    /// </summary>
    public partial class CommonFacade
    {
        #region Catalogs

        public List<AreaSelectionData> GetAreasByFilters(string codigo, string nombre, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "Codigo", codigo);
            LectorFilas.YContiene(f, "Nombre", nombre);
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<AreaSelectionData>(ctx, $"SELECT IDArea AS ID, Codigo, Nombre FROM Area WHERE {f.Where} ORDER BY Nombre", f.Parametros);
        }

        /// <summary>The defects whose text holds <paramref name="falla"/>, with the name of their type.</summary>
        public List<FallaMercaderiaSelectionData> GetFallasByFilters(string falla, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "fm.Falla", falla);
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<FallaMercaderiaSelectionData>(ctx, $@"SELECT fm.IDFallaMercaderia AS ID, fm.Falla, tf.Nombre AS Tipo
                    FROM FallaMercaderia fm LEFT JOIN TipoFalla tf ON tf.IDTipoFalla = fm.IDTipoFalla
                    WHERE {f.Where} ORDER BY tf.Nombre, fm.Falla", f.Parametros);
        }

        /// <summary>The seasons whose code or name holds the text (all of them without one).</summary>
        public List<TemporadaSelectionData> GetTemporadasByFilters(string texto, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            if (!string.IsNullOrWhiteSpace(texto))
            {
                var p = f.Contiene(texto);
                f.Y($"Codigo LIKE {p} ESCAPE '\\' OR Nombre LIKE {p} ESCAPE '\\'");
            }
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<TemporadaSelectionData>(ctx, $"SELECT IDTemporada AS ID, Codigo, Nombre FROM Temporada WHERE {f.Where} ORDER BY Codigo", f.Parametros);
        }

        /// <summary>The promotions of the type whose name holds <paramref name="nombre"/>, of every company.</summary>
        public List<PromocionSelectionData> GetPromocionesByFilters(string nombre, TipoPromocionComision tipo, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "Nombre", nombre);
            f.Y("TipoPromocionComision = " + f.Param(tipo));
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<PromocionSelectionData>(ctx, $@"SELECT IDPromocion AS ID, Nombre, Descripcion, Habilitada, coalesce(IDEmpresa, 0) AS IDEmpresa, TipoPromocionComision AS Tipo
                    FROM Promocion WHERE {f.Where} ORDER BY Nombre", f.Parametros);
        }

        #endregion

        #region Suppliers

        /// <summary>
        /// The suppliers by code, name and tax number. With filtrarPorEmpresa (suppliers not shared
        /// between companies) only those of the session company and those of no company.
        /// </summary>
        public List<ProveedorSelectionData> GetProveedoresByFilters(string codigo = null, string nombre = null, string ruc = null, bool filtrarPorEmpresa = true, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "Codigo", codigo);
            LectorFilas.YContiene(f, "Nombre", nombre);
            LectorFilas.YContiene(f, "NumRegImpositivo", ruc);
            if (filtrarPorEmpresa && Empresa != null)
                f.Y("IDEmpresa IS NULL OR IDEmpresa = " + f.Param(Empresa.ID));
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<ProveedorSelectionData>(ctx, $"SELECT IDProveedor AS ID, Codigo, Nombre, NumRegImpositivo, NroContabilidad FROM Proveedor WHERE {f.Where} ORDER BY Nombre", f.Parametros);
        }

        /// <summary>Deletes a supplier that no product, purchase order or issued cheque names.</summary>
        public void DeleteProveedor(EntityID<Proveedor> proveedor, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var nombre = (string)ctx.Escalar("SELECT coalesce(Nombre, Codigo, '') FROM Proveedor WHERE IDProveedor = @id", new { id = proveedor.ID })
                    ?? throw new EntityNotFoundException(typeof(Proveedor), proveedor.ID);
                var usos = new[]
                {
                    Tuple.Create("SELECT count(*) FROM ProductoEmpresa WHERE IDProveedor = @id", "productos"),
                    Tuple.Create("SELECT count(*) FROM Orden WHERE IDProveedor = @id", "órdenes de compra"),
                    Tuple.Create("SELECT count(*) FROM ChequeEmitido WHERE IDProveedor = @id", "cheques emitidos"),
                };
                foreach (var uso in usos)
                    if (Convert.ToInt64(ctx.Escalar(uso.Item1, new { id = proveedor.ID })) > 0)
                        throw new BusinessException($"No se puede eliminar el proveedor {nombre}: tiene {uso.Item2}.");
                ctx.Ejecutar("DELETE FROM Proveedor WHERE IDProveedor = @id", new { id = proveedor.ID });
            }
        }

        #endregion

        #region Customers, sellers, users, branches

        /// <summary>
        /// The wholesale customers by code, name, phone (either of the two), tax number, company
        /// name (<paramref name="empresa"/>) and city of an address. With isActive only those not
        /// deleted; without isBlackListed the blacklisted are left out.
        /// </summary>
        public List<ClienteMayoristaSelectionData> GetClientesMayoristasByFilters(string codigo = null, string nombre = null, string telefono = null, string rucNumero = null,
            bool isActive = true, bool isBlackListed = false, QueryHelper qHelper = null, string empresa = null, string ciudad = null)
        {
            var f = new FiltroSql();
            f.Y("c.Discriminador = 'ClienteMayorista'");
            LectorFilas.YContiene(f, "c.Codigo", codigo);
            LectorFilas.YContiene(f, "c.Nombre", nombre);
            if (!string.IsNullOrWhiteSpace(telefono))
            {
                var p = f.Contiene(telefono);
                f.Y($"c.Telefono1 LIKE {p} ESCAPE '\\' OR c.Telefono2 LIKE {p} ESCAPE '\\'");
            }
            LectorFilas.YContiene(f, "c.NumeroRegistroImpositivo", rucNumero);
            LectorFilas.YContiene(f, "c.EmpresaCliente", empresa);
            if (!string.IsNullOrWhiteSpace(ciudad))
                f.Y($@"EXISTS (SELECT 1 FROM DatosEmpresaDireccion dd JOIN Direccion d ON d.IDDireccion = dd.IDDireccion
                    WHERE dd.IDDatosEmpresa = c.IDDatosEmpresa AND d.Ciudad LIKE {f.Contiene(ciudad)} ESCAPE '\')");
            f.YSi(isActive, "c.Borrado = 0");
            f.YSi(!isBlackListed, "c.ListaNegra = 0");
            using (var ctx = AbrirContexto(qHelper))
                return LectorFilas.Leer<ClienteMayoristaSelectionData>(ctx, $@"SELECT c.IDCliente AS ID, c.Codigo, c.Nombre, c.Telefono1, c.Telefono2, c.Email,
                        c.EmpresaCliente AS RazonSocial, c.NumeroRegistroImpositivo, c.Borrado, cat.Nombre AS ClasificacionClienteRetail,
                        c.DatosEnvio, c.FechaCreacion, c.CondicionesFacturacion
                    FROM Cliente c LEFT JOIN CategoriaClienteRetail cat ON cat.IDCategoriaClienteRetail = c.IDCategoriaCliente
                    WHERE {f.Where} ORDER BY c.Nombre", f.Parametros);
        }

        /// <summary>Deletes a wholesale customer by marking it Borrado (its documents keep it).</summary>
        public void DeleteClienteMayorista(EntityID<Cliente> cliente, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = LectorFilas.Leer<ClienteMayoristaSelectionData>(ctx, "SELECT IDCliente AS ID, Nombre, Borrado FROM Cliente WHERE IDCliente = @id AND Discriminador = 'ClienteMayorista'", new { id = cliente.ID })
                    .FirstOrDefault() ?? throw new EntityNotFoundException(typeof(ClienteMayorista), cliente.ID);
                if (fila.Borrado)
                    throw new BusinessException($"El cliente {fila.Nombre} ya está eliminado.");
                ctx.Ejecutar("UPDATE Cliente SET Borrado = 1 WHERE IDCliente = @id", new { id = cliente.ID });
            }
        }

        /// <summary>
        /// The users that are employees, by user name and by name or surname, of the employee
        /// type when given; when the session has a branch, only the employees of that branch. With
        /// soloActivos, users and employees not deleted.
        /// </summary>
        public List<VendedorSelectionData> GetVendedoresSucursalByFilter(string nombreUsuario, string nombreApellido, long? idTipoEmpleado, bool soloActivos, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "u.NombreUsuario", nombreUsuario);
            if (!string.IsNullOrWhiteSpace(nombreApellido))
            {
                var p = f.Contiene(nombreApellido);
                f.Y($"e.Nombre LIKE {p} ESCAPE '\\' OR e.Apellido LIKE {p} ESCAPE '\\' OR (coalesce(e.Nombre, '') || ' ' || coalesce(e.Apellido, '')) LIKE {p} ESCAPE '\\'");
            }
            if (idTipoEmpleado.HasValue)
                f.Y("e.IDTipoEmpleado = " + f.Param(idTipoEmpleado.Value));
            if (Sucursal != null)
                f.Y("EXISTS (SELECT 1 FROM SucursalEmpleadosFijos sf WHERE sf.IDCliente = e.IDCliente AND sf.IDSucursal = " + f.Param(Sucursal.ID) + ")");
            f.YSi(soloActivos, "u.Activo = 1 AND e.Borrado = 0");
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<VendedorSelectionData>(ctx, $@"SELECT u.IDUsuario AS ID, u.NombreUsuario, e.Nombre, e.Apellido, te.Nombre AS TipoEmpleado, e.NumeroEmpleado
                    FROM Usuario u JOIN Cliente e ON e.IDCliente = u.IDEmpleado
                    LEFT JOIN TipoEmpleado te ON te.IDTipoEmpleado = e.IDTipoEmpleado
                    WHERE {f.Where} ORDER BY e.Apellido, e.Nombre", f.Parametros);
        }

        /// <summary>
        /// The users by name and user name, with a role (any, or the given one) over the branch
        /// when one is given (a role of no scope, of the branch, one of its warehouses, its company
        /// or its commercial group); with soloActivos only the active ones.
        /// </summary>
        public List<UsuarioSelectionData> GetUsuariosByFilters(string nombre, string nombreUsuario, EntityID<Rol> rol = null, EntityID<Sucursal> sucursal = null, bool soloActivos = false, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            const string nombreEmpleado = "trim(coalesce(e.Nombre, '') || ' ' || coalesce(e.Apellido, ''))";
            LectorFilas.YContiene(f, nombreEmpleado, nombre);
            LectorFilas.YContiene(f, "u.NombreUsuario", nombreUsuario);
            f.YSi(soloActivos, "u.Activo = 1");
            if (rol != null || sucursal != null)
            {
                var condicion = "ur.IDUsuario = u.IDUsuario";
                if (rol != null)
                    condicion += " AND ur.IDRol = " + f.Param(rol.ID);
                if (sucursal != null)
                {
                    var s = f.Param(sucursal.ID);
                    condicion += $@" AND (ur.TipoAmbito IS NULL
                        OR (ur.TipoAmbito = 'Sucursal' AND ur.IDAmbito = {s})
                        OR (ur.TipoAmbito = 'Deposito' AND ur.IDAmbito IN (SELECT IDDeposito FROM Deposito WHERE IDSucursal = {s}))
                        OR (ur.TipoAmbito = 'Empresa' AND ur.IDAmbito = (SELECT IDEmpresa FROM Sucursal WHERE IDSucursal = {s}))
                        OR (ur.TipoAmbito = 'GrupoComercial' AND ur.IDAmbito = (SELECT e.IDGrupoComercial FROM Sucursal su JOIN Empresa e ON e.IDEmpresa = su.IDEmpresa WHERE su.IDSucursal = {s})))";
                }
                f.Y($"EXISTS (SELECT 1 FROM UsuarioRol ur WHERE {condicion})");
            }
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<UsuarioSelectionData>(ctx, $@"SELECT u.IDUsuario AS ID, u.NombreUsuario, {nombreEmpleado} AS Nombre
                    FROM Usuario u LEFT JOIN Cliente e ON e.IDCliente = u.IDEmpleado WHERE {f.Where} ORDER BY u.NombreUsuario", f.Parametros);
        }

        /// <summary>The branches by code and name, of the company when given; the deleted ones only with incluirBorradas.</summary>
        public List<SucursalSelectionData> GetSucursalesByFilters(string codigo, string nombre, EntityID<Empresa> empresa, bool incluirBorradas, QueryHelper queryHelper = null)
        {
            return SearchSucursales(codigo, nombre, empresa, null, incluirBorradas, false, queryHelper);
        }

        #endregion

        #region Products

        /// <summary>
        /// Deletes a company's product with its SKUs, their barcodes, prices and pack components,
        /// unless one of its SKUs was moved, sold, sent, ordered, bought or lent, or is part of another
        /// product's pack.
        /// </summary>
        public void DeleteProductoEmpesa(EntityID<ProductoEmpresa> productoEmpresa, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                if (ctx.Escalar("SELECT IDProductoEmpresa FROM ProductoEmpresa WHERE IDProductoEmpresa = @id", new { id = productoEmpresa.ID }) == null)
                    throw new EntityNotFoundException(typeof(ProductoEmpresa), productoEmpresa.ID);
                const string skus = "SELECT IDSKUEmpresa FROM SKUEmpresa WHERE IDProductoEmpresa = @id";
                foreach (var tabla in new[] { "MovimientoStock", "FacturaLinea", "RemitoLinea", "PedidoSKU", "OrdenSKU", "OrdenEntregaParcialSKU", "PrestamoMercaderia" })
                    if (Convert.ToInt64(ctx.Escalar($"SELECT count(*) FROM {tabla} WHERE IDSKUEmpresa IN ({skus})", new { id = productoEmpresa.ID })) > 0)
                        throw new BusinessException("No se puede eliminar el producto: sus artículos tienen movimientos.");
                if (Convert.ToInt64(ctx.Escalar($"SELECT count(*) FROM SKUEmpresaComponente WHERE IDComponente IN ({skus}) AND IDSKUEmpresa NOT IN ({skus})", new { id = productoEmpresa.ID })) > 0)
                    throw new BusinessException("No se puede eliminar el producto: sus artículos son componentes de un pack.");
                ctx.EnTransaccion(() =>
                {
                    ctx.Ejecutar($"DELETE FROM CodigoBarra WHERE IDSKUEmpresa IN ({skus})", new { id = productoEmpresa.ID });
                    ctx.Ejecutar($"DELETE FROM PrecioSKU WHERE IDSKUEmpresa IN ({skus})", new { id = productoEmpresa.ID });
                    ctx.Ejecutar($"DELETE FROM SKUEmpresaComponente WHERE IDSKUEmpresa IN ({skus})", new { id = productoEmpresa.ID });
                    ctx.Ejecutar("DELETE FROM SKUEmpresa WHERE IDProductoEmpresa = @id", new { id = productoEmpresa.ID });
                    ctx.Ejecutar("DELETE FROM ProductoEmpresa WHERE IDProductoEmpresa = @id", new { id = productoEmpresa.ID });
                });
            }
        }

        /// <summary>Makes the image the product's main one (shared by every company that sells it).</summary>
        public void SetImagenProducto(EntityID<Producto> producto, EntityID<Imagen> imagen, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                if (ctx.Escalar("SELECT IDImagen FROM Imagen WHERE IDImagen = @id", new { id = imagen.ID }) == null)
                    throw new EntityNotFoundException(typeof(Imagen), imagen.ID);
                if (ctx.Ejecutar("UPDATE Producto SET IDImagenPrincipal = @imagen WHERE IDProducto = @producto", new { imagen = imagen.ID, producto = producto.ID }) == 0)
                    throw new EntityNotFoundException(typeof(Producto), producto.ID);
            }
        }

        #endregion

        #region Import folders

        /// <summary>The import folders by number, description and state ('Abierta', 'Cerrada'; null is any), newest first.</summary>
        public List<CarpetaImportacion> GetCarpetasDeImportacionByFilter(string numeroCarpeta, string descripcion, string estado, QueryHelper queryHelper)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "NumeroCarpeta", numeroCarpeta);
            LectorFilas.YContiene(f, "Descripcion", descripcion);
            if (!string.IsNullOrWhiteSpace(estado))
                f.Y("Estado = " + f.Param(estado));
            using (var ctx = AbrirContexto(queryHelper))
                return ctx.Leer<CarpetaImportacion>(f.Where, f.Parametros).OrderByDescending(x => x.FechaApertura).ThenByDescending(x => x.ID).ToList();
        }

        /// <summary>Deletes an import folder that is open and was not passed to accounting.</summary>
        public void EliminarCarpetaImportacion(long idCarpetaImportacion, QueryHelper queryHelper)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var carpeta = ctx.Leer<CarpetaImportacion>("IDCarpetaImportacion = @id", new { id = idCarpetaImportacion }).FirstOrDefault()
                    ?? throw new EntityNotFoundException(typeof(CarpetaImportacion), idCarpetaImportacion);
                if (carpeta.Estado == "Cerrada")
                    throw new BusinessException($"La carpeta {carpeta.NumeroCarpeta} está cerrada y no se puede eliminar.");
                if (carpeta.FechaPasajeContabilidad.HasValue)
                    throw new BusinessException($"La carpeta {carpeta.NumeroCarpeta} ya se pasó a contabilidad y no se puede eliminar.");
                ctx.Ejecutar("DELETE FROM CarpetaImportacion WHERE IDCarpetaImportacion = @id", new { id = idCarpetaImportacion });
            }
        }

        /// <summary>Clears the accounting date of a folder passed to accounting, so that its entry is generated again.</summary>
        public void MarcarAsientoPendienteGeneracionCarpetaImportacion(EntityID<CarpetaImportacion> carpeta, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var c = ctx.Leer<CarpetaImportacion>("IDCarpetaImportacion = @id", new { id = carpeta.ID }).FirstOrDefault()
                    ?? throw new EntityNotFoundException(typeof(CarpetaImportacion), carpeta.ID);
                if (!c.FechaPasajeContabilidad.HasValue)
                    throw new BusinessException($"La carpeta {c.NumeroCarpeta} no se pasó a contabilidad.");
                ctx.Ejecutar("UPDATE CarpetaImportacion SET FechaPasajeContabilidad = NULL WHERE IDCarpetaImportacion = @id", new { id = carpeta.ID });
            }
        }

        #endregion
    }
}
