namespace MileLio.Reports.ListadosOperativos.Adapters
{
    /// <summary>
    /// A web order's shipping label: the address it is downloaded from and, once
    /// ReportHelper.PreprocesamientoEtiquetas has fetched it, its HTML text or (for ZPL labels) its PDF.
    /// </summary>
    public class EtiquetaEnvio
    {
        public string NumeroOrdenWeb { get; set; }

        public string UrlEtiqueta { get; set; }

        public string HtmlContent { get; set; }

        public byte[] PdfContent { get; set; }
    }
}
