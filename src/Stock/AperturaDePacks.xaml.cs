/*
 * Screen that either opens packs (breaks a pack article into its components) or builds packs from
 * components, inside one chosen branch and warehouse. Picking an article fills SKUs with one row
 * per component, and RecalculateStocks then loads the stock of the pack and of each component in
 * the selected warehouse. The grid's unbound columns are computed on demand from each row,
 * CantidadAMover and the radio button, so changing any of these only needs a grid refresh. DoSave
 * checks stock, asks for confirmation when it falls short, calls the facade, reloads stocks and
 * clears the quantity and notes.
 */
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;

namespace MileLio.Commons.UI.Stock
{
    public partial class AperturaDePacks : CasoUso
    {
        public List<Sucursal> SucursalesLookup { get; set; }
        public List<Deposito> DepositosLookup { get; set; }


        public List<AperturaPackSKUClass> SKUs { get; set; }

        /// <summary>
        /// One grid row per pack component; CantidadEnPack is how many units of that component one
        /// pack holds, and Stock is its current quantity in the selected warehouse.
        /// </summary>
        public class AperturaPackSKUClass
        {
            public SKUEmpresaSelectionData SKU { get; set; }
            public decimal Precio { get; set; }
            public double Stock{ get; set; }
            public double CantidadEnPack { get; set; }
        }

        private SKUEmpresa Actual
        {
            get;
            set;
        }

        public Sucursal Sucursal { get; set; }

        public Deposito Deposito { get; set; }

        public double CantidadAMover { get; set; }

        public AperturaDePacks(IIPointApp app)
             : base(app)
        {
            // PrepareData runs first so SucursalesLookup is already filled for the count check
            // below; with a single branch it is selected at once.
            PrepareData();
            InitializeComponent();
            if (SucursalesLookup.Count == 1)
            {
                CmbSucursal.SelectedIndex = 0;
            }
        }

        private void PrepareData()
        {
            IsModificationControlEnabled = false;

            SucursalesLookup = new List<Sucursal>();
            SKUs = new List<AperturaPackSKUClass>();
            // With a branch in the session, only that branch is offered; otherwise every branch is
            // loaded.
            if (App.SessionManager.Sucursal == null)
                SucursalesLookup.AddRange(Facade.GetAllObject<Sucursal>(_QueryHelper, true));
            else
                SucursalesLookup.Add(App.SessionManager.Sucursal);
        }

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get
            {
                return ContentTitle;
            }
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // A null stock value means RecalculateStocks found no article, branch or warehouse, so
            // this check also guarantees Actual and Deposito are set below.
            if (this.txtStockActual.EditValue == null)
                return false;
            if (CantidadAMover <= 0)
                return false;
            bool abrirPack = RadioBtnAbrirPack.IsChecked.GetValueOrDefault();
            // Opening consumes pack stock, so only the pack's own stock is compared with the
            // quantity; the user may still confirm and go on.
            if (abrirPack && (double)this.txtStockActual.EditValue < CantidadAMover)
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Labels.AperturaDePacks_StockInsuficiente, Actual.CodigoInterno, Deposito.NombreConSucursal), wait))
                    return false;
            }
            if (!abrirPack)
            {
                // Building consumes components: for example 3 per pack and 2 packs need 6 units,
                // so a component with stock 5 asks for confirmation, and declining any one aborts
                // the save.
                foreach (var sku in SKUs)
                {
                    if (sku.Stock < sku.CantidadEnPack * CantidadAMover)
                    {
                        if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Labels.AperturaDePacks_StockInsuficiente, sku.SKU.CodigoInterno, Deposito.NombreConSucursal), wait))
                            return false;
                    }
                }
            }
            Facade.Abrir_CrearPack(Actual.GetEntityID(), (decimal)CantidadAMover, abrirPack, Deposito.GetEntityID(), txtObservaciones.Text);
            // Stocks are reloaded after the operation and the quantity is reset and announced so
            // the grid and editor show the new state.
            RecalculateStocks();
            CantidadAMover = 0;
            RaisePropertyChanged("CantidadAMover");
            txtObservaciones.Text = "";
            return true;
        }

        private void CmbSucursal_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CmbSucursal.SelectedItem == null)
                    return;
                DepositosLookup = ((Sucursal)CmbSucursal.SelectedItem).Depositos.OrderBy(x => x.Nombre).ToList();
                this.RaisePropertyChanged(this, x => x.DepositosLookup);
                // The warehouse selection is cleared first so a warehouse from the previous branch
                // never stays selected; a branch with exactly one warehouse gets it selected
                // automatically.
                CmbDeposito.SelectedIndex = -1;
                if (DepositosLookup.Count == 1)
                {
                    CmbDeposito.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void CmbDeposito_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            using (WaitCursor())
            {
                RecalculateStocks();
            }
        }

        private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // Rows are read by list-source index, so the grid's source rows must stay in the same
            // order as SKUs.
            var data = SKUs[e.ListSourceRowIndex];

            if (e.IsGetData)
            {
                // The sign is +1 when opening (components are added) and -1 when building; with 3
                // per pack, 2 packs and stock 10, opening shows 6 and 16 and building shows -6 and
                // 4.
                if (e.Column.FieldName == "CantMover")
                    e.Value = (RadioBtnAbrirPack.IsChecked.GetValueOrDefault() == true ? 1 : -1) * (data.CantidadEnPack * CantidadAMover);
                else if (e.Column.FieldName == "StockFinal")
                    e.Value = data.Stock + (RadioBtnAbrirPack.IsChecked.GetValueOrDefault() == true ? 1 : -1) * (data.CantidadEnPack * CantidadAMover);
            }
        }

        private void TextEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            CantidadAMover = (double)e.NewValue;
            // The unbound columns depend on CantidadAMover, so the grid is refreshed to recompute
            // them.
            GridData.RefreshData();
        }

        private void RadioBtnAbrirPack_Checked(object sender, RoutedEventArgs e)
        {
            // GridData may still be null when this fires, in which case there is nothing to
            // refresh yet.
            if (GridData != null)
                GridData.RefreshData();
        }

        #region Articulos

        private object SerachArticuloByCode(string code, WaitCursorHelper wait)
        {
            // Looks the article up by code only (no ID), using the enabled quality and
            // management-unit filters.
            return Facade.GetSKUEmpersaForFacturacion(null, code, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
        }

        private object SearchArticuloClick(WaitCursorHelper wait)
        {
            // Opens the article selection popup; after a confirmed choice the article is reloaded
            // by ID through the same facade call used for code lookup, and null is returned when
            // the popup is cancelled.
            var selection = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(App, wait, false);
            if (selection.ShowPopup(ContainerWindow, wait))
            {
                return Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(selection.SelectedItem.ID), null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
            }
            return null;
        }

        private void ArticuloChanged(object sender, EntityChangeEventArgs e)
        {
            Actual = e.NewValue as SKUEmpresa;
            RaiseActualChanged();

            // The previous article's component rows are always dropped, even when the new value is
            // null or not an article.
            SKUs.Clear();

            if (Actual != null)
            {
                // Components and the listed paths of their data are loaded first, because building
                // the selection data below reads them.
                LoadComponentes();
                foreach (var componente in Actual.Componentes)
                {
                    var clase = new AperturaPackSKUClass();
                    clase.SKU = (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(componente.Componente);
                    clase.CantidadEnPack = componente.Cantidad;
                    SKUs.Add(clase);
                }
                // An article without components is not a pack; the user is told, and the grid
                // stays empty.
                if (!SKUs.Any())
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(Labels.AperturaDePacks_SKUNotPack, Actual.CodigoInterno));
                }
            }
            // Runs also when Actual is null, which clears the stock field and component stocks.
            RecalculateStocks();
        }

        #region LoadActuales

        private void LoadComponentes()
        {
            Facade.LoadPropertiesIfNull(Actual, _QueryHelper,
                x => x.Componentes,
                x => x.Componentes[0].Componente.SKU.Producto,
                x => x.Componentes[0].Componente.ProductoEmpresa,
                x => x.Componentes[0].Componente.Calidad,
                x => x.Componentes[0].Componente.SKU.Temporada,
                x => x.Componentes[0].Componente.CodigosBarras,
                x => x.Componentes[0].Componente.CodigoInterno,
                x => x.Componentes[0].Componente.SKU.Talle
                );
        }
        #endregion LoadActuales

        #endregion Articulos

        #region RaisePropertyChangeds
        private void RaiseActualChanged()
        {
            // Notifies bindings that the Actual property changed.
            this.RaisePropertyChanged(this, c => c.Actual);
        }
        #endregion


        private void RecalculateStocks()
        {
            try
            {
                // Stocks are zeroed before the early return so no stale values remain when the
                // article, branch or warehouse is missing.
                foreach (var clase in SKUs)
                {
                    clase.Precio = decimal.Zero;
                    clase.Stock = 0;
                }
                txtStockActual.EditValue = null;
                if (Actual == null || Sucursal == null || Deposito == null)
                    return;
                if(Actual!=null)
                {
                    // The pack's stock in the selected warehouse feeds txtStockActual, which
                    // DoSave uses as its precondition.
                    ConsultaStock stock = Facade.GetConsultaStockSKUEmpresa(Actual, Sucursal.ID, false, Deposito.ID, true);
                    txtStockActual.EditValue = stock.CantDeposito;

                    foreach (var clase in SKUs)
                    {
                        // One stock query per component, each limited to the same branch and
                        // warehouse.
                        clase.Stock = Facade.GetConsultaStockSKUEmpresa(clase.SKU, Sucursal.ID, false, Deposito.ID).CantDeposito;
                    }
                }
                RaisePropertyChanged("SKUs");
                // Notifying SKUs and refreshing the grid makes the unbound columns recompute with
                // the new stocks.
                GridData.RefreshData();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
