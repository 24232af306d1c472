/*
 * A selection window for ProductoEmpresa rows. Searching is handed to a ProductoFilter control,
 * which the window captures from the XAML when that control first loads. The filter is initialized
 * once with the window's Facade and query helper, and then the helper it holds is disposed and
 * cleared. A unit passed in earlier through SetUnidadGestion(unidad) is pushed into the filter's
 * unit combo and locks it, both on load and on each ShowPopup. Grid rows come from
 * CreateSelectionData, and the image columns and buttons let the user view or replace a product's
 * main image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Configuracion;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class ProductoEmpresaSelection : SingletonEntitySelectionWindow<ProductoEmpresa, ProductoEmpresaSelection>
    {
        /// <summary>
        /// Null until ProductoFilter_Loaded runs. GetFilteredItems and AfterFilterdItemsSet use it
        /// without a check, so they need the load to have happened first.
        /// </summary>
        private ProductoFilter ProductoFilter;
        /// <summary>
        /// Unit requested by the caller. When it is non-null, it is selected in the filter's combo
        /// and the combo is disabled. ClearFilter also passes whether it is null on to the filter.
        /// </summary>
        private UnidadGestion UnidadGestionToSet;

        protected ProductoEmpresaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            ShowViewFichaControl = true;
            ShowClearButton = true;
            // The remove button appears only in the StockTrack application.
            ShowRemoveButton = app.ApplicationID == ApplicationID.StockTrack;
        }

        public override System.Collections.Generic.List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            return ProductoFilter.ExcecuteSearch(wait);
        }

        public override void AfterFilterdItemsSet()
        {
            base.AfterFilterdItemsSet();

            // Both image columns take the visibility of the filter's include-image checkbox, so
            // the thumbnail and the change-image button show or hide together.
            SelectionControl.GridData.Columns["ChangeImage"].Visible =
            SelectionControl.GridData.Columns["Thumbnail"].Visible =
                ProductoFilter.IncludeImagenIsCheked;
        }

        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            // The row ID is treated as a ProductoEmpresa ID. The method returns true whenever the
            // facade call returns.
            Facade.DeleteProductoEmpesa(new EntityID<ProductoEmpresa>(entity.ID));
            return true;
        }

        public override void ClearFilter()
        {
            // This can run before the filter has loaded, hence the null check. The argument is
            // true only when no unit was fixed through SetUnidadGestion(unidad).
            if (ProductoFilter != null)
                ProductoFilter.ClearFilter(UnidadGestionToSet == null);

            GC.Collect();
        }

        void ProductoFilter_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Loaded can fire again if the control re-enters the visual tree. The early
                    // return keeps the first captured instance and skips a second initialization.
                    if (ProductoFilter != null) return;

                    ProductoFilter = (ProductoFilter)sender;

                    // Init gets the window's query helper. Afterwards, whatever helper the filter
                    // itself holds is disposed and its field is set to null.
                    ProductoFilter.Init(Facade, _QueryHelper);
                    if (ProductoFilter._QueryHelper != null)
                        ProductoFilter._QueryHelper.Dispose();

                    ProductoFilter._QueryHelper = null;
                    ProductoFilter.CmbCodigoProducto.Focus();

                    // Applies a unit that was set before the filter existed. For units set later,
                    // ShowPopup reapplies it.
                    SetUnidadGestion();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return CreateSelectionData(entity, App);
        }

        public static ProductoEmpresaSelectionData CreateSelectionData(ISTEntity entity, IIPointApp app)
        {
            // A ProductoEmpresa is used as it is. For a Producto, the first ProductosEmpresa entry
            // whose IDEmpresa matches the session Empresa is picked. Example: a Producto with
            // entries for empresas 1 and 2, in a session on empresa 3, returns null.
            ProductoEmpresa prodEmpresa = null;
            if (entity is ProductoEmpresa)
                prodEmpresa = entity as ProductoEmpresa;
            else if (entity is Producto && app.SessionManager.Empresa != null)
                prodEmpresa = (entity as Producto).ProductosEmpresa.Where(x => x.IDEmpresa == app.SessionManager.Empresa.ID)
                                                                   .FirstOrDefault();
            if (prodEmpresa == null)
                return null;

            ProductoEmpresaSelectionData res = new ProductoEmpresaSelectionData();

            res.IDProducto = prodEmpresa.IDProducto;
            res.UnidadGestion = prodEmpresa.Producto.UnidadGestion;
            res.CodigoInterno = prodEmpresa.Producto.CodigoInterno;
            res.Nombre = prodEmpresa.Producto.Nombre;
            res.Descripcion = prodEmpresa.Producto.Descripcion;
            res.TipoProducto = prodEmpresa.Producto.TipoProducto.Nombre;
            // Temporada, Empresa and ImagenPrincipal are checked for null, so those fields may
            // come out null. TipoProducto is read without a check.
            res.Temporada = prodEmpresa.Producto.Temporada != null ? prodEmpresa.Producto.Temporada.Nombre : null;
            res.tTemporalidad = prodEmpresa.Producto.tTemporalidad;
            res.HabilitadoVenta = prodEmpresa.HabilitadoVenta;
            res.Activo = prodEmpresa.Activo;
            res.Empresa = prodEmpresa.Empresa != null ? prodEmpresa.Empresa.Nombre : null;
            res.IDEmpresa = prodEmpresa.ReferenceID(x => x.Empresa);
            res.ID = prodEmpresa.ID;
            res.ALiquidar = prodEmpresa.ALiquidar;
            res.SaldoANivelProducto = prodEmpresa.SaldoNivelProducto;
            // Only the first SKU in SKUsEmpresa decides EsSaldo, and a product with no SKUs gets
            // false.
            res.EsSaldo = prodEmpresa.SKUsEmpresa.Any()
                                ? prodEmpresa.SKUsEmpresa.FirstOrDefault().EsSaldo
                                : false;
            res.TemporadaNivelProducto = prodEmpresa.Producto.TemporadaANivelProducto;
            res.IDImagen = prodEmpresa.Producto.IDImagenPrincipal;
            res.Thumbnail = prodEmpresa.Producto.ImagenPrincipal != null
                                ? prodEmpresa.Producto.ImagenPrincipal.Thumbnail
                                : null;
            res.TagOn = prodEmpresa.TagOn;

            return res;
        }

        public override bool ShowPopup(Window owner, WaitCursorHelper waitCursor)
        {
            // Reapplies the unit on every popup once the filter is loaded, so a unit changed
            // between showings takes effect.
            if (ProductoFilter != null)
                SetUnidadGestion();

            return base.ShowPopup(owner, waitCursor);
        }

        public void SetUnidadGestion(UnidadGestion unidad)
        {
            this.UnidadGestionToSet = unidad;
        }

        private void SetUnidadGestion()
        {
            // The combo is enabled first so that passing a null unit unlocks a previously locked
            // combo. Its current selection is left unchanged.
            ProductoFilter.cmbUnidadGestion.IsEnabled = true;
            if (UnidadGestionToSet != null)
            {
                ProductoFilter.cmbUnidadGestion.SetSelectedItem(this.UnidadGestionToSet);
                ProductoFilter.cmbUnidadGestion.IsEnabled = false;
            }
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Finds the row under the mouse. A click outside a data row, or on a row without an
            // image, does nothing.
            int rowHandle = SelectionControl.GridData.View.GetRowHandleByMouseEventArgs(e);
            ProductoEmpresaSelectionData eSelectionData = (SelectionControl.GridData.GetRow(rowHandle) as ProductoEmpresaSelectionData);
            if (eSelectionData == null) return;

            if (eSelectionData.IDImagen == null) return;

            // Loads the image entity by ID and shows its bytes in a modal viewer, also passing the
            // row's ImageURL.
            MileLio.Entities.Imagen img = Facade.GetEmptyObjectByID<MileLio.Entities.Imagen>(eSelectionData.IDImagen.Value);

            MileLio.Commons.UI.Misc.ImageViewer imageViewer = new MileLio.Commons.UI.Misc.ImageViewer(img.Img, null, null, eSelectionData.ImageURL);
            imageViewer.ShowDialog();
        }

        void BtnCambiarImg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var prodEmpr = SelectedItem;
                    if (prodEmpr == null) return;

                    #region Mto Imagenes
                    // Opens image maintenance in selection mode, limited to one image and reusing
                    // the window's query helper.
                    MtoImagenes msi = new MtoImagenes(App, isSelection: true,
                                                                  qHelper: _QueryHelper, maxImagenes: 1);
                    if (msi.ShowPopup(ContainerWindow, wait) && msi.SelectedItems.Any())
                    {
                        ImagenSelectionData img = msi.SelectedItems.First();
                        EntityID<Entities.Imagen> idImg = new EntityID<Entities.Imagen>(img.ID);
                        EntityID<Producto> idProd = new EntityID<Producto>((prodEmpr as ProductoEmpresaSelectionData).IDProducto);

                        // Saves the product's new image, then updates the row in place and
                        // refreshes the grid so the thumbnail changes without a new search.
                        Facade.SetImagenProducto(idProd, idImg);

                        (prodEmpr as ProductoEmpresaSelectionData).IDImagen = img.ID;
                        (prodEmpr as ProductoEmpresaSelectionData).Thumbnail = img.Thumbnail;

                        RefreshGridData();
                    }
                    #endregion
                }
            }
            catch (Exception exc) { ExceptionHandler.HandleException(exc, this); }
        }

        void BtnAddProductWizard_Click(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Product creation is handed to the application's wizard, and the list is not
                    // refreshed here.
                    App.OpenAddProductWizard(ContainerWindow, wait);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
