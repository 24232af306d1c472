/*
 * Looks up a gift card when Enter is pressed in the reference box and shows the result through the
 * bound Vale property. A found card is converted to selection data. A card known only by its state
 * gets a fresh Vale holding the cancelled, used and expiry values. No result at all resets Vale
 * and shows a three-second snackbar message. Each lookup ends by raising the Vale change and
 * selecting the text for the next entry.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Entities;
using MileLio.Commons.UI.Controls;
using System;
using MileLio.Commons.Exceptions;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Utils;
using System.Windows.Input;
using MileLio.Common.BL;
using MileLio.Common.BL.ParamObjects;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Util;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for ConsultaGiftCard.xaml
    /// </summary>
    public partial class ConsultaGiftCard : CasoUso
    {
        public ValeSelectionData Vale { get; set; }

        public ConsultaGiftCard(IIPointApp app) : base(app)
        {
            // Vale is never null after construction, so the bindings have an object to read before
            // the first search.
            this.Vale = new ValeSelectionData();
            this.IsModificationControlEnabled = false;
            this.InitializeComponent();
            this.TxtReferenciaGiftCard.Focus();
        }

        private void TxtReferenciaGiftCard_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    using (new WaitCursorHelper(this))
                    {
                        // A blank reference returns early, and the using block still restores the
                        // cursor.
                        if (string.IsNullOrWhiteSpace(TxtReferenciaGiftCard.Text))
                            return;

                        SearchValeParam searchVale = App.Facade.SearchVale(TxtReferenciaGiftCard.Text);

                        if (searchVale != null && searchVale.Vale != null)
                            this.Vale = (ValeSelectionData)this.Vale.CreateSelectionDataFromEntity(searchVale.Vale);

                        // Here the search knew the card's state but returned no entity, so only
                        // the status flags and the expiry date are filled in.
                        if (searchVale != null && searchVale.Vale == null)
                        {
                            this.Vale = new ValeSelectionData();
                            this.Vale.Cancelado = searchVale.EstadoVale == EstadoVale.Cancelado;
                            this.Vale.Utilizado = searchVale.EstadoVale == EstadoVale.Utilizado;
                            this.Vale.Vencimiento = searchVale.FechaVencimiento;
                        }
                        
                        // Besides a null search result, this also covers a conversion above that
                        // yields null.
                        if (Vale == null || searchVale == null)
                        {
                            this.Vale = new ValeSelectionData();
                            SnackbarOne.MessageQueue?.Enqueue("Gift Card no encontrada", null, null, null, false, true, TimeSpan.FromSeconds(3));
                        }

                        RaisePropertyChanged("Vale");
                        TxtReferenciaGiftCard.SelectAll();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }            
        }
    }
}
