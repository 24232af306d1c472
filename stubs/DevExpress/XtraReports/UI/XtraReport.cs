// Stand-in for the DevExpress suite (DevExpress.XtraReports.UI): written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// A report that keeps its bands, controls and data source and writes them out as plain text:
    /// the text of every control, band by band, then one line per data row with its simple
    /// property values. There is no layout engine.
    /// </summary>
    public class XtraReport
    {
        private List<string> _documentLines;
        private object _dataSource;

        public XtraReport()
        {
            Bands = new BandCollection();
            PrintingSystem = new PrintingSystem();
        }

        /// <summary>Setting it drops the document made from the previous data.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                _documentLines = null;
            }
        }

        public BandCollection Bands { get; }

        public PrintingSystem PrintingSystem { get; }

        public bool ShowPrintMarginsWarning { get; set; } = true;

        public bool RequestParameters { get; set; } = true;

        public void CreateDocument()
        {
            _documentLines = BuildLines();
        }

        /// <summary>
        /// Prints the document text on the named printer (the default printer when the name is
        /// empty). PrintingSystem.StartPrint is raised before printing starts.
        /// </summary>
        public void Print(string printerName)
        {
            var lines = GetLines();
            using (var document = new PrintDocument())
            {
                if (!string.IsNullOrEmpty(printerName))
                    document.PrinterSettings.PrinterName = printerName;

                int next = 0;
                using (var font = new Font(FontFamily.GenericMonospace, 9f))
                {
                    document.PrintPage += (sender, e) =>
                    {
                        float y = e.MarginBounds.Top;
                        float lineHeight = font.GetHeight(e.Graphics);
                        while (next < lines.Count && y + lineHeight <= e.MarginBounds.Bottom)
                        {
                            e.Graphics.DrawString(lines[next], font, Brushes.Black, e.MarginBounds.Left, y);
                            y += lineHeight;
                            next++;
                        }
                        e.HasMorePages = next < lines.Count;
                    };
                    PrintingSystem.OnStartPrint(document);
                    document.Print();
                }
            }
        }

        /// <summary>Writes the document text to the file (plain text, whatever the extension).</summary>
        public void ExportToPdf(string path)
        {
            File.WriteAllText(path, GetText(), Encoding.UTF8);
        }

        public void ShowPreviewDialog()
        {
            CreatePreviewWindow().ShowDialog();
        }

        internal string GetText()
        {
            return string.Join(Environment.NewLine, GetLines());
        }

        private DocumentPreviewWindow CreatePreviewWindow()
        {
            var window = new DocumentPreviewWindow { Title = GetType().Name };
            window.PreviewControl.DocumentSource = this;
            return window;
        }

        private List<string> GetLines()
        {
            if (_documentLines == null)
                CreateDocument();
            return _documentLines;
        }

        private List<string> BuildLines()
        {
            var lines = new List<string>();
            foreach (Band band in Bands)
            {
                foreach (XRControl control in band.Controls)
                {
                    if (!string.IsNullOrEmpty(control.Text))
                        lines.Add(control.Text);
                }
            }

            foreach (object row in PlainText.Rows(DataSource))
                lines.Add(PlainText.RowText(row));

            return lines;
        }
    }

    public enum BandKind
    {
        TopMargin
    }

    public class Band
    {
        public Band(BandKind kind)
        {
            Kind = kind;
            Controls = new XRControlCollection();
        }

        public BandKind Kind { get; }

        public XRControlCollection Controls { get; }
    }

    /// <summary>The report's bands; asking for a kind that is missing adds an empty band of it.</summary>
    public class BandCollection : System.Collections.ObjectModel.Collection<Band>
    {
        public Band this[BandKind kind]
        {
            get
            {
                var band = this.FirstOrDefault(x => x.Kind == kind);
                if (band == null)
                {
                    band = new Band(kind);
                    Add(band);
                }
                return band;
            }
        }
    }

    public class XRControlCollection : System.Collections.ObjectModel.Collection<XRControl>
    {
    }

    public class XRControl
    {
        public string Text { get; set; }

        public PointF LocationF { get; set; }

        public float HeightF { get; set; } = 25f;

        public Font Font { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public BorderSide Borders { get; set; }

        public bool CanGrow { get; set; } = true;

        public bool WordWrap { get; set; } = true;
    }

    public class XRLabel : XRControl
    {
        public bool AutoWidth { get; set; }
    }
}
