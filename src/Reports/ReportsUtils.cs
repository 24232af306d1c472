using System.Xml.Linq;
using DevExpress.XtraReports.UI;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Util;

namespace MileLio.Reports
{
    /// <summary>
    /// The layouts stored in ReporteLayout are XML: a root element holding an optional TypeName
    /// element (the report class, read by ReportHelper.GetXtraReport) and one Label element per
    /// fixed text of the report, its text in the Text attribute, e.g.
    /// &lt;Reporte&gt;&lt;TypeName&gt;MileLio.Reports.Etiquetas.RMACodBarReport&lt;/TypeName&gt;&lt;Label Text="Servicio técnico" /&gt;&lt;/Reporte&gt;.
    /// </summary>
    public static class ReportsUtils
    {
        /// <summary>
        /// Replaces the texts of the report with those of the layout; what the report class put in
        /// its constructor is dropped.
        /// </summary>
        public static void LoadLayout(string layout, XtraReport report)
        {
            LoadLayoutFromXml(layout, report);
        }

        public static void LoadLayoutFromXml(string layout, XtraReport report)
        {
            if (string.IsNullOrWhiteSpace(layout))
                throw new BusinessException("El reporte no tiene un diseño guardado");

            XElement raiz = XDocument.Parse(layout).Root;
            report.Bands.Clear();
            var controles = report.Bands[BandKind.TopMargin].Controls;
            foreach (XElement label in raiz.Elements("Label"))
                controles.Add(new XRLabel { Text = (string)label.Attribute("Text") });
        }

        public static XtraReport GetXtraReport(this IReporteLayout reporteLayout)
        {
            return ReportHelper.GetXtraReport(reporteLayout);
        }
    }
}
