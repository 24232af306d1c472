/*
 * Popup that takes an outlet price code for one article barcode and decodes it through the Facade
 * into a price and currency pair. It closes with CasoResult true once the code decodes to a
 * non-zero price. The decoded tuple is public, so the caller can read it after the popup closes.
 */
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileLio.Commons.UI.Misc
{
    public partial class IngresoPrecioProductoOutlet : CasoUso
    {
        public Tuple<decimal,string> codigoPrecioYMonedaDesencoded { get; set; }
        private string codigoPrecioYMonedaEncoded { get; set; }
        private string codigoBarraArticulo { get; set; }
        public IngresoPrecioProductoOutlet(IIPointApp app, string codigoArticulo) : base(app)
        {
            this.IsModificationControlEnabled = false;
            this.codigoBarraArticulo = codigoArticulo;
            this.InitializeComponent();
            this.codigoPrecioMonedaOutlet.Focus();
            this.TextCodNoValido.Visibility = Visibility.Collapsed;
        }
        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            Close(null);
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The Accept button also reaches here without decoding anything, so the tuple
                    // then holds whatever the last Return left, possibly null.
                    this.CasoResult = true;
                    base.Close(wait);
                }
            }

            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        /// <summary>
        /// Only Return acts. The invalid-code label is hidden first, so it shows only for the code
        /// just entered.
        /// </summary>
        private void CodigoPrecio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.TextCodNoValido.Visibility = Visibility.Collapsed;
                this.codigoPrecioYMonedaEncoded = this.codigoPrecioMonedaOutlet.Text;
                this.codigoPrecioYMonedaDesencoded = Facade.DesencodedCodigoOutlet(codigoPrecioYMonedaEncoded, this.codigoBarraArticulo);

                // A null tuple or a price of 0 counts as invalid and keeps the popup open;
                // otherwise the same path as the Accept button closes it.
                if (this.codigoPrecioYMonedaDesencoded == null || this.codigoPrecioYMonedaDesencoded.Item1 == 0)
                    this.TextCodNoValido.Visibility = Visibility.Visible;
                else
                    Accept_Click(null,null);
            }
        }
    }
}
