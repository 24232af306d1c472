namespace MileLio.Commons.UI.Stock {
    
    /// <summary>
    /// Interaction logic for PedidoEdit.xaml
    /// </summary>
    public partial class PedidoEdit : MileLio.Commons.UI.BaseWindows.EntityEditForm<MileLio.Entities.Pedido>, System.ComponentModel.INotifyPropertyChanged {
    }
}
