/*
 * Shows a grid of order lines for bulk remito sending, where the user ticks lines one by one, all
 * visible rows or all rows, and reports the outcome through Accepted once the hosting window
 * closes. The lines come in through the constructor, and their Selected flags are changed in
 * place, so the caller reads the same objects afterwards to see which ones were chosen. Both exit
 * buttons hide the control, set Accepted and close the parent Window.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.OMS.OrderPcikupPopup
{
    /// <summary>
    /// Interaction logic for BulkRemitoProcessingPopup.xaml
    /// </summary>
    public partial class BulkRemitoProcessingPopup : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public IEnumerable<OrdenWebLineaSelectionData> ReserveLines { get; set; }
        public bool Accepted { get; set; }

        public BulkRemitoProcessingPopup()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// ReserveLines is assigned before InitializeComponent and announced after it, so bindings
        /// created while the XAML loads can read the lines.
        /// </summary>
        public BulkRemitoProcessingPopup(IEnumerable<OrdenWebLineaSelectionData> lineas)
        {
            this.ReserveLines = lineas;
            this.InitializeComponent();

            this.RaisePropertyChanged("ReserveLines");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void FinishRemittanceClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            Window parentWindow = this.Parent as Window;

            // The count picks the prompt: 0 gives the no-selection text, 1 the singular text, and
            // 3 gives the plural text with the number filled in.
            var selectedLines = this.ReserveLines.Where(x => x.Selected).Count();

            string message = "";
            switch (selectedLines)
            {
                case 0:
                    message = "No se han seleccionado remitos para procesar"; break;
                case 1:
                    message = string.Format("Se va a enviar {0} remito \n ¿Desea coninuar?", selectedLines); break;
                default:
                    message = string.Format("Se van a enviar {0} remitos \n ¿Desea coninuar?", selectedLines); break;
            }

            // Accepted mirrors the answer to the confirmation, and the window closes either way,
            // so the prompt never leads back to the grid.
            if (MessageHandler.ShowConfirmationMessage(parentWindow, message))
            {
                this.Accepted = true;
            }
            else
            {
                this.Accepted = false;
            }

            parentWindow.Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            Window parentWindow = this.Parent as Window;

            this.Accepted = false;
            parentWindow.Close();
        }

        /// <summary>
        /// Ticks only the rows the grid helper returns as visible, so a filtered grid selects just
        /// the matching lines; nothing is ticked when the view is not a TableView.
        /// </summary>
        private void RemitAllVisibleClick(object sender, RoutedEventArgs e)
        {
            TableView tableView = this.MainBulkRemitoProcessingGrid.View as TableView;
            if (tableView != null)
            {

                foreach (var item in GridControlHelper.GetVisibleRows<OrdenWebLineaSelectionData>(this.MainBulkRemitoProcessingGrid))
                {
                    item.Selected = true;
                }
            }
            // RefreshData makes the grid show the Selected values that were set outside of it.
            this.MainBulkRemitoProcessingGrid.RefreshData();
        }


        private void RemitAllClick(object sender, RoutedEventArgs e)
        {
            // Unlike the visible-rows button, this reaches every line, including those hidden by a
            // grid filter.
            this.ReserveLines.ToList().ForEach(x => x.Selected = true);
            this.MainBulkRemitoProcessingGrid.RefreshData();
        }

        private void RemoveRemitAllClick(object sender, RoutedEventArgs e)
        {
            this.ReserveLines.ToList().ForEach(x => x.Selected = false);
            this.MainBulkRemitoProcessingGrid.RefreshData();
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
