/*
 * Popup control for marking web order lines as reserved, either with selection buttons or by
 * scanning articles into a suggest box. Lines carry a Selected flag; the buttons set it for all
 * lines, for the rows visible under the grid's filter, or clear it, and each action refreshes the
 * grid because the lines are updated in place. Confirming counts the selected lines, asks the
 * user, stores the answer in Accepted and closes the hosting window. The grid can also be exported
 * to Excel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using MileLio.Commons.UI.Util;
using MileLio.Common.BL;
using MileLio.Commons.Utils;
using MileLio.Common.BL.Utils;
using MileLio.Entities;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using System.Windows;
using DevExpress.Xpf.Bars;

namespace MileLio.Commons.UI.OMS.ReservePopups
{
    /// <summary>
    /// Interaction logic for MassiveReservePopup.xaml
    /// </summary>
    public partial class MassiveReservePopup : UserControl , INotifyPropertyChanged
    {
        public MassiveReservePopup()
        {
            InitializeComponent();

        }

        public IEnumerable<OrdenWebLineaSelectionData> ReserveLines { get; set; }
        public bool Accepted { get; set; }
        public MassiveReservePopup(IEnumerable<OrdenWebLineaSelectionData>  lineas)
        {
            // Lines are assigned before InitializeComponent so bindings built from the XAML see
            // them; the later change event refreshes any that read the property earlier.
            this.ReserveLines =  lineas ;
            InitializeComponent();

            RaisePropertyChanged("ReserveLines");
        }
        public event PropertyChangedEventHandler PropertyChanged;
        // Confirmar reservado
        private void FinishReserveClick(object sender, RoutedEventArgs e)
        {
            // Hides the control before asking; the count includes selected lines hidden by the
            // grid filter, so 5 selected lines with 2 filtered out still shows 5.
            this.Visibility = Visibility.Collapsed;

            Window parentWindow = this.Parent as Window;
            var selectedItems = ReserveLines.Where(x => x.Selected).Count();
            if (MessageHandler.ShowConfirmationMessage(parentWindow, string.Format("Se van a marcar como reservadas {0} lineas \n ¿Confirmar?",selectedItems )))
            {
                Accepted = true;
            }            
            else
            {
                Accepted = false;
            }
            parentWindow.Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            Window parentWindow = this.Parent as Window;
            Accepted = false;
            parentWindow.Close();
        }

        private void ReserveAllVisible(object sender, RoutedEventArgs e)
        {
            TableView tableView = this.MainReserveLineGrid.View as TableView;
            if (tableView != null)
            {
                foreach (var row in GridControlHelper.GetVisibleRows<OrdenWebLineaSelectionData>(this.MainReserveLineGrid))
                {
                    row.Selected = true;
                }
            }
            MainReserveLineGrid.RefreshData();
        }
        #region RaisePropertyChanged

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        private void RemoveReserveAll(object sender, RoutedEventArgs e)
        {
            this.ReserveLines.ToList().ForEach(x => x.Selected = false);
            MainReserveLineGrid.RefreshData();
        }

        private void ReserveAll(object sender, RoutedEventArgs e)
        {
            this.ReserveLines.ToList().ForEach(x => x.Selected = true );
            MainReserveLineGrid.RefreshData();
        }
        /// <summary>
        /// Runs on each key press in the scan box but acts only on Return or Tab with non-blank
        /// trimmed text; other keys let typing continue.
        /// </summary>
        private void BtnMassiveReservePopup_KeyDown(object sender, KeyEventArgs e)
        {
            AutoSuggestEdit sugesstEdit = (AutoSuggestEdit)sender;
            string text = sugesstEdit.Text.Trim();
            if (StringUtils.IsNullOrWhiteSpace(text))
                return;
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // Shows the scanned column once a scan happens, if it was hidden.
                if (!GridColumnEscaneados.Visible)
                    GridColumnEscaneados.Visible = true;
                // Only rows visible under the current filter are handed to the scan, so lines
                // filtered out cannot be matched.
                OMSPickingHelper.ScanArticle(GridControlHelper.GetVisibleRows<OrdenWebLineaSelectionData>(this.MainReserveLineGrid), text);
                ((System.Windows.Media.Animation.Storyboard)AddOKImage.Resources["FadeOutOKImage"]).Begin();
                RaisePropertyChanged("ReserveLines");
                this.MainReserveLineGrid.RefreshData();
                // Clearing the box readies it for the next scan.
                BtnMassiveReservePopup.Text = "";
            }
        }
        public void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Export failures are handed to ExceptionHandler instead of escaping the click
                // handler.
                GridControlHelper.ExportGridToExcel(e.Item);
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this, null);
            }
        }
    }
}
