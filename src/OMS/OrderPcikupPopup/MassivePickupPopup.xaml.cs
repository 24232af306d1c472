/*
 * Popup control that lists web orders for pickup in a grid and lets the user mark them through
 * their Selected flag: all at once, only the rows the grid currently shows, or none. On confirm it
 * counts the marked orders, asks for confirmation, records the answer in Accepted and closes its
 * hosting window; cancel closes with Accepted false. Because the orders raise no change events,
 * every marking step ends with RefreshData so the grid shows the new flags.
 */
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.UI.OMS.Notifications;
using MileLio.Commons.UI.Util;
using MileLio.Common.BL;
using MileLio.Commons.Utils;
using MileLio.Common.BL.Utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.OMS.OrderPcikupPopup
{
    /// <summary>
    /// Interaction logic for MassivePickupPopup.xaml
    /// </summary>
    public partial class MassivePickupPopup : UserControl, INotifyPropertyChanged
    {
        public MassivePickupPopup()
        {
            InitializeComponent();

        }

        public IEnumerable<WebOrderNotification> PickupNotifications { get; set; }
        public bool Accepted { get; set; }
        public MassivePickupPopup(IEnumerable<WebOrderNotification> pickupOrders)
        {
            // The collection is assigned before InitializeComponent so bindings created while the
            // XAML loads already find it; the change event afterwards covers bindings that read it
            // earlier.
            this.PickupNotifications =  pickupOrders ;
            InitializeComponent();

            RaisePropertyChanged("PickupNotifications");

        }
        #region RaisePropertyChanged

        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        private void ReserveAllVisible(object sender, RoutedEventArgs e)
        {
            // Marks only rows left visible by the grid's current filter; if the view is not a
            // TableView nothing is marked, but the grid is still refreshed.
            TableView tableView = this.MainPickupNotificationGrid.View as TableView;
            if (tableView != null)
            {
                foreach (var row in GridControlHelper.GetVisibleRows<WebOrderNotification>(this.MainPickupNotificationGrid))
                {
                    row.Selected = true;
                }
            }
            MainPickupNotificationGrid.RefreshData();
        }
        private void RemoveReserveAll(object sender, RoutedEventArgs e)
        {
            this.PickupNotifications.ToList().ForEach(x => x.Selected = false);
            MainPickupNotificationGrid.RefreshData();
        }

        private void ReserveAll(object sender, RoutedEventArgs e)
        {
            this.PickupNotifications.ToList().ForEach(x => x.Selected = true);
            MainPickupNotificationGrid.RefreshData();
        }
        // Confirmar reservado
        private void FinishReserveClick(object sender, RoutedEventArgs e)
        {
            // Hides the control before the dialog opens. The count covers every order whose
            // Selected flag is set, including rows filtered out of view.
            this.Visibility = Visibility.Collapsed;

            // Expects the control to be the direct content of a Window, which is closed whichever
            // answer is given.
            Window parentWindow = this.Parent as Window;
            var selectedItems = PickupNotifications.Where(x => x.Selected).Count();
            if (MessageHandler.ShowConfirmationMessage(parentWindow, string.Format("Se van a retirar {0} \n ¿Confirmar?", selectedItems)))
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
    }
}
