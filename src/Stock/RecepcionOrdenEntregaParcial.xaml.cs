/*
 * Form for receiving a partial delivery of an order. It loads the delivery with its order,
 * supplier, warehouse locations and per-SKU product data. The user enters delivered quantities in
 * a grid, picks a warehouse and location, and saves through the facade. It can also print labels
 * for the delivered units, summed by internal code.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
    public partial class RecepcionOrdenEntregaParcial : EntityEditForm<OrdenEntregaParcial>
    {
        public RecepcionOrdenEntregaParcial(IIPointApp app)
            : base(app)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the delivery with its direct references first, then fills the deeper paths through
        /// its collections only where they are still null.
        /// </summary>
        protected override OrdenEntregaParcial RetrieveSelectedEntity(long id)
        {
            var entity = Facade.GetObjectByID<OrdenEntregaParcial>(id, _QueryHelper,
                true,
                x => x.Orden,
                x => x.Proveedor,
                x => x.DepositoUbicacionIngreso.Deposito.Ubicaciones
            );

            Facade.LoadPropertiesIfNull(entity, _QueryHelper,
                x => x.SKUs[0].SKUEmpresa.CodigosBarras,
                x => x.SKUs[0].SKUEmpresa.Calidad,
                x => x.SKUs[0].SKUEmpresa.SKU.Talle,
                x => x.SKUs[0].SKUEmpresa.SKU.Valores,
                x => x.SKUs[0].SKUEmpresa.SKU.Producto.ValoresCategoria,
                x => x.Orden.SKUs, // SKUs de la orden
                x => x.Orden.EntregasParciales[0].SKUs, // SKUs de la entrega parcial
                x => x.Orden.SucursalRecepcion.Depositos[0].Ubicaciones[0].Pasillo,
                x => x.Orden.SucursalRecepcion.Depositos[0].Ubicaciones[0].Estanteria,
                x => x.Orden.SucursalRecepcion.Depositos[0].Ubicaciones[0].Estante
                );

            // Tracking starts only after all loading is done, so later edits are recorded against
            // the loaded state.
            entity.SKUs.StartCollectionTrackings();
            entity.StartTracking();

            return entity;
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // A receiving location is required before anything else is checked. Without one, the
            // save stops with an error.
            if (Actual.DepositoUbicacionIngreso == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.RecpecionOrdenEntregaParcial_UbicacionVacia, wait);
                return false;
            }
            else
            {
                // Any SKU whose delivered quantity differs from the estimate needs user
                // confirmation. Declining cancels the save.
                if (Actual.SKUs.Any(x => x.CantEntregada != x.CantEstimada))
                {
                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RecepcionOrdenEntregaParcial_SaveWithDifference, wait))
                        return false;
                }

                return base.DoSave(closing, wait);
            }
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            Facade.SaveOrdenEntregaParcial(Actual);
        }

        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            // This form never deletes; it also exposes no delete button.
            throw new NotSupportedException();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return null; }
        }

        protected override System.Windows.Controls.Button DeleteButton
        {
            get { return null; }
        }

        /// <summary>
        /// Non-negative values are accepted at once. Only negative input reaches the range check. A
        /// row whose estimate is itself negative may go down to the floor of that estimate: an
        /// estimate of -3.5 allows values from -4 up. Any other row has a minimum of 0.
        /// </summary>
        private void CantidadEntregada_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                if ((double)e.Value >= 0)
                    return;

                OrdenEntregaParcialSKU row = e.Row as OrdenEntregaParcialSKU;
                if (row == null)
                    return;

                if (row.CantEstimada < 0)
                    UIHelper.ValidateInt(e, e.Value, EntitiesFields.Property_CantidadRecibida, Convert.ToInt32(Math.Floor(row.CantEstimada)), Int32.MaxValue);
                else
                    UIHelper.ValidateInt(e, e.Value, EntitiesFields.Property_CantidadRecibida, 0, Int32.MaxValue);
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ArticulosView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridControlHelper.SetModified(GrdArticulos, e, this);
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbDepositos_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // When a warehouse is chosen, the previously selected location is cleared. The
                // change is raised so bindings on Actual refresh.
                Deposito depositoSeleccionado = (sender as LookUpEditExtended).SelectedItem as Deposito;
                if (depositoSeleccionado != null)
                {
                    Actual.DepositoUbicacionIngreso = null;
                    this.RaisePropertyChanged<RecepcionOrdenEntregaParcial>(x => x.Actual);
                    // Only locations whose aisle is active are offered. The filter is deferred and
                    // runs when the combo enumerates it.
                    CmbUbicaciones.ItemsSource = depositoSeleccionado.Ubicaciones.Where(x => x.Pasillo.Activo);
                }
                else
                {
                    // With no warehouse selected, the location list is emptied rather than left
                    // showing the old warehouse's locations.
                    CmbUbicaciones.ItemsSource = new List<DepositoUbicacion>();
                }        
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LinkRecibidoCompleto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OrdenEntregaParcialSKU row = GrdArticulos.GetFocusedRow() as OrdenEntregaParcialSKU;
                // Copies the estimate into the delivered quantity for the focused row only. It
                // then marks the grid modified, since this change does not come from a cell edit.
                row.CantEntregada = row.CantEstimada;

                SetModified(GrdArticulos);
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }

        }

        private void bImpEtiquetas_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = new WaitCursorHelper(this))
                {
                    // With no SKUs, the method returns before any dialog is opened.
                    if (Actual.SKUs == null || Actual.SKUs.Count == 0)
                        return;

                    // All company SKUs are fetched in one call and keyed by ID for lookup inside
                    // the loop.
                    Dictionary<long, SKUEmpresa> dicEmpresa = Facade.GetSKUsEmpresaByIDs(Actual.SKUs.Select(x => new EntityID<SKUEmpresa>(x.IDSKUEmpresa)).ToList(), true)
                        .ToDictionary(x => x.IDSKUEmpresa, x => x);

                    Dictionary<SKUEmpresaSelectionData, short> lstSKUs = new Dictionary<SKUEmpresaSelectionData, short>();
                    foreach (OrdenEntregaParcialSKU skue in Actual.SKUs)
                    {
                        SKUEmpresaSelectionData data = new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(dicEmpresa[skue.IDSKUEmpresa]) as SKUEmpresaSelectionData;                   

                        // Each iteration builds a new selection object, so the dictionary's own
                        // key equality cannot merge rows. Matching is done by internal code
                        // instead. For example, two rows with the same code, delivering 3 and 5,
                        // become one entry of 8.
                        if (lstSKUs.Any(x => data.CodigoInterno == x.Key.CodigoInterno))
                        {
                            var existente = lstSKUs.Where(x => data.CodigoInterno == x.Key.CodigoInterno).FirstOrDefault();
                            
                            // Convert.ToInt16 throws once a total passes 32767. The catch below
                            // then handles it, and no dialog is shown.
                            lstSKUs[existente.Key] = Convert.ToInt16(existente.Value + skue.CantEntregada);
                        }
                        else
                        {
                            lstSKUs.Add(data, Convert.ToInt16(skue.CantEntregada));
                        }
                    }

                    ImpresionEtiquetas dlgImpresion = new ImpresionEtiquetas(App, lstSKUs);
                    dlgImpresion.ShowPopup(ContainerWindow, wait);
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
