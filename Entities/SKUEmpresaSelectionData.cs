/*
 * Flat description of a company SKU, used for grids and labels. CreateSelectionDataFromEntity
 * builds it from a SKUEmpresa and tolerates unloaded links by leaving texts null, IDs 0 and flags
 * false. Category values from the SKU and from its product go into one list, each tagged with
 * ANivelProducto, and GetValorCategoria reads them back from that list. Price, stock, currency,
 * description, ContabilizaStock, FechaInicioVenta and the available sizes and variants are not
 * filled by that method, so whoever builds the row must set them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    public class SKUEmpresaSelectionData : EntitySelectionData<SKUEmpresa>
    {
        public string CodigoInterno { get; set; }
        public string Nombre { get; set; }
        public long IDProducto { get; set; }
        public string Producto { get; set; }
        public string ProductoCodigo { get; set; }
        public long IDProductoEmpresa { get; set; }
        public long? IDCalidad { get; set; }
        public string Calidad { get; set; }
        public string Talle { get; set; }
        public long? IDTemporada { get; set; }
        public string TemporadaNombre { get; set; }
        public string Proveedor { get; set; }
        public long? IDUnidadGestion { get; set; }
        public string UnidadGestionNombre { get; set; }
        public bool EsSaldo { get; set; }
        public bool SaldoANivelProducto { get; set; }
        public bool Importado { get; set; }
        public bool TagOn { get; set; }
        public bool ProductoEmpresaALiquedar { get; set; }
        public EstadoSKU EstadoSKU { get; set; }
        public DateTime? FechaInicioVenta { get; set; }
        public decimal? Precio { get; set; }
        public long? IDImagen { get; set; }
        public string ImageURL { get; set; }
        /// <summary>
        /// Each barcode paired with a flag that is true only for the barcode whose ID matches the
        /// internal code's ID.
        /// </summary>
        public List<Tuple<string, bool>> CodigosBarra { get; set; }
        /// <summary>
        /// Holds the SKU-level values first, then the product-level ones, in the order
        /// CreateSelectionDataFromEntity builds them.
        /// </summary>
        public List<TuplaCategoriaValor> ValoresCategorias { get; set; }
        public decimal PrecioIVAInc { get; set; }
        public double StockSucursal { get; set; }
        public string Descripcion { get; set; }
        public byte[] Thumbnail { get; set; }

        /// <summary>The sizes its product is sold in, for the labels (see LoadTallesDisponiblesToSKUs).</summary>
        public string TallesDisponibles { get; set; }

        /// <summary>The variants of its product, for the labels (see LoadVariantesDisponiblesToSKUs).</summary>
        public string VariantesDisponibles { get; set; }

        /// <summary>
        /// The row's value for a category; with soloDatosProducto, only a value held at product
        /// level counts.
        /// </summary>
        public TuplaCategoriaValor GetValorCategoria(long idCategoria, bool soloDatosProducto)
        {
            // Without soloDatosProducto the first match wins, which is the SKU's own value when
            // both levels hold one, because those come first in the list. With soloDatosProducto,
            // SKU-level entries are skipped. Gives null when the list is null or nothing matches.
            return ValoresCategorias?.FirstOrDefault(x => x.IDCategoria == idCategoria && (!soloDatosProducto || x.ANivelProducto));
        }

        /// <summary>
        /// The row of a SKUEmpresa, read from its SKU, product and company product as far as they
        /// are loaded.
        /// </summary>
        public override EntitySelectionData CreateSelectionDataFromEntity(ISTEntity entity)
        {
            // Throws InvalidCastException for any entity that is not a SKUEmpresa.
            var sku = (SKUEmpresa)entity;
            // Null when SKU or its product is not loaded; every field read through it then stays
            // null or 0.
            var producto = sku.SKU?.Producto;
            var productoEmpresa = sku.ProductoEmpresa;

            // IDProducto takes the company product's IDProducto first, then the product's ID, and
            // otherwise 0. CodigosBarra and ValoresCategorias become empty lists when their
            // sources are null. With no CodigoInterno, comparing against a null ID gives false, so
            // every barcode flag is false.
            return new SKUEmpresaSelectionData
            {
                ID = sku.ID,
                IDSKU = sku.IDSKU,
                CodigoInterno = sku.CodigoInterno?.CodigoBarras,
                Nombre = sku.SKU?.Nombre,
                IDProducto = productoEmpresa?.IDProducto ?? producto?.ID ?? 0,
                Producto = producto?.Nombre,
                ProductoCodigo = producto?.CodigoInterno,
                IDProductoEmpresa = productoEmpresa?.ID ?? 0,
                IDCalidad = sku.Calidad?.ID,
                Calidad = sku.Calidad?.Nombre,
                Talle = sku.SKU?.Talle?.Nombre,
                IDTemporada = sku.SKU?.Temporada?.ID,
                TemporadaNombre = sku.SKU?.Temporada?.Nombre,
                Proveedor = productoEmpresa?.Proveedor?.Nombre,
                IDUnidadGestion = producto?.UnidadGestion?.ID,
                UnidadGestionNombre = producto?.UnidadGestion?.Nombre,
                EsSaldo = sku.EsSaldo,
                SaldoANivelProducto = productoEmpresa?.SaldoNivelProducto ?? false,
                Importado = productoEmpresa?.Importado ?? false,
                TagOn = productoEmpresa?.TagOn ?? false,
                ProductoEmpresaALiquedar = productoEmpresa?.ALiquidar ?? false,
                EstadoSKU = sku.EstadoSKU,
                IDImagen = producto?.IDImagenPrincipal,
                ImageURL = producto?.ImagenPrincipal?.ImageURL,
                Thumbnail = producto?.ImagenPrincipal?.Thumbnail,
                CodigosBarra = sku.CodigosBarras?.Select(x => Tuple.Create(x.CodigoBarras, x.ID == sku.CodigoInterno?.ID)).ToList() ?? new List<Tuple<string, bool>>(),
                ValoresCategorias = (sku.SKU?.Valores ?? Enumerable.Empty<CategoriaProductoValor>())
                    .Select(x => new TuplaCategoriaValor { IDCategoria = x.IDCategoria, Valor = x.Valor, ANivelProducto = false })
                    .Concat((producto?.ValoresCategoria ?? Enumerable.Empty<CategoriaProductoValor>())
                    .Select(x => new TuplaCategoriaValor { IDCategoria = x.IDCategoria, Valor = x.Valor, ANivelProducto = true }))
                    .ToList()
            };
        }
        public long IDSKU { get; set; }
        public string Moneda { get; set; }
        public string MonedaSimbolo { get; set; }
        public bool ContabilizaStock { get; set; }

        /// <summary>
        /// The SKU's name, as a grid column bound to the whole row shows it.
        /// </summary>
        public override string ToString()
        {
            return Nombre;
        }
    }
}
