/*
 * Edits the OMS parameters: default supply and pickup branches, remito document type, report,
 * admin mail, the start-process billing flag, and an ordered branch priority list. The constructor
 * fills the combos from Facade and selects the saved values, then LoadInitialParameterData splits
 * the branches into the prioritized list and the rest. The add, delete and up/down buttons move
 * entries between those two collections or reorder them. On save, every selection is validated
 * before any parameter update is sent, then the priorities are numbered from 1 in list order and
 * the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for ParametrosOMS.xaml
    /// </summary>
    public partial class ParametrosOMS : CasoUso
    {
        /// <summary>
        /// Branches not yet in BranchesByPriority; the instance is replaced in
        /// LoadInitialParameterData, and entries move between this list and the priority list on
        /// add and delete.
        /// </summary>
        public ObservableCollection<SucursalSelectionData> Branches { get; set; } //no setear con valores desde el XAML
        /// <summary>
        /// Read by AddSucursalButton_Click; when it is null, the click does nothing.
        /// </summary>
        public SucursalSelectionData SelectedBranch { get; set; } //no setear con valores desde el XAML

        /// <summary>
        /// List order is the priority order: SaveConfigurations gives the first entry priority 1.
        /// </summary>
        public ObservableCollection<PrioridadesOMSSelectionData> BranchesByPriority { get; set; }

        #region Constructors

        public ParametrosOMS(IIPointApp app): base(app)
        {
            // Must run first, because the named controls used below are created by it.
            InitializeComponent();

            var sucAbastecimiento = this.GetBranchesList();
            var tiposDocRemitos = this.GetTiposDocRemitos();
            // Only ReporteLayout items are kept, so the cast inside the FindIndex below yields a
            // non-null value for every entry.
            var reportesOMS = Facade.GetAllReprteLayout(ReporteName: null, TipoReporte: TipoReporte.RemitoOMS).Where(x => x is ReporteLayout).ToList();

            // Both branch combos share one list instance.
            this.cmbSucursalAbast.ItemsSource = sucAbastecimiento;
            this.cmbSucursalRetiro.ItemsSource = sucAbastecimiento;

            this.cmbTipoDoc.ItemsSource = tiposDocRemitos;
            this.cmbReporte.ItemsSource = reportesOMS;

            var parObj = Facade.GetParametrosOMS();

            //Combobox de abastecimiento, lo seleccionamos dependiendo de si es que existe una sucursal guardada en DB,
            //de lo contrario, queda sin selección.
            this.cmbSucursalAbast.SelectedIndex = sucAbastecimiento.FindIndex(x => x.ID == parObj.IDSucursalAbast);

            //Mismo logica que el combobox de abastecimiento, pero ahora tenemos un combo box de retiro de sucursales
            this.cmbSucursalRetiro.SelectedIndex = sucAbastecimiento.FindIndex(x => x.ID == parObj.IDSucursalRetiro);

            //Mismo metodo que el de arriba.
            this.cmbTipoDoc.SelectedIndex = tiposDocRemitos.FindIndex(x => x.IDTipoDocumento == parObj.IDTipoDocRemito);

            //Mismo metodo que el de arriba.
            this.cmbReporte.SelectedIndex = reportesOMS.FindIndex(x => (x as ReporteLayout).ID == parObj.IDReporte);

            //Asignarle el valor correspondiente al textbox de correo
            this.txtboxMail.Text = parObj.MailAdmin;

            this.chkBoxIniciarProceso.IsChecked = parObj.FacturarAlIniciarProceso;

            // Fetches the branch list again through GetBranchesList, separately from
            // sucAbastecimiento.
            LoadInitialParameterData();
        }

        #endregion

        #region Private Methods

        private List<SucursalSelectionData> GetBranchesList()
        {
            return Facade.SearchSucursales().ToList();
        }

        private List<TipoDocumento> GetTiposDocRemitos()
        {
            return Facade.GetTiposDocumento(TipoDoc.Remito, null);
        }

        /// <summary>
        /// Writes each value as quoted text into Valor_Parametro, with one update per
        /// Nombre_Parametro. Ids become decimal text, so 15 is stored as '15'.
        /// </summary>
        private void UpdateDatabaseValues(long sucursalAbasId, long sucursalRetiroId, long tipoDocId, string mailAdmin, 
                                          long reportid, string facturarAlIniciar)
        {
            // Doubling single quotes keeps a quote inside the SQL literal, so a'b is sent as
            // 'a''b'. A null value interpolates as empty text.
            string mailAdminSeguro = mailAdmin?.Replace("'", "''");
            string facturarAlIniciarSeguro = facturarAlIniciar?.Replace("'", "''");

            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{sucursalAbasId}' where Nombre_Parametro = 'SUCURSAL_ABASTECIMIENTO'");
            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{sucursalRetiroId}' where Nombre_Parametro = 'SUCURSAL_RETIRO_DEFAULT'");
            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{tipoDocId}' where Nombre_Parametro = 'ID_REMITO_DEFAULT'");
            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{mailAdminSeguro}' where Nombre_Parametro = 'MAIL_ADMIN_OMS'");
            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{reportid}' where Nombre_Parametro = 'ID_REPORTE_DEFAULT'");
            Facade.ExecuteNonSelectSQL($"update Parametros_OMS set Valor_Parametro = '{facturarAlIniciarSeguro}' where Nombre_Parametro = 'FACTURAR_AL_INICIAR_PROCESO_OMS'");
        }

        private string GetMailAdminOMS()
        {
            return this.txtboxMail.Text;
        }

        /// <summary>
        /// All getters run before UpdateDatabaseValues, and each one throws BusinessException when
        /// its selection is empty. Any missing choice therefore stops the save before any parameter
        /// is written.
        /// </summary>
        private void SaveConfigurations()
        {
            using (WaitCursorHelper helper = WaitCursor())
            { 
                try
                {
                    long sucursalAbastId = GetSelectedSucursalAbastId();
                    long sucursalRetiroId = GetSelectedSucursalRetiroId();
                    long tipoDocRemito = GetSelectedTipoDocRemitoId();
                    string mailAdmin = GetMailAdminOMS();
                    long reportId = GetSelectedReportOMS();
                    string facturarAlIniciar = GetFacturarAlIniciarParam();

                    UpdateDatabaseValues(sucursalAbastId, sucursalRetiroId, tipoDocRemito, mailAdmin, reportId, facturarAlIniciar);

                    // Numbering follows the list order; for [A, B, C], A gets 1, B gets 2 and C
                    // gets 3.
                    int prioridad = 1;

                    List<PrioridadesOMSSelectionData> configurations = new List<PrioridadesOMSSelectionData>();

                    foreach (PrioridadesOMSSelectionData branch in this.BranchesByPriority)
                    {
                        var configuration = new PrioridadesOMSSelectionData() { IdSucursal = branch.ID, Prioridad = prioridad };

                        prioridad++;
                        configurations.Add(configuration);
                    }

                    Facade.AddBranchesPriorities(configurations);
                    // Reached only if every write succeeded; an exception skips both this line and
                    // Close.
                    IsModified = false;
                    Close(helper);
                }
                catch(Exception ex)
                {
                    // Validation and database errors both end here, and the window stays open.
                    ExceptionHandler.HandleException(ex, this.ContainerWindow, helper);
                }
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so an unchecked or indeterminate box yields "False".
        /// </summary>
        private string GetFacturarAlIniciarParam()
        {
            if (this.chkBoxIniciarProceso.IsChecked == true)
            {
                return "True";
            }
            else
            {
                return "False";
            }
        }

        /// <summary>
        /// The as cast gives null both when nothing is selected and when the item is not a
        /// ReporteLayout; either case throws.
        /// </summary>
        private long GetSelectedReportOMS()
        {
            var reporte = this.cmbReporte.SelectedItem as ReporteLayout;

            if (reporte == null)
                throw new BusinessException("Debe seleccionar el Reporte al Imprimir para guardar la configuración", ExceptionType.Guardar);

            return reporte.ID;
        }

        /// <summary>
        /// Same validation pattern as GetSelectedReportOMS, applied to the supply branch combo.
        /// </summary>
        private long GetSelectedSucursalAbastId()
        {
            var sucursalAbast = this.cmbSucursalAbast.SelectedItem as SucursalSelectionData;

            if (sucursalAbast == null)
                throw new BusinessException("Debe seleccionar la Sucursal de Abastecimiento por Defecto para guardar la configuración", ExceptionType.Guardar);

            return sucursalAbast.ID;
        }

        /// <summary>
        /// Same validation pattern, applied to the pickup branch combo.
        /// </summary>
        private long GetSelectedSucursalRetiroId()
        {
            var sucursalRetiro = this.cmbSucursalRetiro.SelectedItem as SucursalSelectionData;

            if (sucursalRetiro == null)
                throw new BusinessException("Debe seleccionar la Sucursal de Retiro por Defecto para guardar la configuración", ExceptionType.Guardar);

            return sucursalRetiro.ID;
        }

        /// <summary>
        /// Same validation pattern, applied to the remito document type combo.
        /// </summary>
        private long GetSelectedTipoDocRemitoId()
        {
            var tipoDocRemito = this.cmbTipoDoc.SelectedItem as TipoDocumento;

            if (tipoDocRemito == null)
                throw new BusinessException("Debe seleccionar el Tipo de Documento de Remito para guardar la configuración", ExceptionType.Guardar);

            return tipoDocRemito.IDTipoDocumento;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveConfigurations();
        }

        /// <summary>
        /// Branches excludes every branch whose ID already appears as an IdSucursal in the
        /// priorities. For example, branches 1, 2 and 3 with a priority saved for 2 leave 1 and 3
        /// available.
        /// </summary>
        private void LoadInitialParameterData()
        {
            this.BranchesByPriority = new ObservableCollection<PrioridadesOMSSelectionData>();
            this.BranchesByPriority.AddRange(GetBranchesPriorities());
            this.Branches = new ObservableCollection<SucursalSelectionData>(GetBranchesList().Where(x => !this.BranchesByPriority.Select(y => y.IdSucursal).Contains(x.ID)));
            RaisePropertyChange();
        }

        private List<PrioridadesOMSSelectionData> GetBranchesPriorities()
        {
            var branchesPriorities = Facade.GetBranchesPriorities();
            return branchesPriorities;
        }

        /// <summary>
        /// The properties are auto-properties that raise no notification themselves, so bindings
        /// only see replaced collections or selections after these calls.
        /// </summary>
        private void RaisePropertyChange()
        {
            this.RaisePropertyChanged("BranchesByPriority");
            this.RaisePropertyChanged("Branches");
            this.RaisePropertyChanged("SelectedBranch");
        }

        #endregion

        #region Events

        /// <summary>
        /// Appends the chosen branch at the end of the priority list, giving it the lowest
        /// priority, and removes it from the available list.
        /// </summary>
        private void AddSucursalButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedBranch == null)
                return;

            this.BranchesByPriority.Add(new PrioridadesOMSSelectionData { IdSucursal = this.SelectedBranch.ID, Nombre = this.SelectedBranch.Nombre });
            this.Branches.Remove(this.SelectedBranch);
            // Clearing the combo's edit value drops the selection of the branch that was just
            // removed from its source.
            CmbSucursalOrg.EditValue = null;
            RaisePropertyChange();
        }

        /// <summary>
        /// Passing -1 moves the row one place toward the top.
        /// </summary>
        private void RowUpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MoveSucursal(-1, sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Passing +1 moves the row one place toward the bottom.
        /// </summary>
        private void RowDownButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MoveSucursal(+1, sender);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void RowDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's Tag carries the row it belongs to.
                var rowData = (sender as FrameworkElement).Tag as PrioridadesOMSSelectionData;
                this.BranchesByPriority.Remove(rowData);
                // The branch returns to the available list as a new object holding only ID and
                // Nombre.
                this.Branches.Add(new SucursalSelectionData { ID = rowData.IdSucursal, Nombre = rowData.Nombre });
                // Only BranchesByPriority is notified here.
                this.RaisePropertyChanged(this, x => x.BranchesByPriority);                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
       

        /// <summary>
        /// Removes the row and reinserts it at its old index plus i, clamped to the list bounds.
        /// For [A, B, C], moving B up gives index 0 and [B, A, C]. Moving A up clamps -1 to 0, and
        /// moving C down clamps 3 to 2, so both leave the order unchanged.
        /// </summary>
        private void MoveSucursal(int i, object sender)
        {
            // With one row or none, there is nothing to reorder.
            if (this.BranchesByPriority.Count <= 1)
                return;

            var rowValues = (sender as FrameworkElement).Tag as PrioridadesOMSSelectionData;
            var indx = this.BranchesByPriority.IndexOf(rowValues);
            
            // The removal happens before the bounds check, so Count below is one less than the
            // original size.
            this.BranchesByPriority.Remove(rowValues);
            
            var nextIndx = indx + i;

            //si se pasa hacia arriba, asignele la posición 0.
            if (nextIndx < 0)
                nextIndx = 0;

            //si se pasa hacia la ultima posición de la lista, se le asigna la ultima posición.
            if (nextIndx >= this.BranchesByPriority.Count)
                nextIndx = this.BranchesByPriority.Count;

            // Inserting at an index equal to Count appends the row to the end.
            this.BranchesByPriority.Insert(nextIndx, rowValues);
            this.RaisePropertyChanged(this, x => x.BranchesByPriority);
        }

        #endregion

    }
}
