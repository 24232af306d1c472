using DevExpress.XtraReports.UI;

namespace MileLio.Reports.Etiquetas
{
    /// <summary>The voucher of a return (RMA) given to the customer; its data source is one RMATicket.</summary>
    public class RMADetalleReport : XtraReport
    {
        public RMADetalleReport()
        {
            Bands[BandKind.TopMargin].Controls.Add(new XRLabel { Text = "Comprobante de ingreso a servicio técnico (RMA)" });
        }
    }
}
