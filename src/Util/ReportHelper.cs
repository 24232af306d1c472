/*
 * Turns report layouts into printable or exportable reports, prints shipping labels, and exports
 * report data to PDF files. A shipping label goes through PreprocesamientoEtiquetas first, which
 * downloads HTML label content and turns ZPL labels into PDF bytes through a remote rendering
 * service. It is then printed either on the printer mapped for the point of sale or through a
 * chooser popup. selectReportPopup and GeneratePDF both call GetXtraReport, which builds a report
 * instance from a stored layout. All network calls block the calling thread until they finish.
 */
using DevExpress.XtraReports.UI;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;

using MileLio.Entities;
using MileLio.Reports;
using MileLio.Reports.ListadosOperativos.Adapters;

using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Net.Http;
using System.IO.Ports;
using System.Text;
using MileLio.Common.BL.Utils;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Holds no state of its own; every member works only on its arguments, the facade and the
    /// session.
    /// </summary>
    public static class ReportHelper
    {
        #region Desc: Campos constantes para busqueda de assembly como el del reporte

        private const string TAG_TYPE_NAME = "<TypeName>";
        private const string END_TAG_TYPE_NAME = "</TypeName>";
        /// <summary>
        /// Appended after the type name taken from a layout so Type.GetType looks for the class in
        /// this assembly instead of the calling one.
        /// </summary>
        private const string REPORTS_ASSEBLY_NAME = "Milelio.Reports";

        #endregion

        #region Class SelectReportSelectionData
        /// <summary>
        /// Carries the user's answers from selectReportPopup: the built report, the layout it came
        /// from, preview choice, printer, labels per row and copies.
        /// </summary>
        public class SelectReportSelectionData
        {

            public XtraReport Reporte { get; set; }
            public Boolean Preview { get; set; }
            public string NombreImpresora { get; set; }
            public Int16 EtiquetasPorFila { get; set; }
            public string NombreReporte { get; set; }
            public Int32 CantidadCopias { get; set; }
            /// <summary>
            /// The setter is internal, so only code in this assembly can attach the layout; callers
            /// outside it can only read it.
            /// </summary>
            public IReporteLayout IReporteLayout {get; internal set;}

        }
        #endregion

        /// <summary>
        /// Fallback path used when no printer mapping exists: the user picks a shipping-label
        /// layout and printer, then the already preprocessed labels are handed to a modal
        /// PrintingStatus window.
        /// </summary>
        private static void PrintEnvioVentaWithReportSeleted(List<MileLio.Reports.ListadosOperativos.Adapters.EtiquetaEnvio> etiquetaEnvio, CommonFacade facade, ISessionManager sessionMgr, FrameworkElement parentWindow)
        {
            ReportHelper.SelectReportSelectionData data = selectReportPopup(facade, sessionMgr, TipoReporte.ETIQUETA_ENVIO_VENTAS, false, true, true, parentWindow);
              // selectReportPopup returns null both when the user cancels and when it has already
              // shown an error, so nothing more is done in either case.
              if (data == null) return;


            PrintingStatus printingStatus = new PrintingStatus(data,false);
            printingStatus.SetData(etiquetaEnvio);
            printingStatus.ShowDialog();

        }

        /// <summary>
        /// Posts the ZPL text as a multipart form to the fixed rendering endpoint and returns the
        /// body as raw PDF bytes.
        /// </summary>
        static byte[] ConvertZplToPdf(string zplString)
        {
            using (var httpClient = new HttpClient())
            {
                using (var content = new MultipartFormDataContent())
                {
                    string url = "http://api.labelary.com/v1/printers/8dpmm/labels/4x6/0/";
                    // The label is sent as a form part named "file" with file name "label.zpl", so
                    // the service reads it as an uploaded ZPL file.
                    content.Add(new StringContent(zplString, Encoding.UTF8), "file", "label.zpl");

                    // Clearing and then setting Accept to application/pdf makes the service answer
                    // with a PDF instead of its default format.
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/pdf"));


                    // .Result blocks the calling thread until the response arrives, so a slow
                    // service freezes the UI thread that called it.
                    var response = httpClient.PostAsync(url, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                       var result= response.Content.ReadAsByteArrayAsync().Result;

                        return result;
                    }
                    else
                    {
                        string error = response.Content.ReadAsStringAsync().Result;
                        // On a non-success status the body is read as text and added to a
                        // warning-level BusinessException with the status code, so the user sees
                        // the service's own message.
                        throw new BusinessException(string.Format("Error al descargar la etiqueta: \n {0} - \n {1}",response.StatusCode, error), ExceptionType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Fills HtmlContent or PdfContent on each label in place. A label is picked by a
        /// case-insensitive match on its URL: ".html" anywhere downloads the HTML, ".zpl" downloads
        /// the ZPL and converts it. A label matching neither is left unchanged.
        /// </summary>
        public static void PreprocesamientoEtiquetas(List<EtiquetaEnvio> etiquetaEnvio)
        {
            // ToUpper makes the match case-insensitive, so "label.Html" and "LABEL.HTML" are both
            // taken. A URL containing both ".html" and ".zpl" is handled in both passes.
            List<EtiquetaEnvio> lista = etiquetaEnvio.FindAll(x => x.UrlEtiqueta.ToUpper().Contains(".HTML"));
            if (lista != null)
            {
                foreach (EtiquetaEnvio etiquetaInfo in lista)
                {
                    // A new HttpClient is created and disposed for each label, so the requests run
                    // one after another.
                    using (var httpClient = new HttpClient())
                    {
                        // Obtener contenido HTML
                        var htmlResponse = httpClient.GetAsync(etiquetaInfo.UrlEtiqueta).Result;
                        if (htmlResponse.IsSuccessStatusCode)
                        {
                            string html = htmlResponse.Content.ReadAsStringAsync().Result;
                            etiquetaInfo.HtmlContent = html;
                        }
                        else
                        {
                            // The first failed download stops the loop with an exception naming
                            // that order. Labels handled before it keep their content and later
                            // ones stay untouched.
                            throw new HttpRequestException(string.Format("Error al obtener la etiqueta. Orden: {0}",etiquetaInfo.NumeroOrdenWeb));
                        }
                    }
                }

            }

            // The ZPL pass runs only after every HTML label has downloaded, so an HTML failure
            // also stops all ZPL conversion.
            lista = etiquetaEnvio.FindAll(x => x.UrlEtiqueta.ToUpper().Contains(".ZPL"));
            if (lista != null)
            {
                foreach (EtiquetaEnvio etiquetaInfo in lista)
                {
                    using (var httpClient = new HttpClient())
                    {
                        // Obtener contenido ZPL
                        var zplResponse = httpClient.GetAsync(etiquetaInfo.UrlEtiqueta).Result;
                        if (zplResponse.IsSuccessStatusCode)
                        {
                            string zpl = zplResponse.Content.ReadAsStringAsync().Result;
                            // Each ZPL body costs a second network round trip, to the rendering
                            // service, before its PDF bytes are stored.
                            byte [] pdf = ConvertZplToPdf(zpl);
                            etiquetaInfo.PdfContent = pdf;
                        }
                        else
                        {
                            throw new HttpRequestException(string.Format("Error al obtener la etiqueta. Orden: {0}", etiquetaInfo.NumeroOrdenWeb));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Prints one shipping label. If the point of sale has a printer mapping for this label
        /// kind, it prints straight to that printer with the mapped layout. Otherwise it asks the
        /// user through the selection popup.
        /// </summary>
        public static void PrintEtiquetaEnvio(CommonFacade facade, ISessionManager sessionMgr, EtiquetaEnvio etiquetaEnvio, FrameworkElement parentWindow)
        {
            // Reads POSid.Value directly, so the session must have a point-of-sale id or Nullable
            // throws InvalidOperationException here.
            MapeoImpresoraLocal MapeoImpresoraEtiquetaEnvio = facade.FindMapeoImpresora(-6000L, sessionMgr.POSid.Value) ?? null;

           List<EtiquetaEnvio> lista= new List<EtiquetaEnvio>() { etiquetaEnvio };
            // Downloads and conversions happen before the branch, so they run even if the user
            // later cancels the chooser popup.
            PreprocesamientoEtiquetas(lista);

            if (MapeoImpresoraEtiquetaEnvio == null)    //si no está configurado el mapeo de la impresora, lanzar un mensaje emergente preguntando cual es la impresora
            {
                PrintEnvioVentaWithReportSeleted(lista, facade, sessionMgr, parentWindow);
            }
            else
            {
                // The mapped layout id is matched against all stored layouts, taking the first
                // with that id.
                ReporteLayout reporteLayout = facade.GetAllEmptyObject<ReporteLayout>().Where(x => x.IDReporteLayout == MapeoImpresoraEtiquetaEnvio.IDReporteLayout).FirstOrDefault();
                XtraReport report = new XtraReport();
                Reports.ReportsUtils.LoadLayout(reporteLayout.Layout, report);
                report.DataSource = lista;
                report.CreateDocument();
                // Prints without preview to the system printer name saved in the mapping.
                report.Print(MapeoImpresoraEtiquetaEnvio.NombreImpresoraSistema);
            }
                     



        }

        /// <summary>
        /// Loads the layouts for the given type or types, builds a popup with the fields the flags
        /// ask for, and turns the confirmed answers into a SelectReportSelectionData. It returns
        /// null when the user cancels or when any exception was shown to the user, including the
        /// case where no layouts exist.
        /// </summary>
        public static SelectReportSelectionData selectReportPopup(CommonFacade facade, ISessionManager sessionMgr, TipoReporte tipoReporte, Boolean soloDB,
         Boolean showPreviewChkBox, Boolean showSelectPrinter, FrameworkElement parentWindow, string nombreReporteComienzaCon = null, Boolean cantidadCopias = false, TipoReporte? segundoTipoReporte = null)
        {
            ReportHelper.SelectReportSelectionData selectionData = null;
            try
            {
                using (WaitCursorHelper cursor = new WaitCursorHelper(parentWindow))
                {
                    List<IReporteLayout> reportes = facade.GetAllReprteLayout(nombreReporteComienzaCon, tipoReporte, soloDB, true, segundoTipoReporte);
                    if (reportes != null && reportes.Count > 0)
                    {
                        IReporteLayout selectedReport = null;
                        Boolean previewCheck = false;
                        Int16 etiquetasPorFilaCheck = 1;
                        string selectedPrinter = null;
                        Int32 cantCopias = 1;

                        /**** Cargar combo con ttodas las impresoras instaladas en el sitema ****/
                        List<String> printers = new List<string>();

                        // Only installed printer names are offered, as plain strings, so the
                        // chosen value can be passed on as a system printer name.
                        foreach (var p in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                            printers.Add(p.ToString());
                        /**** Fin - Cargar combo con ttodas las impresoras instaladas en el sitema ****/
                        /***** Obtener al configuración del usuario para ese tipo de reporte *****/
                        MapeoImpresoraLocal mapeo = null;
                        String impresoraPredefinida = null;

                        // Without a point-of-sale id no saved mapping is read, so neither printer
                        // nor report is preselected. The label printer mapping is used to
                        // preselect for every report type.
                        if (sessionMgr.POSid.HasValue)
                            mapeo = facade.GetMapeoImpresoraEtiquetas(sessionMgr.POSid.Value, null);

                        impresoraPredefinida = mapeo != null ? mapeo.NombreImpresoraSistema : string.Empty;

                        if (mapeo != null && mapeo.IDReporteLayout.HasValue)
                            selectedReport = facade.GetReporteLayoutById(mapeo.IDReporteLayout.Value);

                        MessageInputPopup popup = new MessageInputPopup(Labels.ReporteLayoutSelection_Title);
                        // The combo shows each layout's Nombre and starts on the mapped layout
                        // when one was found.
                        popup.AddComboField(Labels.ReportHelper_Reporte, null, true, reportes, "Nombre", selectedReport);
                        if (showSelectPrinter)
                            popup.AddComboField(Labels.ReportHelper_Impresora, null, true, printers, null, String.IsNullOrEmpty(impresoraPredefinida) ? null : impresoraPredefinida);
                        if (showPreviewChkBox)
                            popup.AddBoolField(Labels.ReportHelper_MostrarPreview, Labels.ReportHelper_MostrarPreview, false);

                        // The mask "[1-9]{1}" accepts a single digit from 1 to 9, so labels per
                        // row ranges from 1 to 9, starting at 1.
                        if (tipoReporte == TipoReporte.Etiquedas_Productos)
                            popup.AddTextField(Labels.ReportHelper_EtiquetasFila, Labels.ReportHelper_EtiquetasFila, true, DevExpress.Xpf.Editors.MaskType.Numeric, "[1-9]{1}", etiquetasPorFilaCheck, false);

                        if (tipoReporte == TipoReporte.Etiquedas_Productos && cantidadCopias)
                            popup.AddTextField(Labels.ReportHelper_CantCopias, null, true, DevExpress.Xpf.Editors.MaskType.Numeric, "[1-9]{1}", cantCopias, false);

                        // Only an accepted dialog (true) builds a result; closing or cancelling
                        // leaves selectionData null.
                        if (popup.ShowWindowDialog(cursor) == true)
                        {
                            selectedReport = (IReporteLayout)popup.GetFieldValue(Labels.ReportHelper_Reporte);
                            selectedPrinter = showSelectPrinter ? (String)popup.GetFieldValue(Labels.ReportHelper_Impresora) : null;
                            previewCheck = showPreviewChkBox ? (Boolean)popup.GetFieldValue(Labels.ReportHelper_MostrarPreview) : false;
                            // When copies were not asked for, the count becomes 0 rather than the
                            // initial 1, so callers must treat 0 as "not chosen".
                            cantCopias = cantidadCopias ? Convert.ToInt32(popup.GetFieldValue(Labels.ReportHelper_CantCopias)) : 0;


                            if (tipoReporte == TipoReporte.Etiquedas_Productos)
                                etiquetasPorFilaCheck = Int16.Parse(popup.GetFieldValue(Labels.ReportHelper_EtiquetasFila).ToString());


                            selectionData = new MileLio.Commons.UI.Util.ReportHelper.SelectReportSelectionData();
                            // The report is built from the chosen layout here, while still under
                            // the wait cursor, so a layout that fails to load reaches the catch
                            // block below.
                            selectionData.Reporte = GetXtraReport(selectedReport);

                            selectionData.IReporteLayout = selectedReport;
                            selectionData.Preview = previewCheck;
                            selectionData.NombreImpresora = selectedPrinter;
                            selectionData.EtiquetasPorFila = etiquetasPorFilaCheck;
                            selectionData.NombreReporte = selectedReport.Nombre;
                            selectionData.CantidadCopias = cantCopias;
                        }
                    }
                    else
                    {
                        // With a second type given, the message names both types, because the
                        // layouts were looked up for either one.
                        if (segundoTipoReporte != null)
                            throw new ErrorDeProgramacionException(
                                "No hay reportes para el tipo " + tipoReporte.ToString() + " ni para el tipo " + segundoTipoReporte.ToString());

                        throw new ErrorDeProgramacionException("No hay reportes para el tipo " + tipoReporte.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is shown to the user here and swallowed, so callers never see it
                // and only get null back.
                ExceptionHandler.HandleException(ex, parentWindow, null);
            }
            return selectionData;
        }

        /// <summary>
        /// Desc: A parir de un reportelayout obtiene el XtraReport
        /// </summary>
        /// <param name="selectedReport"></param>
        /// <returns></returns>
        public static XtraReport GetXtraReport(IReporteLayout selectedReport)
        {
            // Accepts a report object that already implements IReporteLayout, or a stored
            // ReporteLayout. Returns null for a null argument and throws
            // ErrorDeProgramacionException for any other type.
            XtraReport report = null;

            if (selectedReport == null)
                return null;

            // A report class that implements IReporteLayout itself is returned as it is, with no
            // layout loading.
            if (selectedReport is XtraReport)
            {
                report = (XtraReport)selectedReport;
            }
            else if (selectedReport is ReporteLayout)
            {
                string assemblyName = null;
                // A layout that carries a <TypeName> element names the concrete report class; the
                // text between the tags gets ",Milelio.Reports" appended so Type.GetType can
                // resolve it from that assembly. A tag at position 0 counts as absent and falls to
                // the plain XML branch.
                int index = ((ReporteLayout)selectedReport).Layout.IndexOf(TAG_TYPE_NAME);
                if (index > 0)
                {
                    //busco el nombre del assembly del reporte
                    assemblyName = ((ReporteLayout)selectedReport).Layout.Substring(index + TAG_TYPE_NAME.Length);


                    index = assemblyName.IndexOf(END_TAG_TYPE_NAME);
                    assemblyName = assemblyName.Substring(0, index);
                    assemblyName += "," + REPORTS_ASSEBLY_NAME;

                    if (StringUtils.IsNullOrWhiteSpace(assemblyName))
                        return null;

                    // Passing true makes Type.GetType throw when the class can't be found, rather
                    // than return null. For example, "Reports.Factura" becomes
                    // "Reports.Factura,Milelio.Reports".
                    Type t = Type.GetType(assemblyName, true);
                    // The named class must have a public parameterless constructor.
                    ConstructorInfo dynaCtor = t.GetConstructor(new Type[0]);
                    // The as cast yields null if the created object isn't an XtraReport.
                    report = dynaCtor.Invoke(new object[] { }) as XtraReport;

                    // The stored layout is loaded onto the typed instance, so code in that class
                    // and the saved design both apply.
                    ReportsUtils.LoadLayout(((ReporteLayout)selectedReport).Layout, report);
                }
                else
                {
                    // With no type name, a plain XtraReport is filled from the layout XML alone.
                    report = new XtraReport();
                    ReportsUtils.LoadLayoutFromXml(((ReporteLayout)selectedReport).Layout, report);
                }
            }
            else
                throw new ErrorDeProgramacionException(StringUtils.FormatString("No se puede convertir el tipo {0} a XtraReport", selectedReport.GetType().Name));

            return report;

        }

        /// <summary>
        /// Builds the report from the layout and delegates to the XtraReport overload; a layout
        /// that yields no report is a programming error.
        /// </summary>
        public static string GeneratePDF(List<object> mainDataSource, MileLio.Commons.Interfaces.IReporteLayout selectedReport, bool oneReportPerItem, string fileNamePrefix, string basePath = null, bool openFolderAfterSave = true)
        {
            var report = GetXtraReport(selectedReport);
            if (report == null)
                throw new ErrorDeProgramacionException("Report es null");


            return GeneratePDF(mainDataSource, report, oneReportPerItem, fileNamePrefix, basePath, openFolderAfterSave);
        }

        /// <summary>
        /// Exports either one PDF per item or one PDF for the whole list into basePath, asking for
        /// a folder when none is given. Returns the folder in per-item mode, the file path in list
        /// mode, and null if the folder dialog is cancelled.
        /// </summary>
        public static string GeneratePDF(List<object> mainDataSource, XtraReport xtraReport, bool oneReportPerItem, string fileNamePrefix, string basePath = null, bool openFolderAfterSave = true)
        {
            XtraReport reporteParaPdf = xtraReport;
            if (StringUtils.IsNullOrWhiteSpace(basePath))
            {
                using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                {
                    DialogResult result = fbd.ShowDialog();
                    if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                    {
                        basePath = fbd.SelectedPath;
                    }
                    else
                        return null;
                }
            }

            // A single item always goes through per-item mode, so its file is named after its ID
            // instead of "list".
            if (mainDataSource.Count == 1)
                oneReportPerItem = true;

            string ruta = "";

            if (oneReportPerItem)
            {
                long nroReferenciaReporte = 0;

                foreach (var item in mainDataSource)
                {
                    if (item is EntitySelectionData)
                    {
                        nroReferenciaReporte = (item as EntitySelectionData).ID;
                    }
                    else
                    {
                        // Items that aren't EntitySelectionData get minute times 100 plus second
                        // as their number. At 14:07:05 that is 7 * 100 + 5 = 705.
                        nroReferenciaReporte = DateTime.Now.Minute * 100 + DateTime.Now.Second;
                    }

                    // The current millisecond is appended to reduce name clashes. ID 42 at
                    // millisecond 317 with prefix "Factura_" gives "Factura_42_317.pdf".
                    var finalFileName = Path.Combine(basePath, fileNamePrefix + StringUtils.FormatString("{0}_{1}", nroReferenciaReporte,
                        DateTime.Now.Millisecond + ".pdf"));

                    // The same report instance is reused: each pass swaps in a one-item data
                    // source and rebuilds the document before exporting.
                    reporteParaPdf.DataSource = new List<object>() { item };

                    reporteParaPdf.CreateDocument();

                    reporteParaPdf.ExportToPdf(finalFileName);
                    // Per-item mode produces many files, so it reports the folder rather than one
                    // file.
                    ruta = basePath;
                }
            }
            else
            {
                var finalFileName = Path.Combine(basePath, fileNamePrefix + StringUtils.FormatString("{0}_{1}", "list",
                        DateTime.Now.Millisecond + ".pdf"));
                reporteParaPdf.DataSource = mainDataSource;
                reporteParaPdf.CreateDocument();
                reporteParaPdf.ExportToPdf(finalFileName);
                ruta = finalFileName;
            }

            if (openFolderAfterSave)
                System.Diagnostics.Process.Start(basePath);

            return ruta;
        }


        /// <summary>
        /// Exports the whole list to one given file name, with no dialog, no per-item split and no
        /// folder opening.
        /// </summary>
        internal static void GeneratePDF(List<object> dataSourse, DevExpress.XtraReports.UI.XtraReport xtraReport, string fileName)
        {
            DevExpress.XtraReports.UI.XtraReport reporte = xtraReport;
            reporte.DataSource = dataSourse;
            reporte.CreateDocument();
            reporte.ExportToPdf(fileName);
        }

    }
}
