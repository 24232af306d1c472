// Stand-in for the DevExpress suite (DevExpress.XtraPrinting): written from the callers in src/.
using System;
using System.Drawing.Printing;

namespace DevExpress.XtraPrinting
{
    public delegate void PrintDocumentEventHandler(object sender, PrintDocumentEventArgs e);

    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintDocument printDocument)
        {
            PrintDocument = printDocument;
        }

        public PrintDocument PrintDocument { get; }
    }

    /// <summary>
    /// Raises StartPrint with the document about to go to the printer, so that handlers can
    /// change its printer settings (copies and the like).
    /// </summary>
    public class PrintingSystem
    {
        public event PrintDocumentEventHandler StartPrint;

        public bool ShowMarginsWarning { get; set; } = true;

        internal void OnStartPrint(PrintDocument document)
        {
            StartPrint?.Invoke(this, new PrintDocumentEventArgs(document));
        }
    }

    public class XlsxExportOptions
    {
        public bool RasterizeImages { get; set; } = true;
    }

    public class CsvExportOptionsEx
    {
        public string Separator { get; set; } = ",";

        public bool QuoteStringsWithSeparators { get; set; } = true;

        public DevExpress.Export.ExportType ExportType { get; set; }
    }

    public enum TextAlignment
    {
        TopLeft,
        MiddleCenter
    }

    [Flags]
    public enum BorderSide
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8
    }
}
