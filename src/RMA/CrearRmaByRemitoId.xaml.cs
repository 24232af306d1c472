/*
 * A window that creates an RMA from a remito ID, typed in or picked from a popup of received
 * remitos, then refreshes the parent RMA selection and closes. The import button fills the text
 * box with the chosen remito's ID, and the create button parses that text and sends it to the
 * facade. The parent list reloads its counts and its current state filter whether or not creation
 * succeeds.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.PresentationModelDefinitions.RMA;

namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// Lógica de interacción para CrearRmaByRemitoId.xaml
    /// </summary>
    public partial class CrearRmaByRemitoId : CasoUso
    {
        private readonly IIPointApp app;
        /// <summary>
        /// Parent selection screen; it is reloaded after every create attempt, so it must not be
        /// null.
        /// </summary>
        private RMASelection padre;

        public CrearRmaByRemitoId(IIPointApp app,RMASelection padre): base(app)
        {
            this.app = app;
            this.padre = padre;
            InitializeComponent();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private async void NewRmabyRemito(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Disabling the button blocks a second request while the first one is awaited.
                btnCrear.Content = "cargando...";
                btnCrear.IsEnabled = false;
                // long.Parse throws on empty or non-numeric text; the catch reports it, and the
                // finally block still refreshes the parent and closes the window.
                long remitoId = long.Parse(txtRemitoId.Text);
                ApiResponseRMA<ResponseRMA> response = await app.Facade.NewRmaByRemitoId(remitoId);
                var datos = response.Data;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                // Runs on success and on failure alike, so the window closes after a single
                // attempt.
                padre.LoadCantidadesFromApi();
                padre.LoadDataRmaSelectionByState(padre.selecteIdState);
               
                Close();
            }
        }

        private void bImportDataRemito_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    var sl = SingletonEntitySelectionWindow<Remito, RemitoSelection>
                        .GetSingle(App, waitCursor);
                    sl.TipoFiltro = TipoFiltroRemito.Recibidos;
                    if (sl.ShowPopup(ContainerWindow, waitCursor))
                    {
                        var remitoSelected = (RemitoSelectionData)sl.SelectedItem;
                        // A confirmed popup with no row selected leaves the text box unchanged.
                        if (remitoSelected == null)
                            return;

                        txtRemitoId.Text = remitoSelected.ID.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
