using MileLio.Entities;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// View data for one line of a web order being edited. The SKU, image and stock data it is
    /// shown with stay in the RootBaseData shared by all the lines.
    /// </summary>
    public class ArticleData
    {
        public ArticleData(OrdenWebLineaSelectionData linea, RootBaseData rootData, bool ordenRequiereAtencion, bool esEstatica)
        {
            IDSKUEmpresa = linea.SKUEmpresa.ID;
        }

        public long IDSKUEmpresa { get; }

        /// <summary>Position among the order's lines of the same SKU.</summary>
        public int Index { get; set; }
    }
}
