/*
 * Shows a text label followed by a count, and turns a left mouse press into a ButtonClick event
 * raised with the control itself as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileLio.Commons.UI.RMA.Components
{
    public partial class ButtonRmaEstado : UserControl
    {
        public long IdEstado { get; set; }
        public event RoutedEventHandler ButtonClick;
        public ButtonRmaEstado()
        {
            InitializeComponent();

        }

        public ButtonRmaEstado(long idEstado, string estado, int cantidad)
        {
            InitializeComponent();
            IdEstado = idEstado;
            // Label and count are joined with the count in parentheses: "Abierto" and 3 become
            // "Abierto (3)".
            SetValue(ButtonTextProperty, estado + " (" + cantidad + ")");

            // The mouse handler is attached only here, so a control built with the parameterless
            // constructor raises no ButtonClick from presses.
            MouseLeftButtonDown += UserControl_MouseLeftButtonDown;

        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handlers can cast the sender to read IdEstado.
            ButtonClick?.Invoke(this, new RoutedEventArgs());
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            
        }

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(ButtonRmaEstado));
    }
}
