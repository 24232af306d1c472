using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// A regularizacion de un inventario
    /// </summary>
    public partial class RegularizacionInventario : CasoUso
    {
        #region |> Propiedades <|

        /// <summary>
        /// Obtiene el inventario contado
        /// </summary>
        public Inventario Actual { get; set; }

        /// <summary>
        /// Obtiene la lista de las diferencias del inventario
        /// </summary>
        public List<InventarioSKUSelectionData> Diferencias { get; set; }

        /// <summary>
        /// Obtiene la lista de movimientos de stock para los sk's del mismo deposito para las fechas del inventario
        /// </summary>
        public List<MovimientoStockSelectionData> Movimientos { get; set; }

        #endregion


        #region |> Constructor <|

        /// <summary>
        /// Actualiza la vista con los parámetros que llegan por parámetro
        /// </summary>
        /// <param name="app">Aplicación en la que se ejecuta el caso de uso</param>
        /// <param name="inventario">Invetario a modidicar</param>
        /// <param name="lineasInventario">Lineas del inventario</param>
        public RegularizacionInventario(IIPointApp app, Inventario inventario, List<InventarioSKUSelectionData> lineasInventario)
            : base(app)
        {
            // Taken once so the movement query and the group header show the same upper bound.
            var fechaHasta = DateTime.Now;
            // These properties raise no change notification, so they are filled before
            // InitializeComponent sets up the grid bindings.
            Actual = inventario;
            // Only lines whose counted quantity differs from the expected one are kept; for
            // example, expected 10 and counted 8 gives 2 and is listed, while 5 and 5 is dropped.
            Diferencias = lineasInventario.Where(x => x.CantidadTeorica - x.CantidadContada != 0).ToList();
            // Stock movements in the count's warehouse from the start of the count up to
            // fechaHasta.
            Movimientos = Facade.GetAllMovimientosDeStock(null, false, null, IDsHelper.GetEntityID<Deposito>(Actual.Deposito), Actual.FechaInicio, fechaHasta, null, true, _QueryHelper);

            InitializeComponent();
            // GrpMovimientos only exists after InitializeComponent.
            GrpMovimientos.Header = StringUtils.FormatString(Labels.RegularizacionInventario_GridMovimientos_Title, Actual.FechaInicio, fechaHasta);
        }

        #endregion

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get
            {
                return ContentTitle;
            }
        }

        #region |> Event Handlers <|

        /// <summary>
        /// Al volver,  e vuelve a la pantalla de la toma de inventario
        /// </summary>
        /// <param name="sender">Sender del evento</param>
        /// <param name="e">Datos del evento</param>
        private void Volver_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ws = WaitCursor())
                {
                    // The counting screen for the same inventory is attached before this one
                    // closes, under the same wait cursor.
                    App.Attach(new TomaInventario(App, IDsHelper.GetEntityID<Inventario>(this.Actual), false), this.ContainerWindow, ws);
                    Close(ws);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Llama al Facade para aplicar la regularización del inventario
        /// </summary>
        /// <param name="sender">Sender del evento</param>
        /// <param name="e">Datos del evento</param>
        private void BtnRegularizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ws = WaitCursor())
                {
                    // With no differences, the adjustment is applied straight away with a null
                    // comment and no confirmation.
                    if (Diferencias.Count > 0)
                    {
                        if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.RegularizacionInventario_RegularizarXMovimientos, this.Diferencias.Count), ws))
                        {
                            var popUp = new MessageInputPopup(Labels.RegularizacionInventario_ComentariosAjuste, null, livianaConManejoErrores: true);
                            popUp.AddDescripcionField(EntitiesFields.Property_Comentarios);
                            // A false or null dialog result counts as cancel; nothing is applied
                            // and the screen stays open.
                            if (popUp.ShowWindowDialog(ws) == true)
                            {
                                var comentarios = popUp.GetFieldValue(EntitiesFields.Property_Comentarios).ToStringOrEmpty();
                                Facade.RegularizarInventario(IDsHelper.GetEntityID<Inventario>(Actual), Diferencias, comentarios);

                                // Reached only if the adjustment succeeded; an exception skips
                                // Close and goes to the handler.
                                Close(ws);
                            }
                        }
                    }
                    else
                    {
                        Facade.RegularizarInventario(IDsHelper.GetEntityID<Inventario>(Actual), Diferencias, null);
                        Close(ws);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
