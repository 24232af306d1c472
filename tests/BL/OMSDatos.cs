using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Entities;
using MileLio.Entities.OMS;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The data that the web order tests stand on: a company with three branches (each with a
    /// warehouse), two articles with barcodes and the product image, a retail customer and its
    /// invoices; rows are laid down with SQL, values as @p0, @p1, ...
    /// </summary>
    internal sealed class OMSDatos
    {
        public OMSDatos(BaseDeDatosTemporal db)
        {
            Db = db;
            var empresa = db.Guardar(new Empresa { Nombre = "Empresa" });
            Centro = db.Guardar(new Sucursal { Nombre = "Centro", Empresa = empresa, UbicacionLatitud = -34.9m, UbicacionLongitud = -56.2m });
            Norte = db.Guardar(new Sucursal { Nombre = "Norte", Empresa = empresa });
            Sur = db.Guardar(new Sucursal { Nombre = "Sur", Empresa = empresa });
            DepositoCentro = Sql("INSERT INTO Deposito (Nombre, IDSucursal) VALUES ('Dep. Centro', @p0)", Centro.ID);
            DepositoNorte = Sql("INSERT INTO Deposito (Nombre, IDSucursal) VALUES ('Dep. Norte', @p0)", Norte.ID);
            DepositoSur = Sql("INSERT INTO Deposito (Nombre, IDSucursal) VALUES ('Dep. Sur', @p0)", Sur.ID);
            Imagen = Sql("INSERT INTO Imagen (Thumbnail, ImageURL) VALUES (@p0, 'http://img/remera.png')", new byte[] { 1, 2, 3 });
            Remera = Articulo("Remera", "779001", empresa.ID, Imagen);
            Gorro = Articulo("Gorro", "779002", empresa.ID, null);
            Cliente = Sql("INSERT INTO Cliente (Discriminador, Nombre, Apellido, DocumentoIdentidad, Celular, Email) VALUES ('ClienteFinalRetail', 'Ana', 'Torres', '1.234.567-8', '099', 'ana@mail')");
        }

        public BaseDeDatosTemporal Db { get; }
        public Sucursal Centro { get; }
        public Sucursal Norte { get; }
        public Sucursal Sur { get; }
        public long DepositoCentro { get; }
        public long DepositoNorte { get; }
        public long DepositoSur { get; }
        public long Imagen { get; }
        public long Remera { get; }
        public long Gorro { get; }
        public long Cliente { get; }

        private long Articulo(string nombre, string codigoBarras, long idEmpresa, long? idImagen)
        {
            var producto = Sql("INSERT INTO Producto (Nombre, CodigoInterno, IDImagenPrincipal) VALUES (@p0, @p0, @p1)", nombre, idImagen);
            var productoEmpresa = Sql("INSERT INTO ProductoEmpresa (IDProducto, IDEmpresa) VALUES (@p0, @p1)", producto, idEmpresa);
            var sku = Sql("INSERT INTO SKU (Nombre, IDProducto) VALUES (@p0, @p1)", nombre + " M", producto);
            var skuEmpresa = Sql("INSERT INTO SKUEmpresa (IDSKU, IDProductoEmpresa) VALUES (@p0, @p1)", sku, productoEmpresa);
            var codigo = Sql("INSERT INTO CodigoBarra (CodigoBarras, IDSKUEmpresa) VALUES (@p0, @p1)", codigoBarras, skuEmpresa);
            Sql("UPDATE SKUEmpresa SET IDCodigoInterno = @p0 WHERE IDSKUEmpresa = @p1", codigo, skuEmpresa);
            return skuEmpresa;
        }

        /// <summary>An invoice of the customer with one line of each article and units given.</summary>
        public long Factura(bool suspendida, params Tuple<long, double>[] lineas)
        {
            var factura = Sql("INSERT INTO Factura (IDCliente, Fecha, Suspendida) VALUES (@p0, @p1, @p2)", Cliente, DateTime.Now, suspendida);
            foreach (var l in lineas)
                Sql("INSERT INTO FacturaLinea (IDFactura, IDSKUEmpresa, Cantidad) VALUES (@p0, @p1, @p2)", factura, l.Item1, l.Item2);
            return factura;
        }

        /// <summary>A web order picked up at the branch given (none: the default one), with lines (SKU, units, origin branch).</summary>
        public OrdenWeb Orden(string numero, DateTime fecha, Sucursal retiro, long idFactura, OrderType tipo, params Tuple<long, int, Sucursal>[] lineas)
        {
            var orden = new OrdenWeb(Centro, tipo, idFactura, lineas.Length, retiro)
            {
                NroOrdenWeb = numero,
                Fecha = fecha,
                Client = Db.Facade.GetEmptyObjectByID<Cliente>(Cliente),
                Lineas = new TrackableCollection<OrdenWebLinea>(),
            };
            foreach (var l in lineas)
                orden.Lineas.Add(new OrdenWebLinea { IDSKUEmpresa = l.Item1, Cantidad = l.Item2, SucursalOrigen = l.Item3 });
            return Db.Guardar(orden);
        }

        /// <summary>A delivery note of the web order from the warehouse to the pickup branch's, in the state, carrying the units of the SKU.</summary>
        public long Remito(long idOrdenWeb, long idDepositoOrigen, long idDepositoDestino, Commons.Utils.EstadoRemito estado, long idSKU, double cantidad, bool esFinal = false)
        {
            var remito = Sql(@"INSERT INTO Remito (IDOrdenWeb, IDDepositoOrigen, IDDepositoDestino, EstadoRemito, EsFinalOrdenWeb, FechaDocumento)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", idOrdenWeb, idDepositoOrigen, idDepositoDestino, (long)estado, esFinal, DateTime.Now);
            Sql("INSERT INTO RemitoLinea (IDRemito, IDSKUEmpresa, CantidadEnviar) VALUES (@p0, @p1, @p2)", remito, idSKU, cantidad);
            return remito;
        }

        /// <summary>Runs the statement; the key of the row it inserted.</summary>
        public long Sql(string sql, params object[] valores)
        {
            return Db.Insertar(sql, Parametros(valores));
        }

        /// <summary>The first column of the first row of the query.</summary>
        public object Valor(string sql, params object[] valores)
        {
            return Db.Sql(sql, Parametros(valores));
        }

        private static Dictionary<string, object> Parametros(object[] valores)
        {
            return valores.Select((v, i) => new { v, i }).ToDictionary(x => "p" + x.i, x => x.v);
        }
    }
}
