/*
 * Opens a new return order from the article picked, the units, the failure note, an optional
 * customer and an optional warranty flag. The article can be found either by code or through the
 * SKU search popup. Both paths load it through GetSKUEmpersaForFacturacion with the session's
 * quality and management-unit filters. Creating the order calls Facade.NewRma, refreshes the
 * parent RMASelection, shows the new order's number and closes.
 */
using System;
using System.Globalization;
using System.Windows;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.RMA
{
    /// <summary>
    /// Opens a return order by hand: the article brought in, its units and failure, for a
    /// customer or, with none, for the session's branch (the technical service's own articles).
    /// </summary>
    public partial class RMACrear : CasoUso
    {
        /// <summary>
        /// The returns list to refresh after creation.
        /// </summary>
        private readonly RMASelection padre;

        public RMACrear(IIPointApp app, RMASelection padre) : base(app)
        {
            this.padre = padre;
            // The units start at 1.
            Cantidad = 1;
            DataContext = this;
            IsModificationControlEnabled = false;
            InitializeComponent();
            Titulo = "Crear RMA";
        }

        public int Cantidad { get; set; }

        public string NotaFalla { get; set; }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The customer types are restricted before Init so that the selector starts with
                // them.
                ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Mayorista, TipoCliente.Empleado };
                ClienteSel.Init(this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private object ArticuloSel_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            // Lookup by code only: no SKU id is given, so the code alone is searched.
            return Facade.GetSKUEmpersaForFacturacion(null, code, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
        }

        private object ArticuloSel_SearchButtonClick(WaitCursorHelper wait)
        {
            var seleccion = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetSingle(App, wait, false);
            // A SKU picked in the search is read again by id with the same filters as a code
            // lookup, so both paths return the same kind of object.
            if (seleccion.ShowPopup(ContainerWindow, wait) && seleccion.SelectedItem != null)
                return Facade.GetSKUEmpersaForFacturacion(new EntityID<SKUEmpresa>(seleccion.SelectedItem.ID), null, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, false, _QueryHelper);
            // A cancelled search returns null, which leaves the article unset.
            return null;
        }

        /// <summary>
        /// The button stays disabled while the order is created, so that a second click does not
        /// open it twice; the list the screen was opened from is refreshed afterwards.
        /// </summary>
        private async void btnCrear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var sku = ArticuloSel.Entity as SKUEmpresa;
                if (sku == null)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, "Seleccione el artículo del RMA");
                    return;
                }
                // The warranty flag has three states. "Yes" gives true, "No" gives false, and
                // neither checked gives null.
                bool? garantia = rbGarantiaSi.IsChecked == true ? true : rbGarantiaNo.IsChecked == true ? false : (bool?)null;
                var cliente = ClienteSel.Cliente;

                btnCrear.IsEnabled = false;
                // With no customer chosen, a null customer id is sent.
                var respuesta = await Facade.NewRma(cliente?.GetEntityID(), sku.GetEntityID(), Cantidad, NotaFalla, garantia);
                // The parent list is refreshed before the message, so it already shows the new
                // order when the form closes.
                padre.LoadCantidadesFromApi();
                padre.LoadDataRmaSelectionByState(padre.selecteIdState);
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // A missing result shows the message without a number.
                    MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(CultureInfo.CurrentCulture, "Se creó el RMA {0}", respuesta.Data?.Resultado), wait);
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                // This also runs after Close, and after an early return when no article is
                // selected.
                btnCrear.IsEnabled = true;
            }
        }
    }
}
