/*
 * Builds the candidate list from the lots already written on the line plus the series available
 * for the product, and shows them as checks. Accepting requires exactly as many checked as the
 * rounded quantity to send, then writes them back to TextoLote. The wait cursor passed in is
 * suspended while the window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Chooses the series or lots in stock that a delivery note line sends, one per unit; they are
    /// written to the line's TextoLote, separated by commas. Read-only it only shows them.
    /// </summary>
    public partial class SeleccionLote : Window
    {
        private readonly ArticuloRemito _articulo;
        private readonly WaitCursorHelper _wait;
        private readonly int _cantidad;

        public List<LoteSeleccion> Lotes { get; private set; }

        public SeleccionLote(ArticuloRemito articulo, bool soloLectura, WaitCursorHelper wait)
        {
            _articulo = articulo;
            _wait = wait;
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            _cantidad = (int)Math.Round(articulo.CantidadEnviar);

            // Null becomes empty and blank entries are dropped: "A1, ,B2" gives "A1" and "B2".
            var elegidos = (articulo.Linea.TextoLote ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            long idProducto = articulo.Linea.SKUEmpresa.ProductoEmpresa.Producto.ID;
            // Union puts the lots already chosen first, drops duplicates and asks for at least 5
            // series; only the lots already chosen start checked.
            Lotes = elegidos
                .Union(DummyData.GetInstance().GetSeriesDisponibles(idProducto, Math.Max(_cantidad, 5)))
                .Select(x => new LoteSeleccion { Lote = x, Seleccionado = elegidos.Contains(x) })
                .ToList();

            InitializeComponent();
            LblArticulo.Text = StringUtils.FormatString("{0} {1}: {2} unidades", articulo.CodigoSKU, articulo.Producto, _cantidad);
            LstLotes.ItemsSource = Lotes;
            LstLotes.IsEnabled = !soloLectura;
            BtnAceptar.IsEnabled = !soloLectura;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_wait != null)
                _wait.TemporaryDispose();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (_wait != null)
                _wait.TemporaryUnDispose();
        }

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            var seleccionados = Lotes.Where(x => x.Seleccionado).Select(x => x.Lote).ToList();
            if (seleccionados.Count != _cantidad)
            {
                LblError.Text = StringUtils.FormatString("Debe seleccionar {0} series o lotes ({1} seleccionados).", _cantidad, seleccionados.Count);
                LblError.Visibility = Visibility.Visible;
                return;
            }
            // Joined with ", ", which the constructor splits and trims back into the same lots.
            _articulo.Linea.TextoLote = string.Join(", ", seleccionados);
            DialogResult = true;
        }

        public class LoteSeleccion
        {
            public string Lote { get; set; }

            public bool Seleccionado { get; set; }
        }
    }
}
