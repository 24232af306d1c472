/*
 * Handles the control events of a delivery-note edit form. A toggle puts the form into a control
 * mode and remembers the action that was active before, so leaving control mode can restore it.
 * Finishing control compares each article's quantity to send with its controlled count and may
 * show a differences popup whose result can replace the note's lines. Other handlers keep
 * references to child controls as they initialize, add or remove article lines while keeping
 * `ListArticulos` and `Actual.Lineas` in step, and react to branch, type, tab and price-visibility
 * changes. Stock alerts are collected into an error popup.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL;
using MileLio.Common.BL.Model;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Labels = MileLio.Commons.UI.Properties.Labels;
using Window = System.Windows.Window;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Lógica de interacción para RemitoEdit.xaml
    /// </summary>
    public partial class RemitoEdit : EntityEditForm<Remito>
    {
        /// <summary>
        /// Enters control mode. `AccionPrevia` is saved only when the current action is not already
        /// `Controlar`, so a repeated Checked event cannot overwrite the saved action with
        /// `Controlar` itself. The unchecked handler relies on that saved action to restore the
        /// form.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    if (Accion != AccionRemito.Controlar)
                        AccionPrevia = Accion;
                    
                    ToggleButtonCheckControl = true;
                    this.RaisePropertyChanged(this, x => x.ToggleButtonCheckControl);
                    Accion = AccionRemito.Controlar;
                    UpdateEstado();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Leaves control mode by restoring the action saved when it was entered. `UpdateEstado`
        /// then re-evaluates the form for that action.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    ToggleButtonCheckControl = false;
                    this.RaisePropertyChanged(this, x => x.ToggleButtonCheckControl);
                    Accion = AccionPrevia;
                    UpdateEstado();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// If every article's sent quantity matches its controlled count, control ends at once by
        /// unchecking the toggle. If any differ, the differences popup decides what happens next.
        /// When the user chooses to keep controlling, the grid refreshes and the toggle stays
        /// checked. Otherwise the note's lines are replaced with the popup's resulting lines before
        /// the toggle is unchecked.
        /// </summary>
        private void bFinalizarControl_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Example: an article with `CantidadEnviar` 5 and `Control` 4 opens the popup,
                    // while all-equal counts skip it.
                    if (ListArticulos.Where(x => x.CantidadEnviar != x.Control).Any())
                    {
                        // The last argument is true only while the note is still a draft
                        // (`BORRADOR`).
                        CasoUso controlDif = new ControlDiferenciasRemitos(App, ListArticulos, Actual.Lineas, Actual.EstadoRemito == EstadoRemito.BORRADOR);

                        controlDif.ShowPopup(ContainerWindow, waitCursor);

                        if ((controlDif as ControlDiferenciasRemitos).continuarControl)
                        {
                            MainGrid.RefreshData();
                            return;
                        }

                        MainGrid.RefreshData();
                        Actual.Lineas = (controlDif as ControlDiferenciasRemitos).LineasReales;
                    }

                    // Unchecking from code raises `ToggleButton_Unchecked`, which restores the
                    // previous action and state.
                    toggleB.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void tglBtnDetalle_Initialized_1(object sender, EventArgs e)
        {
            // Keeps the toggle so `bFinalizarControl_ItemClick` can uncheck it programmatically.
            toggleB = sender as ToggleButton;
        }

        private void SelArticulo_Initialized(object sender, EventArgs e)
        {
            // SearchArticuloByCode and ControlsToFocus use this reference to the article selector.
            _artSelection = sender as EntitySelectionEdit;
        }

        private void TxtCantArticulo_Initialized(object sender, EventArgs e)
        {
            // OnAddArticulo uses this reference to focus the quantity again.
            _cant = sender as DevExpress.Xpf.Editors.TextEdit;
        }

        /// <summary>
        /// Removes the focused article from both the displayed list and the entity's lines, so the
        /// two stay consistent. With no focused row, nothing happens.
        /// </summary>
        private void bRemoveArticulo_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                ArticuloRemito articulo = GrdArticulos.GetFocusedItem<ArticuloRemito>();
                if (articulo == null)
                    return;
                ListArticulos.Remove(articulo);
                Actual.Lineas.Remove(articulo.Linea);
                // Marks the form as modified so the removal counts as an unsaved change.
                this.SetModified(this.GrdArticulos);
                GrdArticulos.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TxtCantArticulo_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Enter key adds the article. Other keys pass through untouched.
            if (e.Key != System.Windows.Input.Key.Enter)
                return;
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                    AddArticulo(wait);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void CmbSucursal_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // These guards skip the refresh while there is no entity, while it is being set, or
            // while a change is already being raised. This prevents re-entrant updates when the
            // selection changes from code.
            if (Actual == null || IsSettingActual || _IsRaisingActual)
                return;
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                    RaiseActualChanged(wait);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void TipoRemitoRadioButton_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Same guard as the branch handler, so only user-driven changes update the note type.
            if (Actual == null || IsSettingActual || _IsRaisingActual)
                return;
            try
            {
                UpdateTipoRemito(Actual);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }
        
        /// <summary>
        /// Shows the barcode and size columns only when at least one line has a size whose
        /// `IDTalle` is positive. With no lines, or only lines without sizes, both columns are
        /// hidden.
        /// </summary>
        private void SetColumnsVisibility()
        {
            if (Actual == null)
                return;

            var col_codigo = "Linea.SKUEmpresa.CodigoInterno.CodigoBarras";
            var col_talle = "SKUHelper_Talle";
            
            GrdArticulos.Columns[col_codigo].Visible = Actual.Lineas.Where(x => x.SKUEmpresa.SKU.Talle != null && x.SKUEmpresa.SKU.IDTalle > 0).Any();
            GrdArticulos.Columns[col_talle].Visible = Actual.Lineas.Where(x => x.SKUEmpresa.SKU.Talle != null && x.SKUEmpresa.SKU.IDTalle > 0).Any();
        }
        
        private void TglBtnVerPrecios_Checked(object sender, RoutedEventArgs e)
        {
            VerPrecios = true;
            this.RaisePropertyChanged(nameof(VerPrecios));
        }

        private void TglBtnVerPrecios_Unchecked(object sender, RoutedEventArgs e)
        {
            VerPrecios = false;
            this.RaisePropertyChanged(nameof(VerPrecios));
        }

        /// <summary>
        /// Returns null when the parameter does not require a user. Otherwise it asks for
        /// authorization from a user in one of the document type's authorized roles. On approval it
        /// saves the authorization and returns that user; on cancel it throws an Information-level
        /// `BusinessException`, which callers must handle to abort.
        /// </summary>
        public Usuario SolicitarUsuarioSiCorresponde()
        {
            if (ParamSolicitarUsuarioAlSurtirORecepcionar)
            {
                var rolids = TipoDocumento.RolesAutorizados.Select(x => x.GetEntityID()).ToList();

                var autwin = new AutorizacionWindow(App, ContainerWindow, Actual, Properties.Labels.RemitoAutorizacionSurtido, String.Format(Labels.AutorizacionWindow_Denegado, TipoDocumento.Nombre), queryHelper: _QueryHelper, rolesids: rolids);

                if (autwin.ShowWindowDialog().GetValueOrDefault())
                {
                    Usuario usr = autwin.UsuarioAutorizado;

                    Facade.SaveAutorizacion(autwin.Autorizacion);

                    return usr;
                }
                else
                    throw new BusinessException("Se cancelo la autorizacion", ExceptionType.Information);
            }

            return null;
        }

        private void tabDocumentos_Loaded(object sender, RoutedEventArgs e)
        {
            // The attachments control is shown only for entities that have already been saved.
            if (!Actual.IsNewEntity())
            {
                ArchControl.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Switches the layout by tab. The `Adjuntos` tab hides the articles group and gives the
        /// attachments control the form's full height. The check compares header text, so renaming
        /// that header changes this behaviour.
        /// </summary>
        private void HeaderTabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            DXTabControl tabControl = sender as DXTabControl;

            var x = tabControl.SelectedItem as DXTabItem;

            if (x == null || GrpBoxArticulos == null)
            {
                return;
            }

            if (x.Header.ToString() == "Adjuntos")
            {
                GrpBoxArticulos.Visibility = Visibility.Collapsed;
                ArchControl.Height = (this.ActualHeight);
            }
            else
            {
                GrpBoxArticulos.Visibility = Visibility.Visible;
            }
        }

        private async Task<object> SearchMatchingArticulos(string searchText)
        {
            // Always completes with null.
            return null;
        }

        private void BtnCloseCuadroErrores_Click(object sender, MouseButtonEventArgs e)
        {
            MensajesErrorPopup.IsOpen = false;
        }

        /// <summary>
        /// Gathers the non-empty alert messages of articles flagged to show a stock alert. A null
        /// article list counts as empty. The popup opens when there is at least one message and
        /// closes otherwise, so calling this again also clears alerts that have been resolved.
        /// </summary>
        private void ChequearYMostrarErroresStock()
        {
            List<string> mensajesError = ListArticulos?
                .Where(x => x.MostrarAlertaStock)
                .Select(x => x.AlertaStockMessage)
                .Where(msg => !string.IsNullOrEmpty(msg))
                .ToList() ?? new List<string>();

            if (mensajesError.Any())
            {
                ListMensajesError.ItemsSource = mensajesError;
                MensajesErrorPopup.IsOpen = true;
            }
            else
            {
                MensajesErrorPopup.IsOpen = false;
            }
        }
   }
}
