using System.Windows;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Shows a text that may be long (a list of codes, a note) read-only, so it can be read in full
    /// and copied; an optional message above it says what the text is.
    /// </summary>
    public partial class TextViewer : Window
    {
        public TextViewer(string texto)
            : this(null, texto)
        {
        }

        public TextViewer(string mensaje, string texto)
        {
            InitializeComponent();
            LblMensaje.Text = mensaje;
            LblMensaje.Visibility = StringUtils.IsNullOrWhiteSpace(mensaje) ? Visibility.Collapsed : Visibility.Visible;
            TxtTexto.Text = texto;
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
