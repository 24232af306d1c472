/*
 * Dialog window that asks for a serial or lot number for one product and reports it through
 * SerieLote and DialogResult. Enter accepts the typed value once ValidarSerieLote passes. The
 * search button opens ConsultaSerieLote for the same product and accepts its choice directly.
 * Escape clears the value and closes with a false result. The window is its own DataContext, so
 * SerieLote is the bound text.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for IngresoNumeroSerie.xaml
    /// </summary>
    public partial class IngresoNumeroSerie : Window
    {
        public string SerieLote { get; set; }
        public IIPointApp App { get; protected set; }

        long IdProducto;

        public IngresoNumeroSerie(IIPointApp pApp, long pIdProducto)
        {
            this.App = pApp;
            this.IdProducto = pIdProducto;
            this.DataContext = this;
            this.InitializeComponent();
            this.TxtEdtSerieLote.Focus();
        }

        /// <summary>
        /// Returns false for a blank value. When lot stock management is off, any non-blank value
        /// passes. When it is on, the value must be in stock for IdProducto; otherwise the
        /// not-found label is shown and the text is selected so the user can retype it.
        /// </summary>
        private bool ValidarSerieLote()
        {
            if (StringUtils.IsNullOrWhiteSpace(SerieLote))
            {
                return false;
            }

            if (PrincipalBase.GestionStockPorLoteHabilitado)
            {
                if (Util.DummyData.GetInstance().IsSerieLoteEnStock(IdProducto, SerieLote))
                {
                    this.SerieLoteNoEncontrado.Visibility = Visibility.Collapsed;
                    return true;
                }
                else
                {
                    this.SerieLoteNoEncontrado.Visibility = Visibility.Visible;
                    TxtEdtSerieLote.SelectAll();
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        #region Event Handlers

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    // Clearing SerieLote means a caller reading it after a false result sees an
                    // empty string, not a partial entry.
                    this.SerieLote = string.Empty;
                    this.DialogResult = false;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void SearchSeriesLotes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConsultaSerieLote consulta = new ConsultaSerieLote(this.App, this.IdProducto);
                consulta.ShowPopup(this, null);
                // A series picked from the list skips ValidarSerieLote. Closing the list without a
                // choice leaves this dialog open.
                if (!StringUtils.IsNullOrWhiteSpace(consulta.SelectedSerie))
                {
                    this.SerieLote = consulta.SelectedSerie;
                    this.DialogResult = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private void TxtSerieLote_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    // While validation fails, DialogResult stays unset and the window stays open
                    // for another try.
                    if (StringUtils.IsNullOrWhiteSpace(SerieLote) == false && ValidarSerieLote())
                    {
                        this.DialogResult = true;
                        this.Close();
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        #endregion
    }
}
