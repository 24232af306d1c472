/*
 * A settings screen for RMA that fills five combo boxes with branches, POS terminals, billing
 * document types and two kinds of report layouts, then preselects the values stored in the RMA
 * parameters. The POS list depends on the chosen branch and is reloaded whenever the branch
 * selection changes. Saving reads all five selections first, turning any empty one into a warning,
 * and only then writes each value to its named row in Parametros_RMA.
 */
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// Interaction logic for ParametrosRMA.xaml
    /// </summary>
    public partial class ParametrosRMA : CasoUso
    {
        public ParametrosRMA(IIPointApp app) : base(app)
        {
            InitializeComponent();

            // All four lists are loaded before the defaults are applied, because each saved value
            // is located by its index within the list bound to its combo box.
            var branchesList = this.GetBranchesList();
            var tiposDocFactura = this.GetTiposDocFacturas();
            // The type filter keeps only ReporteLayout items, which lets the casts in the default
            // lookups and in the save getters succeed.
            var reportRMAList = Facade.GetAllReprteLayout(null, TipoReporte.ParametrosRMA).Where(x => x is ReporteLayout).ToList();
            var reportEtiquetasList = Facade.GetAllReprteLayout(null, TipoReporte.Etiquetas).Where(x => x is ReporteLayout).ToList();

            //Sucursales
            this.cmbSucursalServicioTecnico.ItemsSource = branchesList;
            this.cmbTipoDocFacturacion.ItemsSource = tiposDocFactura;

            //Reports
            this.cmbReporteEtiquetas.ItemsSource = reportEtiquetasList;
            this.cmbReporteRMA.ItemsSource = reportRMAList;

            //Valores por defecto
            var parametrosRMA = Facade.GetParametrosRMA();
            // FindIndex returns -1 when the stored ID is not in the list, and an index of -1
            // leaves the combo box with no selection, so saving then stops with a warning until
            // the user picks a value.
            this.cmbSucursalServicioTecnico.SelectedIndex = branchesList.FindIndex(x => x.ID == parametrosRMA.IDSucursalServicioTecnico.ID);
            this.cmbTipoDocFacturacion.SelectedIndex = tiposDocFactura.FindIndex(x => x.IDTipoDocumento == parametrosRMA.IDTipoDocFacturacion);
            this.cmbReporteEtiquetas.SelectedIndex = reportEtiquetasList.FindIndex(x => (x as ReporteLayout).ID == parametrosRMA.IDReporteEtiqueta);
            this.cmbReporteRMA.SelectedIndex = reportRMAList.FindIndex(x => (x as ReporteLayout).ID == parametrosRMA.IDReporteRMA);
            //POS
            var sucIdForPosQuery = (this.cmbSucursalServicioTecnico.SelectedItem as SucursalSelectionData)?.GetSelectionEntityID();
            var posForBranch = this.GetPosFromSuc(sucIdForPosQuery).ToList();
            // The index comes from a list built with the same SearchPOS query that the branch
            // selection handler assigns as the POS items, so it matches that list's order.
            this.cmbPosFacturacion.SelectedIndex = posForBranch.FindIndex(x => x.ID == parametrosRMA.IDPosFacturacion.ID);
        }

        #region setup
        /// <summary>
        /// Devuele la lista de Sucursales disponibles
        /// </summary>
        /// <returns>Sucursales</returns>
        private List<SucursalSelectionData> GetBranchesList()
        {
            // The selection indexes in the constructor and the values read at save time both
            // depend on the order of this list.
            return Facade.SearchSucursales("", "", null, null, false, false).ToList();
        }

        private List<TipoDocumento> GetTiposDocFacturas()
        {
            // Document types flagged EsDevolucion are excluded, so only non-return types can be
            // chosen as the billing type.
            return Facade.GetTiposDocumento().Where(x => !x.EsDevolucion).ToList();
        }

        private List<PosSelectionData> GetPosFromSuc(EntityID<Sucursal> sucID)
        {
            return Facade.SearchPOS(sucID);
        }
        #endregion

        #region Save
        /// <summary>
        /// Each long is written as a quoted text value into the row whose Nombre_Parametro matches.
        /// The updates run in sequence, so an exception from one stops the ones after it. The RMA
        /// report ID comes before the labels report ID in the parameter order, and the call in
        /// SaveConfigurations keeps that order.
        /// </summary>
        private void UpdateDatabaseValues(long sucursalServicioTecnico, long posID, long tipoDocId, long reporteRMAId, long reporteEtiquetasId)
        {
            //Sucursal Servicio Tecnico
            this.Facade.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{sucursalServicioTecnico}' where Nombre_Parametro = 'SUCURSAL_SERVICIO_TECNICO_DEFAULT'", false);
            //Pos facturacion
            this.Facade.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{posID}' where Nombre_Parametro = 'POS_SUCURSAL_FACTURACION'", false);
            //TipoDoc facturacion
            this.Facade.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{tipoDocId}' where Nombre_Parametro = 'ID_TIPO_DOCUMENTO_DEFAULT'", false);
            //Reporte RMA
            this.Facade.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{reporteRMAId}' where Nombre_Parametro = 'ID_REPORTE_RMA_DEFAULT'", false);
            //Reporte etiquetas
            this.Facade.ExecuteNonSelectSQL($"update Parametros_RMA set Valor_Parametro = '{reporteEtiquetasId}' where Nombre_Parametro = 'ID_REPORTE_ETIQUETAS'", false);
        }

        private void SaveConfigurations()
        {
            using (WaitCursorHelper waitCursor = this.WaitCursor())
            {
                // All five getters run before any update, so a missing selection raises its
                // BusinessException before anything is written.
                try
                {
                    long selectedSucServicioTecnico = this.GetSelectedSucursalServicioTecnicoId();
                    long selectedPosId = this.GetSelectedPosId();
                    long selectedTipoDoc = this.GetSelectedTipoDocFacturacionId();
                    long selectedReporteEtiquetasRMA = this.GetSelectedReporteEtiquetasRMA();
                    long selectedReporteRMA = this.GetSelectedReportRMA();

                    this.UpdateDatabaseValues(selectedSucServicioTecnico, selectedPosId, selectedTipoDoc, selectedReporteRMA, selectedReporteEtiquetasRMA);
                    // The confirmation is shown only after all five updates return without an
                    // exception.
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Configuracion guardada", waitCursor);
                }
                catch (Exception ex)
                {
                    // This catches both the selection warnings from the getters and failures from
                    // the updates, and reports them in the same way.
                    ExceptionHandler.HandleException(ex, this.ContainerWindow, waitCursor);
                }
            }
        }

        #region GetValues
        /// <summary>
        /// This and the four getters below share one rule: an empty selection, or an item of
        /// another type, throws a Warning BusinessException naming the missing field, and otherwise
        /// the item's ID is returned.
        /// </summary>
        private long GetSelectedSucursalServicioTecnicoId()
        {
            var selectedItem = this.cmbSucursalServicioTecnico.SelectedItem as SucursalSelectionData;
            if (selectedItem == null)
                throw new BusinessException("Debe seleccionar la Sucursal Principal de Servicio Técnico para poder guardar la configuración.", ExceptionType.Warning);
            else
                return selectedItem.ID;
        }

        private long GetSelectedPosId()
        {
            var selectedItem = this.cmbPosFacturacion.SelectedItem as PosSelectionData;
            if (selectedItem == null)
                throw new BusinessException("Debe seleccionar el POS de facturación para poder guardar la configuración.", ExceptionType.Warning);
            else
                return selectedItem.ID;
        }
        /// <summary>
        /// This getter returns IDTipoDocumento rather than an ID property, the same key the
        /// constructor uses to preselect the stored billing type.
        /// </summary>
        private long GetSelectedTipoDocFacturacionId()
        {
            var selectedItem = this.cmbTipoDocFacturacion.SelectedItem as TipoDocumento;
            if (selectedItem == null)
                throw new BusinessException("Debe seleccionar el Tipo de Documento de facturación para poder guardar la configuración.", ExceptionType.Warning);
            else
                return selectedItem.IDTipoDocumento;
        }

        private long GetSelectedReporteEtiquetasRMA()
        {
            var selectedItem = this.cmbReporteEtiquetas.SelectedItem as ReporteLayout;
            if (selectedItem == null)
                throw new BusinessException("Debe seleccionar el Reporte de Etiquetas para poder guardar la configuración.", ExceptionType.Warning);
            else
                return selectedItem.ID;
        }

        private long GetSelectedReportRMA()
        {
            var selectedItem = this.cmbReporteRMA.SelectedItem as ReporteLayout;
            if (selectedItem == null)
                throw new BusinessException("Debe seleccionar el Reporte recepción de RMA para poder guardar la configuración.", ExceptionType.Warning);
            else
                return selectedItem.ID;
        }
        #endregion GetValues
        #endregion Save

        #region Events
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.SaveConfigurations();
        }

        /// <summary>
        /// Changing the branch replaces the POS choices with the terminals that SearchPOS returns
        /// for the new branch, so the POS picked for billing comes from that branch's list.
        /// </summary>
        private void cmbSucursalServicioTecnico_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedBranch = this.cmbSucursalServicioTecnico.SelectedItem as SucursalSelectionData;
            var posForBranch = this.GetPosFromSuc(selectedBranch.GetSelectionEntityID()).ToList();
            this.cmbPosFacturacion.ItemsSource = posForBranch;
        }
        #endregion
    }
}
