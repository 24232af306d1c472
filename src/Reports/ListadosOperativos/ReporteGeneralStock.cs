using DevExpress.XtraReports.UI;

namespace MileLio.Reports.ListadosOperativos
{
    /// <summary>The general stock query; its data source is one ConsultaStockData.</summary>
    public class ReporteGeneralStock : XtraReport
    {
        public ReporteGeneralStock()
        {
            Bands[BandKind.TopMargin].Controls.Add(new XRLabel { Text = "Consulta general de stock" });
        }
    }
}
