using System.Collections.Generic;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests
{
    public class EntitiesTests
    {
        [Fact]
        public void SKUEmpresaSelectionData_SeArmaDesdeElSKUConSusDatosDeProducto()
        {
            var codigo = new CodigoBarra { ID = 7, CodigoBarras = "7790001" };
            var sku = new SKUEmpresa
            {
                ID = 15,
                CodigoInterno = codigo,
                CodigosBarras = new TrackableCollection<CodigoBarra> { codigo, new CodigoBarra { ID = 8, CodigoBarras = "ALT-1" } },
                Calidad = new Calidad { Nombre = "Primera" },
                SKU = new SKU
                {
                    Talle = new Talle { Nombre = "M" },
                    Valores = new TrackableCollection<CategoriaProductoValor> { new CategoriaProductoValor { IDCategoria = 2, Valor = "Rojo" } },
                    Temporada = new Temporada { ID = 3, Nombre = "Invierno" },
                    Producto = new Producto
                    {
                        ID = 40,
                        Nombre = "Remera",
                        CodigoInterno = "REM",
                        ValoresCategoria = new TrackableCollection<CategoriaProductoValor> { new CategoriaProductoValor { IDCategoria = 1, Valor = "Algodón" } }
                    }
                },
                ProductoEmpresa = new ProductoEmpresa { ID = 41, IDProducto = 40, TagOn = true, Proveedor = new Proveedor { Nombre = "Textil SA" } }
            };

            var data = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(sku);

            Assert.Equal(15, data.ID);
            Assert.Equal("7790001", data.CodigoInterno);
            Assert.Equal("Primera", data.Calidad);
            Assert.Equal("M", data.Talle);
            Assert.Equal(3, data.IDTemporada);
            Assert.Equal("Remera", data.Producto);
            Assert.Equal(40, data.IDProducto);
            Assert.Equal(41, data.IDProductoEmpresa);
            Assert.Equal("Textil SA", data.Proveedor);
            Assert.True(data.TagOn);
            Assert.Equal(new[] { ("7790001", true), ("ALT-1", false) },
                         data.CodigosBarra.ConvertAll(x => (x.Item1, x.Item2)));
            Assert.Equal(15, data.GetSelectionEntityID().ID);
            Assert.Equal("Algodón", data.GetValorCategoria(1, true).Valor);
            Assert.Null(data.GetValorCategoria(2, true));
            Assert.Equal("Rojo", sku.GetValorCategoria(new CategoriaProducto { ID = 2 }).Valor);
            Assert.Equal("Algodón", sku.GetValorCategoria(new CategoriaProducto { ID = 1 }).Valor);
        }

        [Fact]
        public void SKUEmpresaSelectionData_ValorDeCategoria_SoloDatosProductoIgnoraLosDelSKU()
        {
            var data = new SKUEmpresaSelectionData
            {
                ValoresCategorias = new List<TuplaCategoriaValor>
                {
                    new TuplaCategoriaValor { IDCategoria = 1, Valor = "Algodón", ANivelProducto = true },
                    new TuplaCategoriaValor { IDCategoria = 2, Valor = "Rojo", ANivelProducto = false }
                }
            };

            Assert.Equal("Algodón", data.GetValorCategoria(1, true).Valor);
            Assert.Equal("Rojo", data.GetValorCategoria(2, false).Valor);
            Assert.Null(data.GetValorCategoria(2, true));
            Assert.Null(data.GetValorCategoria(9, false));
        }

        [Fact]
        public void RemitoLinea_DiferenciaEsLoRecibidoMenosLoEnviado()
        {
            Assert.Equal(-3, new RemitoLinea { CantidadEnviada = 10, CantidadRecibida = 7 }.Diferencia);
            Assert.Equal(0, new RemitoLinea { CantidadEnviada = 5, CantidadRecibida = 5 }.Diferencia);
        }

        [Fact]
        public void Autorizacion_NombreDeEntidadSeparaLasPalabras()
        {
            Assert.Equal("Factura Linea", Autorizacion.GetEntityDisplayName("FacturaLinea"));
            Assert.Equal("Factura", Autorizacion.GetEntityDisplayName("Factura"));
        }
    }
}

namespace MileLio.Tests
{
    public class EntitiesOMSyFacturacionTests
    {
        [Theory]
        [InlineData(true, 111, "importada")]
        [InlineData(true, 182, "importada")]
        [InlineData(false, 182, "resguardo")]
        [InlineData(false, 111, "importar")]
        public void EFacturaAction_SigueLasListasDelTablero(bool importada, int tipoCFE, string accion)
        {
            var eFactura = new EFacturaSelectionData { IsImportada = importada, FEIDDocTipoCFE = tipoCFE };

            Assert.Equal(accion, eFactura.EFacturaAction);
        }

        [Fact]
        public void SaldoDeCaja_AcumulaLosMontosEnMonedaLocal()
        {
            var movimientos = new List<VW_Movimientos_Caja>
            {
                new VW_Movimientos_Caja { Monto = 100, Cotizacion = 1 },
                new VW_Movimientos_Caja { Monto = 10, Cotizacion = 40 },
                new VW_Movimientos_Caja { Monto = -50, Cotizacion = 1 }
            };

            decimal saldo = 0;
            foreach (var movimiento in movimientos)
                saldo += movimiento.MontoConSignoMonedaLocal;

            Assert.Equal(450, saldo);
        }

        [Fact]
        public void ValeSelectionData_SeArmaDesdeElVale()
        {
            var vencimiento = new System.DateTime(2030, 1, 31);
            var vale = new Vale { ID = 5, Estado = EstadoVale.Utilizado, FechaVencimiento = vencimiento };

            var data = (ValeSelectionData)new ValeSelectionData().CreateSelectionDataFromEntity(vale);

            Assert.Equal(5, data.ID);
            Assert.True(data.Utilizado);
            Assert.False(data.Cancelado);
            Assert.Equal(vencimiento, data.Vencimiento);
        }

        [Fact]
        public void StartTrackings_EmpiezaPorLaEntidadYSigueSusNavegaciones()
        {
            var direccion = new DatosEmpresaDireccion();
            var datos = new DatosEmpresa { Contacto = new DatosEmpresaContacto() };
            datos.Direcciones.Add(direccion);

            datos.StartTrackings(x => x.Contacto, x => x.Direcciones);

            Assert.True(datos.ChangeTracker.ChangeTrackingEnabled);
            Assert.True(datos.Contacto.ChangeTracker.ChangeTrackingEnabled);
            Assert.True(direccion.ChangeTracker.ChangeTrackingEnabled);
        }

        [Fact]
        public void ClienteRetail_NombreCompletoYDireccionPrincipal()
        {
            var direccion = new Direccion { Calle = "Rivera", Numero = "1234" };
            var cliente = new ClienteFinalRetail { Nombre = "Ana", Apellido = "Torres" };
            cliente.Direcciones.Add(direccion);

            Assert.Equal("Ana Torres", cliente.FullNombre);
            Assert.Same(direccion, ((Cliente)cliente).GetDireccion());
            Assert.False(direccion.IsEmpty);
            Assert.True(new Direccion().IsEmpty);
        }

        [Fact]
        public void LogOrdenECommerce_SinEtiquetaCuandoNoTieneURL()
        {
            Assert.True(new LogOrdenECommerce { Etiqueta = " " }.NoTieneEtiqueta);
            Assert.False(new LogOrdenECommerce { Etiqueta = "https://x/etiqueta.pdf" }.NoTieneEtiqueta);
        }
    }
}
