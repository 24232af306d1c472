using MileLio.Common.BL;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// Interaction logic for RmaBotonEstado.xaml
    /// </summary>
    public partial class RmaBotonEstado : UserControl
    {
        private long estadoId;
        private CommonFacade facade;

        /// <summary>
        /// The button shows the name and count; the image URL is received but not used.
        /// </summary>
        public RmaBotonEstado(int estadoCantidad, string estadoNombre, long estadoId, string urlImagen)
        {
            this.estadoId = estadoId;
            this.facade = new CommonFacade();
            InitializeComponent();
            BtnEstado.Content = estadoNombre + " (" + estadoCantidad + ")";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
