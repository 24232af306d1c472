using System;
using System.Collections.Generic;
using MileLio.Common.BL;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The data that the stock tests start from: a company with two branches (Centro and Norte),
    /// each with a warehouse and its default location, a user in session at Centro, and products
    /// with a SKU each; stock is put in through the regularisation of an inventory.
    /// </summary>
    internal class StockDatos
    {
        public StockDatos(BaseDeDatosTemporal db)
        {
            Db = db;
            Moneda = db.Guardar(new Moneda { Codigo = "UYU", Simbolo = "$" });
            Empresa = db.Guardar(new Empresa { Nombre = "E", Moneda = Moneda });
            Centro = db.Guardar(new Sucursal { Nombre = "Centro", Empresa = Empresa });
            Norte = db.Guardar(new Sucursal { Nombre = "Norte", Empresa = Empresa });
            DepCentro = CrearDeposito(Centro, "Central");
            DepNorte = CrearDeposito(Norte, "Norte");
            Usuario = db.Guardar(new Usuario { NombreUsuario = "ana" });
            db.Facade.SetSesion(Usuario, null, Centro.ID);
            Remera = CrearSKU("REM", "Remera", "7790001");
            Pantalon = CrearSKU("PAN", "Pantalón", "7790002");
        }

        public BaseDeDatosTemporal Db { get; }
        public CommonFacade Facade => Db.Facade;
        public Moneda Moneda { get; }
        public Empresa Empresa { get; }
        public Sucursal Centro { get; }
        public Sucursal Norte { get; }
        public Deposito DepCentro { get; }
        public Deposito DepNorte { get; }
        public Usuario Usuario { get; }
        public SKUEmpresa Remera { get; }
        public SKUEmpresa Pantalon { get; }

        public Deposito CrearDeposito(Sucursal sucursal, string nombre)
        {
            var deposito = Db.Guardar(new Deposito { Nombre = nombre, Sucursal = sucursal });
            deposito.UbicacionDefault = Db.Guardar(new DepositoUbicacion { Deposito = deposito });
            return Db.Guardar(deposito);
        }

        public SKUEmpresa CrearSKU(string codigo, string nombre, string codigoBarras, bool activo = true)
        {
            var producto = Db.Guardar(new Producto { CodigoInterno = codigo, Nombre = nombre });
            var productoEmpresa = Db.Guardar(new ProductoEmpresa { Producto = producto, IDEmpresa = Empresa.ID, Activo = activo });
            var barra = new CodigoBarra { CodigoBarras = codigoBarras };
            var sku = Db.Guardar(new SKUEmpresa
            {
                SKU = new SKU { Nombre = nombre + " única", Producto = producto },
                ProductoEmpresa = productoEmpresa,
                CodigosBarras = new TrackableCollection<CodigoBarra> { barra },
            });
            sku.CodigoInterno = barra;
            return Db.Guardar(sku);
        }

        /// <summary>Puts the units in the warehouse's default location, regularising an inventory.</summary>
        public void PonerStock(Deposito deposito, SKUEmpresa sku, decimal cantidad)
        {
            var inventario = Db.Guardar(new Inventario { Deposito = deposito, FechaInicio = DateTime.Now });
            Facade.RegularizarInventario(inventario.GetEntityID(),
                new List<InventarioSKUSelectionData> { new InventarioSKUSelectionData { IDSKUEmpresa = sku.ID, CantidadTeorica = 0, CantidadContada = cantidad } }, null);
        }

        public double Stock(Deposito deposito, SKUEmpresa sku)
        {
            return Facade.GetConsultaStockSKUEmpresaEnDeposito(sku, deposito.ID, true).CantDeposito;
        }

        /// <summary>A pending note from Centro to Norte with the units of each SKU.</summary>
        public Remito CrearRemito(params Tuple<SKUEmpresa, double>[] lineas)
        {
            var remito = new Remito { DepositoOrigen = DepCentro, IDDepositoOrigen = DepCentro.ID, DepositoDestino = DepNorte, Lineas = new TrackableCollection<RemitoLinea>() };
            foreach (var l in lineas)
                remito.Lineas.Add(new RemitoLinea { SKUEmpresa = l.Item1, IDSKUEmpresa = l.Item1.ID, CantidadEnviar = l.Item2 });
            Facade.SaveRemito(remito);
            return remito;
        }

        /// <summary>Runs SQL on the database, for the data that no call of these screens writes.</summary>
        public void Sql(string sql, object parametros = null)
        {
            Db.Sql(sql, parametros);
        }

        /// <summary>The highest ID of the table: that of the row inserted last.</summary>
        public long Ultimo(string tabla)
        {
            return Convert.ToInt64(Facade.ExecuteSelectSQL($"SELECT max(ID{tabla}) FROM {tabla}", null).Rows[0][0]);
        }
    }
}
