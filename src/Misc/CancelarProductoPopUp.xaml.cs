/*
 * Lets the user pick a company product and cancel its pending orders for branches, clients or both
 * through the Facade. The product editor fills Producto in one of two ways: from a typed code, or
 * from a selection list reloaded by ID. The two option flags are bound properties. Accept checks
 * that at least one flag is set and runs the cancellation. It then clears the flags, the product
 * and the editor and raises change notifications, so the popup is ready for another product
 * without closing.
 */
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Misc
{
    public partial class CancelarProductoPopUp : CasoUso
    {
        public ProductoEmpresa Producto { get; set; }
        public bool CancelarPedidosSucursales { get; set; }
        public bool CancelarPedidosClientes { get; set; }

        public CancelarProductoPopUp(IIPointApp app) : base(app)
        {
            // Both flags start false, so Accept shows a warning until the user checks at least one
            // option.
            this.IsModificationControlEnabled = false;
            this.CancelarPedidosSucursales = false;
            this.CancelarPedidosClientes = false;
            this.InitializeComponent();
        }
        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            Close(null);
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // The warning-type BusinessException goes to the catch block below, so nothing
                    // reaches the Facade when neither option is set.
                    if (!CancelarPedidosClientes && !CancelarPedidosSucursales)
                        throw new BusinessException("Seleccione al menos una de las opciones: Clientes y/o Sucursales", Exceptions.ExceptionType.Warning);
                    // The flags are passed branches first, then clients. A Producto still null
                    // here throws, and the same handler reports it.
                    Facade.CancelarPedidosProducto(this.Producto.Producto.CodigoInterno, CancelarPedidosSucursales, CancelarPedidosClientes);
                    MessageHandler.ShowInformationMessage(this.ContainerWindow, "Proceso Ejecutado Correctamente", wait);
                    // Resetting the values alone does not refresh the view; the three
                    // RaisePropertyChanged calls below push them to the bindings.
                    CancelarPedidosClientes = false;
                    CancelarPedidosSucursales = false;
                    Producto = null;
                    BtnEditProducto.Clean();
                    RaisePropertyChanged<CancelarProductoPopUp>(this, x => x.CancelarPedidosSucursales);
                    RaisePropertyChanged<CancelarProductoPopUp>(this, x => x.CancelarPedidosClientes);
                    RaisePropertyChanged<CancelarProductoPopUp>(this, x => x.Producto);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        #region Eventos y Metodos Privados

        private void BtnEditProducto_EntityChanged(object sender, EntityChangeEventArgs e)
        {
            try
            {
                using (this.WaitCursor())
                {
                    this.Producto = e.NewValue as ProductoEmpresa;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }

        private object BtnEditProducto_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetProductoEmpresaByCodigo(code, false, _QueryHelper);
        }

        private object BtnEditProducto_SearchButtonClick(WaitCursorHelper wait)
        {
            EntitySelectionData<ProductoEmpresa> selectedEntity = this.SelectEntity<ProductoEmpresa>(wait);
            // The selection list yields only an ID, so the full entity is loaded again by ID. The
            // method returns null when the user picks nothing.
            if (selectedEntity != null)
                return Facade.GetObjectByID<ProductoEmpresa>(selectedEntity.ID, this._QueryHelper, true);
            else
                return null;
        }

        #endregion
    }
}
