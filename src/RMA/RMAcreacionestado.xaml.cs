/*
 * A WPF screen for creating and editing RMA states. The constructor makes the window its own
 * DataContext, fills the color list from the public static properties of Colors, resets the form
 * and starts loading the existing states into the grid through the Facade. Double-clicking a grid
 * row copies that state into the form, keeps its id in idEstado and swaps the Create button for
 * Edit. Both save handlers read the form, turn the selected parent item's Name into a number and
 * call Facade.NuevoEstadoRma with -1 or the stored id. They then reload the grid and reset the
 * form whether or not the call failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Commons.UI.RMA
{
    public partial class RMACreacionEstado : CasoUso
    {
        IIPointApp app;

        private string _labelText;
        public string LabelText
        {
            get { return _labelText; }
            set
            {
                // The check is against the raw value, but the stored text is uppercased, so
                // setting "abc" while "ABC" is stored still assigns and raises PropertyChanged.
                if (_labelText != value)
                {
                    _labelText = value.ToUpper();
                    OnPropertyChanged(nameof(LabelText));
                }
            }
        }


        public List<string> AvailableColors { get; set; }

        public RMACreacionEstado(IIPointApp app) : base(app)
        {
            this.app = app;
            // DataContext and AvailableColors are assigned before InitializeComponent, and the
            // list raises no change notification, so bindings created there see the filled list.
            DataContext = this;
            AvailableColors = GetAllColors();
            IsModificationControlEnabled = false;
            InitializeComponent();
            // clearFields uses named controls, so it has to run after InitializeComponent.
            clearFields();
            // LoadData is async void and is not awaited, so the grid is filled after the
            // constructor returns.
            LoadData();
        }

        /// <summary>
        /// Set only by a grid double-click and read by Editar_click. clearFields does not reset it,
        /// so it keeps the last loaded id.
        /// </summary>
        private long idEstado;

        private async void LoadData()
        {
            try
            {
                var response = await Facade.GetEstadosRma();
                var estados = response.Data;

                // On failure the catch handles the exception, and the grid keeps its previous
                // ItemsSource.
                RmaEstadosGridControl.ItemsSource = estados;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Returns only the property names, for example "Red", which ColorConverter can parse back
        /// in ComboBox_SelectionChanged.
        /// </summary>
        public List<string> GetAllColors()
        {
            // Get all the properties of the Colors class using reflection
            PropertyInfo[] colorProperties = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static);

            // Extract the color names from the properties
            List<string> colorNames = new List<string>();
            foreach (PropertyInfo colorProperty in colorProperties)
            {
                colorNames.Add(colorProperty.Name);
            }


            return colorNames;
        }


        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            string selectedColor = comboBox.SelectedItem as string;
            Color newColor = (Color)ColorConverter.ConvertFromString(selectedColor);
            labelBorder.Background = new SolidColorBrush(newColor);

        }

        private void Cancelar_click(object sender, RoutedEventArgs e)
        {
            clearFields();
        }

        private void clearFields()
        {
            textBoxInput.Text = "Nombre Estado";
            // Sets the displayed text only, while the save handlers read SelectedItem.
            colorComboBox.Text = "Blue";
            estadoMadreSelec.SelectedIndex = 0;
            porcentaje.Text = "0";
            RadioButtonNo.IsChecked = true;
            // Returns the form to create mode, the reverse of the double-click handler.
            btnEditar.Visibility = Visibility.Collapsed;
            btnCrear.Visibility = Visibility.Visible;
        }

        private async void Guardar_click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null IsChecked counts as not final.
                Boolean esFinal = RadioButtonSi.IsChecked.GetValueOrDefault();
                string nombre = textBoxInput.Text;
                string color = colorComboBox.SelectedItem as string;
                // Text such as "abc" throws FormatException, which the catch handles. The finally
                // block still reloads the grid and clears the form.
                int ptajeProceso = int.Parse(porcentaje.Text);
                ComboBoxItem estadoSeleccionado = (ComboBoxItem)estadoMadreSelec.SelectedItem;
                string estadoMadreString = estadoSeleccionado.Name;
                int estadoMadre = GetEstadoMadre(estadoMadreString);

                // -1L is the id passed for a new state. Editar_click passes idEstado here instead.
                await Facade.NuevoEstadoRma(estadoMadre, ptajeProceso, esFinal, color, nombre, -1L);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                // LoadData is not awaited, so clearFields runs before the grid refresh completes.
                LoadData();
                clearFields();
            }
        }

        /// <summary>
        /// Maps the item names "cero" to "cinco" onto 0 to 5, so "tres" gives 3. Any other name
        /// falls through to the initial 0.
        /// </summary>
        private int GetEstadoMadre(String estadoMadre)
        {
            int estadoMadreId = 0;

            if (estadoMadre.Equals("cero"))
            {
                estadoMadreId = 0;
            }
            if (estadoMadre.Equals("uno"))
            {
                estadoMadreId = 1;
            }
            if (estadoMadre.Equals("dos"))
            {
                estadoMadreId = 2;
            }
            if (estadoMadre.Equals("tres"))
            {
                estadoMadreId = 3;
            }
            if (estadoMadre.Equals("cuatro"))
            {
                estadoMadreId = 4;
            }
            if (estadoMadre.Equals("cinco"))
            {
                estadoMadreId = 5;
            }
            return estadoMadreId;
        }

        private void RmaEstadosGridControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var data = (RmaEstado)RmaEstadosGridControl.SelectedItem;
            if (data == null)
            {
                return;
            }

            textBoxInput.Text = data.Nombre;
            porcentaje.Text = data.PtajeProceso.ToString();
            colorComboBox.Text = data.Color;
            // The stored parent number is used directly as the item position. This is the reverse
            // of the name lookup in GetEstadoMadre.
            estadoMadreSelec.SelectedIndex = data.EstadoMadre;
            RadioButtonSi.IsChecked = data.EsFinal;
            // Both radio buttons are set, so the form reflects the state even when the group would
            // not uncheck the other.
            RadioButtonNo.IsChecked = !data.EsFinal;
            idEstado = data.IdEstado;

            btnCrear.Visibility = Visibility.Collapsed;
            btnEditar.Visibility = Visibility.Visible;
        }

        private async void Editar_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean esFinal = RadioButtonSi.IsChecked.GetValueOrDefault();
                string nombre = textBoxInput.Text;
                string color = colorComboBox.SelectedItem as string;
                int ptajeProceso = int.Parse(porcentaje.Text);
                ComboBoxItem estadoSeleccionado = (ComboBoxItem)estadoMadreSelec.SelectedItem;
                string estadoMadreString = estadoSeleccionado.Name;
                int estadoMadre = GetEstadoMadre(estadoMadreString);

                // Sends the same fields as Guardar_click, but with the id kept from the last
                // double-click.
                await Facade.NuevoEstadoRma(estadoMadre, ptajeProceso, esFinal, color, nombre, idEstado);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                LoadData();
                clearFields();
            }
        }
    }

}
