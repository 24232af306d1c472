using DevExpress.XtraReports.UI;

namespace MileLio.Reports.Etiquetas
{
    /// <summary>The label stuck on the returned article; its data source is one RMATicket.</summary>
    public class RMACodBarReport : XtraReport
    {
        public RMACodBarReport()
        {
            Bands[BandKind.TopMargin].Controls.Add(new XRLabel { Text = "Etiqueta RMA" });
        }
    }
}
