/*
 * Imports delivery notes from a text or CSV file. The user picks an import format, which defaults
 * to the first one found, and a manual document type, which is chosen automatically when only one
 * exists. Reading a file parses it with the chosen format into rows shown in the grid. Saving
 * sends all rows to the facade with the VALIDANDO state and the chosen type, then empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Microsoft.Win32;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Interaction logic for ImportRemitos.xaml
    /// </summary>
    public partial class ImportRemitos : CasoUso
    {
        public DataImportFormat SelectedFormat { get; set; }

        public List<DataImportFormat> RemitoCompletoDataImportFormats { get; set; }
        public List<RemitoSelectionData> RemitosToImport { get; set; }
        public List<TipoDocumento> TiposDocumentos { get; set; }
        public TipoDocumento TipoDocumento { get; set; }

        public ImportRemitos(IIPointApp app)
            : base(app)
        {
            RemitoCompletoDataImportFormats = Facade.GetAllDataImportFormats(DataImportType.REMITOS, _QueryHelper);
            SelectedFormat = RemitoCompletoDataImportFormats.FirstOrDefault();
            
            // Only manual document types are offered. With exactly one it is preselected;
            // otherwise the user must choose one before saving.
            TiposDocumentos = Facade.GetTiposDocumento(TipoDoc.REMITO,null)
                .Where(x => x.Manual).ToList();
            if (TiposDocumentos.Count == 1)
                TipoDocumento = TiposDocumentos[0];
            
            InitializeComponent();
        }

        #region Events

        private void BtnReadFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedFormat == null)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ImportFile_DataImportFormatNotSelected);
                    return;
                }

                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.DefaultExt = ".txt";
                fileDialog.Multiselect = false;
                fileDialog.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";
                bool? result = fileDialog.ShowDialog();
                if (result.GetValueOrDefault())
                {
                    try
                    {
                        // Parse failures, including items that fail the cast to
                        // RemitoSelectionData, are shown as an invalid-file message with the
                        // exception text instead of going to the general handler.
                        using (WaitCursor())
                        {
                            var data = Facade.ParseDataFile(fileDialog.FileName, SelectedFormat, false);
                            RemitosToImport = data.Cast<RemitoSelectionData>().ToList();
                            // The list is replaced rather than filled, so the property change is
                            // raised to rebind the grid.
                            RaisePropertyChanged("RemitosToImport");
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_InvalidFile + Environment.NewLine + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // Each failed check shows its message and returns false without importing anything.
            if (TipoDocumento == null)
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ImportRemitos_TipoDocumentoNotSelected, wait);
                return false;
            }
            else if (RemitosToImport == null || !RemitosToImport.Any())
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, Labels.ImportRemitos_NoDataToImport, wait);
                return false;
            }

            Facade.ImportRemitos(RemitosToImport,EstadoRemito.VALIDANDO,TipoDocumento.GetEntityID());
            // The count is read before Clear, so the message reports the number of rows sent: 5
            // parsed rows give 5.
            MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString(Labels.ImportRemitos_ImportedSuccessfully, RemitosToImport.Count), wait);
            // Clearing the list and refreshing empties the grid, so a second save reports no data
            // instead of importing the same rows again.
            RemitosToImport.Clear();
            GridData.RefreshData();

            return true;
        }

    }
}
