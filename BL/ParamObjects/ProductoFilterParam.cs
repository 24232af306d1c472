using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Model.Filters;
using MileLio.Entities;

namespace MileLio.Common.BL.ParamObjects
{
    /// <summary>
    /// The filter of the SKU searches: each field that is set narrows the result (all of them
    /// together). Texts match a part of the field, letter case aside.
    /// </summary>
    public class ProductoFilterParam
    {
        public ProductoFilterParam()
        {
            Filters = new List<CategoriaValorFilter>();
        }

        /// <summary>The SKUs with these IDs, the inactive ones too.</summary>
        public ProductoFilterParam(List<long> idsSKUsEmpresa)
            : this()
        {
            IdsSKUsEmpresa = idsSKUsEmpresa;
            IncluirInactivos = true;
        }

        /// <summary>The SKUs with one of these barcodes.</summary>
        public ProductoFilterParam(List<string> codigosBarra)
            : this()
        {
            CodigosBarraSKU = codigosBarra;
        }

        public List<long> IdsSKUsEmpresa { get; set; }

        public List<string> CodigosBarraSKU { get; set; }

        /// <summary>One of the SKU's barcodes (exactly).</summary>
        public string CodigoBarraSKU { get; set; }

        /// <summary>The product's internal code is one of these (exactly).</summary>
        public List<string> CodigosInternoProducto { get; set; }

        public long? IDProducto { get; set; }

        /// <summary>A part of the product's or the SKU's name.</summary>
        public string Nombre { get; set; }

        /// <summary>A part of the product's code, name or description, of the SKU's name or one of its barcodes.</summary>
        public string BusquedaTodosLosCampos { get; set; }

        public UnidadGestion UnidadGestion { get; set; }

        public Temporada Temporada { get; set; }

        public Talle Talle { get; set; }

        public Calidad Calidad { get; set; }

        public Proveedor Proveedor { get; set; }

        public List<CategoriaValorFilter> Filters { get; set; }

        /// <summary>Inactive products and SKUs are found too.</summary>
        public bool IncluirInactivos { get; set; }

        /// <summary>The rows carry the thumbnail of the product's image.</summary>
        public bool IncluirImagen { get; set; }

        /// <summary>No field narrows the search (IncluirInactivos and IncluirImagen do not).</summary>
        public bool IsEmpty()
        {
            return (IdsSKUsEmpresa == null || IdsSKUsEmpresa.Count == 0)
                && (CodigosBarraSKU == null || CodigosBarraSKU.Count == 0)
                && string.IsNullOrWhiteSpace(CodigoBarraSKU)
                && (CodigosInternoProducto == null || !CodigosInternoProducto.Any(x => !string.IsNullOrWhiteSpace(x)))
                && !IDProducto.HasValue
                && string.IsNullOrWhiteSpace(Nombre)
                && string.IsNullOrWhiteSpace(BusquedaTodosLosCampos)
                && UnidadGestion == null && Temporada == null && Talle == null && Calidad == null && Proveedor == null
                && (Filters == null || Filters.Count == 0);
        }
    }
}
