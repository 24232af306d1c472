/*
 * Lists pending web orders in a grid, filters them by client name, order type and reference, and
 * opens a chosen order for editing. The app constructor fills PendingWebOrders and binds it to the
 * grid. Each text box or combo handler stores its value in a query property and calls
 * QueryUpdated, which rebuilds the grid from the full list. A row's button passes that order's
 * bill ID and its client's identity document to App.LoadOrderEditingOMS. Observation text blocks
 * change colour on hover and open their text in a viewer when clicked.
 */
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.OMS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Common.BL.Utils;

namespace MileLio.Commons.UI.OMS
{
    public partial class PendingOrdersOMS: CasoUso
    {
        #region Properties
        private string RefQuery { get; set; }
        private string ClientNameQuery { get; set; }
        private OrderType? OrderTypeQuery { get; set; }
        private OrdenWeb SelectedWebOrder { get; set; }
        private List<OrdenWeb> PendingWebOrders { get; set; }
        #endregion

        #region Constructores
        public PendingOrdersOMS()
        {
            InitializeComponent();
            // Sets the column to 30% of the primary screen width; on a 1920-pixel screen that is
            // 1920 - 1344 = 576.
            AlignmentColumn.Width = SystemParameters.PrimaryScreenWidth - SystemParameters.PrimaryScreenWidth * 0.7;
        }

        public PendingOrdersOMS(IIPointApp app) : base(app)
        {
            InitializeComponent();
            // The list must exist before LoadPendingOrders runs, because that method only adds to
            // it.
            PendingWebOrders = new List<OrdenWeb>();
            LoadPendingOrders();
            // Fixed width of 660, unlike the screen-based width in the parameterless constructor.
            AlignmentColumn.Width = 1140 - 480;
            // Selects the last entry of the type combo.
            OrderTypeCombo.SelectedIndex = OrderTypeCombo.Items.Count - 1;
        }

        /// <summary>
        /// Builds three orders, each with its own ID, type, observation and client looked up by ID,
        /// then binds the list to the grid.
        /// </summary>
        private void LoadPendingOrders()
        {
            // TEST
            OrdenWeb testWebOrder = new OrdenWeb(Facade.Sucursal, OrderType.DELIVERY, 6980620, 111, null);
            testWebOrder.ID = 178412;
            testWebOrder.Type = OrderType.DELIVERY;
            testWebOrder.Observation = "testtest";
            testWebOrder.Client = Facade.GetClienteRetailByID(12);
            PendingWebOrders.Add(testWebOrder);
            
            OrdenWeb testWebOrder2 = new OrdenWeb(Facade.Sucursal, OrderType.PICKUP, 6980621, 111, null);
            testWebOrder2.ID = 11239;
            testWebOrder2.Type = OrderType.PICKUP;
            testWebOrder2.Observation = "test2";
            testWebOrder2.Client = Facade.GetClienteRetailByID(32);
            PendingWebOrders.Add(testWebOrder2);

            OrdenWeb testWebOrder3 = new OrdenWeb(Facade.Sucursal, OrderType.DELIVERY, 6980460, 111, null);
            testWebOrder3.ID = 21439;
            testWebOrder3.Type = OrderType.DELIVERY;
            testWebOrder3.Observation = "test3";
            testWebOrder3.Client = Facade.GetClienteRetailByID(10038);
            PendingWebOrders.Add(testWebOrder3);

            WebOrdersGrid.ItemsSource = PendingWebOrders;
        }

        private void QueryUpdated()
        {
            // Always starts from the full list, so earlier filter results never carry over and all
            // three filters are applied again on every call.
            List<OrdenWeb> OrderList = PendingWebOrders;

            // The name filter has three passes, and each later pass runs only when the one before
            // found nothing. First names are checked first, then surnames, then any substring of
            // the full name. For example, a query that begins only a surname gets through the
            // second pass.
            if(ClientNameQuery != string.Empty && ClientNameQuery != null)
            {
                List<OrdenWeb> filteredList = OrderList.Where(x => x.Client.Nombre.ToLowerInvariant().StartsWith(ClientNameQuery.ToLowerInvariant())).ToList();
                if(filteredList.Count == 0)
                {
                    filteredList = OrderList.Where(x => (x.Client as ClienteRetail).Apellido.ToLowerInvariant().StartsWith(ClientNameQuery.ToLowerInvariant())).ToList();
                }
                if(filteredList.Count == 0)
                {
                    filteredList = OrderList.Where(x => x.Client.FullNombre.ToLowerInvariant().Contains(ClientNameQuery.ToLowerInvariant())).ToList();
                }

                OrderList = filteredList;
            }
            if(OrderTypeQuery != null)
            {
                OrderList = OrderList.Where(x => x.Type.Equals(OrderTypeQuery)).ToList();
            }
            // The reference match is a substring of the order ID, so "12" matches both 178412 and
            // 11239.
            if(RefQuery != null && RefQuery != string.Empty)
            {
                OrderList = OrderList.Where(x => x.ID.ToString().Contains(RefQuery)).ToList();
            }

            WebOrdersGrid.ItemsSource = OrderList;
            // Refresh forces the grid to redraw with the newly assigned list.
            WebOrdersGrid.Items.Refresh();
        }
        #endregion

        #region Window Behaviour
        private void WebOrdersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedWebOrder = WebOrdersGrid.SelectedValue as OrdenWeb;
        }

        private void LoadOrderEditingOMS(object sender, RoutedEventArgs e)
        {
            Button s = sender as Button;
            // Takes the order from the button's DataContext, which is the order of the row holding
            // the button, not the grid selection.
            SelectedWebOrder = s.DataContext as OrdenWeb;

            // Looks the client up again by ID to get its identity document for the selection data.
            Entities.ClienteFinalRetail OMSClient = Facade.GetClienteRetailByID(SelectedWebOrder.Client.ID);
            FacturaSelectionData selection = new FacturaSelectionData()
            {
                ID = SelectedWebOrder.BillID,
                ClienteNroDocumento = OMSClient.DocumentoIdentidad
            };

            // The wait cursor stays on until the editing screen has loaded and is released when
            // the using block ends.
            using (WaitCursorHelper w = WaitCursor())
            {
                App.LoadOrderEditingOMS(ContainerWindow, w, selection);
            }
        }

        private void WebOrdersGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            SelectedWebOrder = e.Source as OrdenWeb;
        }

        private void RefQueryChanged(object sender, TextChangedEventArgs e)
        {
            TextBox s = sender as TextBox;
            RefQuery = s.Text;
            QueryUpdated();
        }
        
        private void ClientNameQueryChanged(object sender, TextChangedEventArgs e)
        {
            TextBox s = sender as TextBox;
            ClientNameQuery = s.Text;
            QueryUpdated();
        }

        private void OrderTypeQueryChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox s = sender as ComboBox;
            ComboBoxItem selectedOrderType = s.SelectedItem as ComboBoxItem;
            // Only the items whose content is exactly "DELIVERY" or "PICKUP" set a type filter.
            // Any other item clears it, so all types are shown.
            if (selectedOrderType.Content.Equals("DELIVERY"))
            {
                OrderTypeQuery = OrderType.DELIVERY;
            }
            else if (selectedOrderType.Content.Equals("PICKUP"))
            {
                OrderTypeQuery = OrderType.PICKUP;
            }
            else
            {
                OrderTypeQuery = null;
            }
            QueryUpdated();
        }

        private void SearchOrder(object sender, RoutedEventArgs e)
        {
            QueryUpdated();
        }

        private void ObservationClick(object sender, MouseButtonEventArgs e)
        {
            using (WaitCursorHelper w = WaitCursor())
            {
                // Shows the full text of the clicked observation in a dialog, with the wait cursor
                // held while it opens.
                string nuevasMedidasText = (sender as TextBlock).Text;
                TextViewer nuevasMedidasViewer = new TextViewer(nuevasMedidasText);
                nuevasMedidasViewer.ShowWindowDialog(w);
            }
        }

        private void Observation_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour for an observation; the leave handler resets it to black.
            Color nuevasMedidasColor = (Color)ColorConverter.ConvertFromString("#9A67EA");
            (sender as TextBlock).Foreground = new SolidColorBrush(nuevasMedidasColor);
        }

        private void Observation_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = Brushes.Black;
        }
        #endregion
    }
}
