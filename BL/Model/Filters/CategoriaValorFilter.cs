using MileLio.Entities;

namespace MileLio.Common.BL.Model.Filters
{
    /// <summary>A product filter on the value of a category.</summary>
    public class CategoriaValorFilter
    {
        public CategoriaProducto Categoria { get; set; }

        public string Valor { get; set; }
    }
}
