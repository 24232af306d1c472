// Stand-in for the DevExpress suite (DevExpress.Xpf.Printing): written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    /// <summary>
    /// Prints or exports a grid view or pivot grid as plain text: the header data, then the
    /// control's rows, one per line. Page settings are kept as given.
    /// </summary>
    public class PrintableControlLink
    {
        private readonly FrameworkElement _control;
        private List<string> _documentLines;

        public PrintableControlLink(FrameworkElement control)
        {
            _control = control;
        }

        public DataTemplate ReportHeaderTemplate { get; set; }

        public object ReportHeaderData { get; set; }

        public DataTemplate PageFooterTemplate { get; set; }

        public PaperKind PaperKind { get; set; }

        public bool Landscape { get; set; }

        public Margins Margins { get; set; }

        public void CreateDocument(bool buildPagesInBackground)
        {
            var lines = new List<string>();
            if (ReportHeaderData != null)
                lines.Add(PlainText.RowText(ReportHeaderData));
            lines.AddRange(ControlLines());
            _documentLines = lines;
        }

        /// <summary>Writes the document text to the file (plain text, whatever the extension).</summary>
        public void ExportToXlsx(string filePath)
        {
            File.WriteAllText(filePath, GetText(), Encoding.UTF8);
        }

        public void ExportToXlsx(string filePath, XlsxExportOptions options)
        {
            ExportToXlsx(filePath);
        }

        internal string GetText()
        {
            if (_documentLines == null)
                CreateDocument(false);
            return string.Join(Environment.NewLine, _documentLines);
        }

        private IEnumerable<string> ControlLines()
        {
            if (_control is PivotGridControl)
                return ((PivotGridControl)_control).GetPrintLines();
            return (_control as DataViewBase)?.GetTextLines("\t", true, false) ?? Enumerable.Empty<string>();
        }
    }
}
