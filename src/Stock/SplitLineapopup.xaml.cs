/*
 * A dialog that offers a quantity against a stored maximum and a description; it binds to its own
 * properties, and the caller reads Cantidad after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Interaction logic for SplitLineaPopup.xaml
    /// </summary>
    public partial class SplitLineaPopup : Window
    {
        public decimal Cantidad { get; set; }
        public decimal Maximo { get; set; }
        public string Descripcion { get; set; }

        private SplitLineaPopup()
        {
            this.InitializeComponent();
        }

        public SplitLineaPopup(Window owner, decimal maximo)
            : this()
        {
            Maximo = maximo;

            try
            {
                // A failure to set the owner is ignored, so the dialog still opens without one.
                this.Owner = owner;
            }
            catch { }

            // Bindings resolve against this window's own properties.
            this.DataContext = this;
            UIHelper.FocusFirstEnabledControl(this.ValidationContainer);
        }

        #region Eventos

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult makes ShowDialog return true; any exception here goes to
                // the shared handler.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
