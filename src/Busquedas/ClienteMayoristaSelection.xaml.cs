/*
 * Shows ClienteMayorista records in a selection grid, filtered by the Codigo, Nombre and Telefono
 * properties, and lets the user delete a client or open the EstadoCuentaCliente popup for it. Each
 * override supplies one step to the base selection window: GetFilteredItems fetches the filtered
 * rows from Facade, CreateDataFromEntity turns one entity into a row, DeleteEntity removes a row's
 * client, and NewEditForm returns the ClienteMayorista edit form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Bars;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Clientes;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for ClienteMayoristaSelection.xaml
    /// </summary>
    public partial class ClienteMayoristaSelection : SingletonEntitySelectionWindow<Cliente, ClienteMayoristaSelection>
    {
        #region Propiedades

        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Telefono { get; set; }

        #endregion

        #region Constructor
        protected ClienteMayoristaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            // The remove button is offered only when the running application is Caja; in any other
            // application ShowRemoveButton is false.
            ShowRemoveButton = App.ApplicationID == ApplicationID.Caja;
        }

        public override EntityEditForm NewEditForm()
        {
            return App.NewEditForm<ClienteMayorista>();
        }
        #endregion

        #region EntityEditForm Overrides members
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Besides the three filter values, the call passes null, true and false in fixed
            // positions, and the Facade results are cast straight to EntitySelectionData rather
            // than mapped through CreateDataFromEntity.
            return Facade.GetClientesMayoristasByFilters(Codigo, Nombre, Telefono, null, true, false).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // Row fields copy the client one for one, except ClasificacionClienteRetail, which
            // takes the CategoriaCliente name and stays null when the client has no category.
            ClienteMayorista cliente = entity as ClienteMayorista;
            var SD = new ClienteMayoristaSelectionData
            {
                Codigo = cliente.Codigo,
                Nombre = cliente.Nombre,
                Telefono1 = cliente.Telefono1,
                Telefono2 = cliente.Telefono2,
                Email = cliente.Email,
                RazonSocial = cliente.EmpresaCliente,
                NumeroRegistroImpositivo = cliente.NumeroRegistroImpositivo,
                Borrado = cliente.Borrado,
                ClasificacionClienteRetail = cliente.CategoriaCliente != null ? cliente.CategoriaCliente.Nombre : null,
                DatosEnvio=cliente.DatosEnvio,
                FechaCreacion= cliente.FechaCreacion,
                CondicionesFacturacion= cliente.CondicionesFacturacion,
            };
            return SD;
        }
        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            // With no row there is nothing to delete, so false is returned and Facade is not
            // called; otherwise the row's Cliente ID goes to DeleteClienteMayorista and true is
            // returned.
            if (entity == null) return false;
            Facade.DeleteClienteMayorista((entity as EntitySelectionData<Cliente>).GetSelectionEntityID<Cliente>());
            return true;
        }
        #endregion

        #region Opciones del DatagridView
        private void EstadoCuenta_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The using block releases the wait cursor on every exit, including the early
                // return when no grid row is selected.
                using (WaitCursor())
                {
                    ClienteMayoristaSelectionData data = MainGrid.SelectedItem as ClienteMayoristaSelectionData;
                    if (data == null) return;

                    // The use case gets the selected row's ID wrapped as an EntityID<Cliente> and
                    // opens as a popup over ContainerWindow.
                    CasoUso casoUso = new EstadoCuentaCliente(App, new EntityID<Cliente>(data.ID), null);
                    casoUso.ShowPopup(ContainerWindow, null);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }
        #endregion
    }
}
