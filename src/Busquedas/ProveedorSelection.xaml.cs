/*
 * A selection window for Proveedor. Its three filter text boxes are captured from XAML as they
 * load, matched by their Tag. The constructor reads a supplier-sharing parameter, and searches are
 * limited by empresa only when sharing is off. The tax-number label and input mask follow the
 * session Empresa's default tax registration type. Rows can be deleted or can open an account
 * statement.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Clientes;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class ProveedorSelection : SingletonEntitySelectionWindow<Proveedor, ProveedorSelection>
    {
        private DevExpress.Xpf.Editors.TextEdit TxtNombre;
        private DevExpress.Xpf.Editors.TextEdit TxtCodigo;
        private DevExpress.Xpf.Editors.TextEdit TxtNumRegImpositivo;
        private Boolean FiltrarPorEmpresaParam = false;

        public ProveedorSelection() : this(null, SelectionType.None) { }

        protected ProveedorSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // Editing is allowed only in StockTrack, while the remove button is always shown.
            AllowEdit = app.ApplicationID == ApplicationID.StockTrack;
            ShowRemoveButton = true;
            // The parameter is looked up at Sucursal level, falling back to the Empresa when there
            // is no Sucursal.
            ISTEntity ist = App.SessionManager.Sucursal;
            if(ist == null)
                ist = App.SessionManager.Empresa;
            // The value is inverted: a true sharing parameter gives false, so the search is not
            // restricted by empresa.
            FiltrarPorEmpresaParam = !Facade.GetValorParametro(ist, MileLio.Commons.Properties.ParametrosCodes.COMPARTIR_PROVEEDORES_EMPRESAS).GetBoolean();
            InitializeComponent();
        }

        public override System.Collections.Generic.List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Reads the text boxes assigned in Controls_Loaded, which stay null until their
            // controls have loaded.
            return Facade.GetProveedoresByFilters(TxtCodigo.Text, TxtNombre.Text, TxtNumRegImpositivo.Text, FiltrarPorEmpresaParam)
                         .Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            Proveedor p = entity as Proveedor;
            // Copies only Codigo, Nombre, the tax number and the accounting number.
            return new ProveedorSelectionData {Codigo = p.Codigo, Nombre = p.Nombre, NumRegImpositivo = p.NumRegImpositivo, NroContabilidad = p.NroContabilidad};
        }

        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            // Apart from the null guard, the row is cast to EntitySelectionData<Proveedor> to get
            // a typed ID for the facade.
            if (entity == null) return false;

            Facade.DeleteProveedor((entity as EntitySelectionData<Proveedor>).GetSelectionEntityID());
            return true;
        }

        private void EstadoCuenta_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Uses the grid's focused row, and nothing happens when no row is focused.
                    ProveedorSelectionData p = GridControlHelper.GetFocusedItem<ProveedorSelectionData>(EntitySelectionControl.GridData);
                    if (p == null) return;

                    // The account statement use case is opened with a Proveedor ID instead of a
                    // client ID.
                    CasoUso ecc = new EstadoCuentaCliente(App, new EntityID<Proveedor>(p.ID));
                    ecc.ShowPopup(ContainerWindow);
                }
            }
            catch (Exception exc) { ExceptionHandler.HandleException(exc, this); }
        }

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each box is identified by its Tag string, and other tags are ignored. A null Tag
                // throws here, and the catch hands that to ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "TxtCodigo":
                        TxtCodigo = sender as DevExpress.Xpf.Editors.TextEdit;
                        break;

                    case "TxtNombre":
                        TxtNombre = sender as DevExpress.Xpf.Editors.TextEdit;
                        break;

                    case "TxtNumRegImpositivo":
                        TxtNumRegImpositivo = sender as DevExpress.Xpf.Editors.TextEdit;
                        break;
                }
            }
            catch (Exception exc) { ExceptionHandler.HandleException(exc, this); }
        }

        private void NumRegImpositivoLbl_Initialized(object sender, EventArgs e)
        {
            try
            {
                // One handler serves both controls: a TextBlock gets the converted
                // registration-type label as its text.
                if (sender is System.Windows.Controls.TextBlock)
                {
                    System.Windows.Controls.TextBlock lbl = sender as System.Windows.Controls.TextBlock;
                    lbl.Text = new TipoRegistroImpositivoLabelConverter().Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();
                }

                if (sender is DevExpress.Xpf.Editors.TextEdit)
                {
                    DevExpress.Xpf.Editors.TextEdit txt = sender as DevExpress.Xpf.Editors.TextEdit;

                    // A TextEdit gets a RegEx mask chosen by registration type. Any type other
                    // than the three listed keeps its existing Mask, though the mask type and
                    // display-format flag are still set.
                    txt.MaskType = DevExpress.Xpf.Editors.MaskType.RegEx;
                    txt.MaskUseAsDisplayFormat = true;
                    switch (App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                    {
                        case TipoRegistroImpositivo.RUC_URU: txt.Mask = NumRegImpositivoUtils.RUT_MASK; break;
                        case TipoRegistroImpositivo.CUIT_ARG: txt.Mask = NumRegImpositivoUtils.CUIT_MASK; break;
                        case TipoRegistroImpositivo.RUC_PY: txt.Mask = NumRegImpositivoUtils.RUT_PY_MASK; break;
                    }
                }

            }
            catch (Exception exc) { ExceptionHandler.HandleException(exc, this); }
        }
    }
}
