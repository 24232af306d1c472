/*
 * Builds entities in memory, with no database, and checks the flat selection data derived from
 * them. A SKUEmpresa with its product, supplier and barcodes becomes an SKUEmpresaSelectionData,
 * and category values are looked up from the SKU and from its product. EFacturaSelectionData's
 * action is derived from the import flag and CFE type.
 */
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

            // Copies IDs and names from the SKU, its product, product-company record, quality,
            // size, season and supplier into a flat object.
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
            // Barcodes keep their order, and each is paired with whether it is the SKU's internal
            // code.
            Assert.Equal(new[] { ("7790001", true), ("ALT-1", false) },
                         data.CodigosBarra.ConvertAll(x => (x.Item1, x.Item2)));
            Assert.Equal(15, data.GetSelectionEntityID().ID);
            // Asked for product-level values only, the selection data finds the product's category
            // 1 and returns null for category 2, which belongs to the SKU.
            Assert.Equal("Algodón", data.GetValorCategoria(1, true).Valor);
            Assert.Null(data.GetValorCategoria(2, true));
            // The entity's own lookup looks at both levels, finding the SKU's category 2 and the
            // product's category 1.
            Assert.Equal("Rojo", sku.GetValorCategoria(new CategoriaProducto { ID = 2 }).Valor);
            Assert.Equal("Algodón", sku.GetValorCategoria(new CategoriaProducto { ID = 1 }).Valor);
        }

        [Fact]
        public void SKUEmpresaSelectionData_ValorDeCategoria_SoloDatosProductoIgnoraLosDelSKU()
        {
            // Each value carries its level in ANivelProducto, and the boolean argument of
            // GetValorCategoria restricts the search to product-level values.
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
            // Category 2 is SKU-level, so a product-only lookup misses it. An unknown category
            // gives null either way.
            Assert.Null(data.GetValorCategoria(2, true));
            Assert.Null(data.GetValorCategoria(9, false));
        }
    }
}

namespace MileLio.Tests
{
    public class EntitiesOMSyFacturacionTests
    {
        [Theory]
        [InlineData(true, 182, "importada")]
        [InlineData(false, 182, "resguardo")]
        [InlineData(false, 111, "importar")]
        public void EFacturaAction_SigueLasListasDelTablero(bool importada, int tipoCFE, string accion)
        {
            // An imported e-invoice yields "importada" whatever its type. A non-imported one
            // yields "resguardo" for type 182 and "importar" for type 111.
            var eFactura = new EFacturaSelectionData { IsImportada = importada, FEIDDocTipoCFE = tipoCFE };

            Assert.Equal(accion, eFactura.EFacturaAction);
        }
    }
}
