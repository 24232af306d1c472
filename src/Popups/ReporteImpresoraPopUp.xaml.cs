
/*
 * Popup that picks a report layout and a system printer for one document type and applies them to
 * the printer mapping of the current point of sale. The constructor fills the printer list from
 * installed printers and the layout list from layouts of one report type. Accept looks up the
 * existing mapping and overwrites its layout and printer name. The result stays in Mapeo, with
 * IsCancel set when the user cancels or no mapping exists.
 */
namespace MileLio.Commons.UI.Popups
{
    using MileLio.Common.BL;
    using MileLio.Commons.Utils;
    using MileLio.Commons.UI.BaseWindows;
    using MileLio.Commons.UI.Controls;
    using MileLio.Entities;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ReporteImpresoraPopUp.xaml
    /// </summary>
    public partial class ReporteImpresoraPopUp : CasoUso
    {
        public List<ReporteLayout> ReporteLookup { get; set; }
        public List<Impresora> ImpresoraSistemaLookup { get; set; }
        public ReporteLayout Reporte { get; set; }
        public Impresora Impresora { get; set; }
        public MileLio.Common.BL.Model.MapeoImpresoraLocal Mapeo { get; set; }
        private long IDTipoDocumento { get; set; }
        public bool IsCancel { get; set; }

        public ReporteImpresoraPopUp(MileLio.Commons.UI.Interfaces.IIPointApp app, long idtipoDocumento)
            : base(app)
        {
            ImpresoraSistemaLookup = new List<Impresora>();
            // Each installed printer name becomes an Impresora, so the list matches the printers
            // known to this machine when the popup opens.
            foreach(var impresora in PrinterSettings.InstalledPrinters)
                ImpresoraSistemaLookup.Add(new Impresora {Nombre = impresora.ToString()});

            Reporte = null;
            Impresora = null;
            ReporteLookup = this.Facade.GetAllObject<ReporteLayout>().Where(x => x.TipoReporte == TipoReporte.CuponFiscalNoFormateadoDGIIGenerico).ToList();
            IsModificationControlEnabled = false;
            // With exactly one matching layout it is preselected; with none or several the user
            // must choose.
            if (ReporteLookup.Count == 1)
            {                
                this.Reporte = ReporteLookup.First();
            }
            IDTipoDocumento = idtipoDocumento;
            InitializeComponent();
        }

        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            Mapeo = null;
            IsCancel = true;
            this.Close();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = this.WaitCursor())
                {
                    // Requires the session to have a POS id, read through Value.
                    Mapeo = this.Facade.FindMapeoImpresora(IDTipoDocumento, this.App.SessionManager.POSid.Value);
                    if (Mapeo == null)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, "No existe una configuración de impresora para este tipo de documento", wait);
                        IsCancel = true;
                    }
                    else
                    {
                        // Accept expects both a layout and a printer to be chosen; the mapping is
                        // only changed in memory here.
                        Mapeo.ImplImprimible = null;
                        Mapeo.IDReporteLayout = Reporte.IDReporteLayout;
                        Mapeo.NombreImpresoraSistema = Impresora.Nombre;
                    }                        
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }        
    }

    public class Impresora
    {
        public string Nombre { get; set; }
    }
}
