/*
 * Edit form for a wholesale customer, built on the generic entity edit form. The constructor loads
 * lookup lists, reads permissions and branch or company parameters once, and keeps them in
 * properties for the XAML bindings. NewItem or RetrieveSelectedEntity supplies the entity, and
 * each gives it a placeholder address. OnActualSetted starts change tracking and defaults the
 * credit currency, and RaiseActualChanged pushes entity data into the address control and password
 * boxes. DoSave runs its checks in a fixed order before base.DoSave, and SaveEntity copies the
 * control's edits back, drops placeholder addresses and stores the customer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Busquedas;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.Controls;
using System.ComponentModel;
using MileLio.Commons;
using MileLio.Commons.UI;
using DevExpress.Xpf.Editors;
using MileLio.Common.BL;
using System.Windows.Media;
namespace MileLio.Commons.UI.Clientes
{
    public partial class ClienteMayoristaEdit : EntityEditForm<ClienteMayorista>, INotifyPropertyChanged
    {
        /// <summary>
        /// Street text given to the blank address added to new or address-less customers. DoSave
        /// treats an address with exactly this street as absent, and SaveEntity removes it before
        /// storing. The comparison is exact and case-sensitive, so a street typed as this same text
        /// also counts as a placeholder.
        /// </summary>
        private const string CALLE_DEFAULT = "Ingrese Calle";
        #region Constructor

        public List<CategoriaClienteRetail> CategoriaClienteRetailLookup { get; set; }
        public List<TerminoPago> TerminosPagoLookup { get; set; }
        public List<TipoDocumento> TiposDocumentoLookup { get; set; }
        public Moneda MonedaLocal { get; set; }
        public List<Moneda> Monedas { get; set; }
        public List<TipoDocumento> TipoDocumentos { get; set; }
        /// <summary>
        /// Permission flags set once in the constructor. These auto-properties do not notify on
        /// their own, so the constructor raises PropertyChanged for the ones it sets after
        /// InitializeComponent.
        /// </summary>
        public bool ModificarCreditoClientes { get; set; }
        public bool VerSaldoCliente { get; set; }
        public bool PermisoVerFactura { get; set; }
        /// <summary>
        /// Read from parameters once when the form is built, so a parameter changed while the form
        /// is open takes effect only in a new form.
        /// </summary>
        public bool RequerirDireccion { get; set; }
        public bool RequerirCUIT { get; set; }

        public ClienteMayoristaEdit(IIPointApp app)
            : base(app)
        {
            {
                // Assigned before InitializeComponent, because these properties raise no change
                // notification and the bindings must find them already filled.
                CategoriaClienteRetailLookup = Facade.GetAllObject<CategoriaClienteRetail>(_QueryHelper, true);
                Monedas = Facade.GetAllEmptyObject<Moneda>(_QueryHelper);
                // Only non-fiscal document types go here, while TiposDocumentoLookup below holds
                // the fiscal ones.
                TipoDocumentos = Facade.GetAllEmptyObject<TipoDocumento>(_QueryHelper).Where(x => x.Tipo == TipoDoc.NoFiscal).ToList();
                TerminosPagoLookup = Facade.GetAllEmptyObject<TerminoPago>(_QueryHelper);
                TiposDocumentoLookup = Facade.GetTiposDocumento(TipoDoc.Fiscal, _QueryHelper);
                PermisoVerFactura = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.CONSULTAR_FACTURAS_VENTA, App.SessionManager.GetEntidadParaPermisoSeguridad(), App.SessionManager.PermisosUsuario);

                // Parameters are read at branch level when the session has a branch, otherwise at
                // company level. NewItem repeats the same choice.
                var PVDefault = App.SessionManager.Sucursal ?? (ISTEntity)App.SessionManager.Empresa;
                RequerirDireccion = Facade.GetValorParametro(PVDefault, ParametrosCodes.REQUERIR_DIRECCION_CLIENTES).GetBoolean();
                RequerirCUIT = Facade.GetValorParametro(PVDefault, ParametrosCodes.CLIENTE_MAY_RUT_REQUERIDO).GetBoolean();
            }

            InitializeComponent();
            UsrDatosEmpresa.ParentWindow = this;
            // Picks the company's local currency from the loaded list. It is null if that ID is
            // not in the list. NewItem and OnActualSetted use it as the default credit currency.
            MonedaLocal = Monedas.Where(x => x.IDMoneda == app.SessionManager.Empresa.IDMonedaLocal).FirstOrDefault();

            var SecurityEntity = App.SessionManager.GetEntidadParaPermisoSeguridad();
            // Without the category permission the combo stays disabled. The stored category is
            // still shown.
            CmbCategoriaCliente.IsEnabled = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.MODIFICAR_CATEGORIA_CLIENTES, SecurityEntity, App.SessionManager.PermisosUsuario);

            ModificarCreditoClientes = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.MODIFICAR_CREDITO_CLIENTES, SecurityEntity, App.SessionManager.PermisosUsuario);
            RaisePropertyChanged("ModificarCreditoClientes");
            VerSaldoCliente = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.VER_SALDO_CLIENTES, SecurityEntity, App.SessionManager.PermisosUsuario);
            // Only the link colour depends on this permission. LnkVerSaldoCliente_Click does not
            // check VerSaldoCliente itself.
            if (VerSaldoCliente)
                TxtVerSaldoCliente.Foreground = Brushes.Blue;
            else
                TxtVerSaldoCliente.Foreground = Brushes.Gray;
            RaisePropertyChanged("VerSaldoCliente");
        }

        #endregion

        #region Init

        /// <summary>
        /// Loads a customer by ID. If it has no addresses, it adds one placeholder, so the address
        /// control always has a row to edit. A null result is returned unchanged.
        /// </summary>
        protected override ClienteMayorista RetrieveSelectedEntity(long id)
        {
            var cli = Facade.GetClienteMayoristaByID(id, _QueryHelper);

            if (cli != null && cli.DatosEmpresa.Direcciones.Count == 0)
                cli.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion() { TipoDireccion = TipoDireccion.Todos, Direccion = new Direccion() { Calle = CALLE_DEFAULT } });

            return cli;
        }

        /// <summary>
        /// Builds a new customer with an empty contact and one placeholder address. It then fills
        /// the company ID, the accounting number and the code according to the branch or company
        /// parameters.
        /// </summary>
        protected override ClienteMayorista NewItem(WaitCursorHelper wait)
        {
            var cli = new ClienteMayorista() { DatosEmpresa = new DatosEmpresa() { Contacto = new DatosEmpresaContacto() } };
            cli.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion() { TipoDireccion = TipoDireccion.Todos, Direccion = new Direccion() { Calle = CALLE_DEFAULT } });

            if (App.SessionManager.Empresa != null)
                cli.IDEmpresa = App.SessionManager.Empresa.ID;

            ISTEntity PVDefault = App.SessionManager.Sucursal ?? (ISTEntity)App.SessionManager.Empresa;

            // When this parameter is missing or false, the accounting number is the literal "0"
            // rather than the next number in the sequence.
            var parametro = Facade.GetValorParametro(PVDefault, ParametrosCodes.CLIENTE_MAY_NUM_CONTABILIDAD_AUTO, true, _QueryHelper);
            if (parametro != null && parametro.GetBoolean())
            {
                cli.NroClienteContabilidad = Facade.GetNextNumeroClienteContabilidad();
            }
            else
            {
                cli.NroClienteContabilidad = "0";
            }

            // Without automatic codes, Codigo keeps its default and the user must type it.
            parametro = Facade.GetValorParametro(PVDefault, ParametrosCodes.CLIENTE_MAY_CODIGO_AUTO, true, _QueryHelper);
            if (parametro != null && parametro.GetBoolean())
            {
                cli.Codigo = Facade.GetNextNumeroClienteMayorista();
            }

            cli.CreditoMoneda = MonedaLocal;
            return cli;
        }
        #endregion

        #region Overrides

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        /// <summary>
        /// Checks run in order: password match, registered-taxpayer requirements, required address,
        /// required tax ID, tax-ID format, duplicate tax ID, then a missing-address confirmation.
        /// The first failure shows its message and returns false, so nothing is saved. For example,
        /// a registered taxpayer with a blank tax ID stops at the first taxpayer check and gets
        /// focus on that field.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // True for a real address. It reads Direccion.Calle, so every address row must have a
            // non-null Direccion.
            Func<DatosEmpresaDireccion, bool> esDireccion = x => !CALLE_DEFAULT.Equals(x.Direccion.Calle);
            // Compared before any other rule, so a password mismatch hides every other validation
            // message.
            if (TxtPassword.Password != TxtPasswordVerify.Password)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EmpleadoEdit_PasswordVerifyError, wait);
                return false;
            }

            // Si es Responsable Inscripto entonces debe tener RUT y direcciones
            if (Actual.CondicionIVA == CondicionIVA.Inscripto)
            {
                // Display labels for the IVA condition and the company's tax-ID type, used to fill
                // in the messages below.
                var CondicionIVA = new CondicionIVALabelConverter().Convert(Actual.CondicionIVA, null, null, null).ToString();
                var TipoDocumento = new TipoRegistroImpositivoLabelConverter().Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();
                if (StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_RUTVacio, CondicionIVA, TipoDocumento), wait);
                    FocusManager.SetFocusedElement(ContainerWindow, txtRegistroImpositivo);
                    return false;
                }

                if (StringUtils.IsNullOrWhiteSpace(Actual.EmpresaCliente))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_RazonSocalVacia, CondicionIVA, TipoDocumento), wait);
                    FocusManager.SetFocusedElement(ContainerWindow, txtEmpresaCliente);
                    return false;
                }

                // Addresses count if they are on the entity or still in the address control,
                // because the control's edits are only copied to the entity in SaveEntity. The
                // placeholder address, which SaveEntity drops, does not count.
                if (!Actual.DatosEmpresa.Direcciones.Any(esDireccion) && !UsrDatosEmpresa.Direcciones.Any(esDireccion))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_DireccionesVacio, CondicionIVA, TipoDocumento), wait);
                    return false;
                }
            }

            // Applies to every IVA condition when the parameter is on. It uses the same
            // entity-or-control address test as the taxpayer rule.
            if (RequerirDireccion && !Actual.DatosEmpresa.Direcciones.Any(esDireccion) && !UsrDatosEmpresa.Direcciones.Any(esDireccion))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ClienteRetailEdit_DireccionRequeridaError, wait);
                return false;
            }

            if (RequerirCUIT && string.IsNullOrEmpty(Actual.NumeroRegistroImpositivo))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "El RUT/CUIT es valor requerido.", wait);
                return false;
            }


            if (!StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
            {
                // The validator follows the company's default tax-ID type, not anything stored on
                // the customer. Any other type skips format validation.
                switch (App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                {
                    case TipoRegistroImpositivo.CUIT:
                        NumRegImpositivoResult result = NumRegImpositivoUtils.ValidarCUIT(Actual.NumeroRegistroImpositivo);
                        if (!result.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, result.Message, wait);
                            return false;
                        }
                        break;

                    case TipoRegistroImpositivo.RUT:
                        NumRegImpositivoResult _result = NumRegImpositivoUtils.ValidarRUT(Actual.NumeroRegistroImpositivo);
                        if (!_result.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, _result.Message, wait);
                            return false;
                        }
                        break;
                    case TipoRegistroImpositivo.RUT_PY:
                        NumRegImpositivoResult result_Py = NumRegImpositivoUtils.ValidarRUT_PY(Actual.NumeroRegistroImpositivo);
                        if (!result_Py.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, result_Py.Message, wait);
                            return false;
                        }
                        break;
                }
            }

            if (!StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
            {
                // Looks for another wholesale customer with the same tax ID, excluding this one by
                // ID. A match only asks for confirmation, so duplicates can be saved if the user
                // accepts.
                var cli = Facade.GetClientesMayoristasByFilters(null, null, null, Actual.NumeroRegistroImpositivo, false, true, _QueryHelper).Where(x => x.ID != Actual.ID).FirstOrDefault();
                if (cli != null)
                {
                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.Cliente_ConfirmarMismoRegistroImpositivo, cli.Nombre, Actual.NumeroRegistroImpositivo), wait))
                        return false;
                }
            }
            // && binds tighter than ||, so the prompt appears when the list is null, or when
            // neither the entity nor the control has a real address. For taxpayers, or when
            // addresses are required, the earlier checks have already ruled this case out.
            if (Actual.DatosEmpresa.Direcciones == null || !Actual.DatosEmpresa.Direcciones.Any(esDireccion) && !UsrDatosEmpresa.Direcciones.Any(esDireccion))
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.ClienteMayoristaEdit_ClienteSinDireccion, wait))
                    return false;
            return base.DoSave(closing, wait);
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            if (Actual.CantMaxMostrarStockStr != null) Actual.CantMaxMostrarStock = Convert.ToDouble(Actual.CantMaxMostrarStockStr);
            // Runs before the placeholder removal, so placeholder rows coming from the control are
            // removed as well.
            UsrDatosEmpresa.UpdateSource(Facade);
            Actual.Password = TxtPassword.Password;
            // Collected into a list first, because removing items while enumerating the same
            // collection would throw.
            var listaDir = Actual.DatosEmpresa.Direcciones.Where(x => CALLE_DEFAULT.Equals(x.Direccion.Calle)).ToList();
            foreach (var item in listaDir)
            {
                Actual.DatosEmpresa.Direcciones.Remove(item);
            }
            Facade.SaveClienteMayorista(Actual);
        }

        /// <summary>
        /// Rebinds the address control to the current entity's company data and refreshes it. It
        /// then loads the stored password into both boxes, so verification passes until the user
        /// edits the password.
        /// </summary>
        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            UsrDatosEmpresa.DataContext = Actual.DatosEmpresa;
            UsrDatosEmpresa.UpdateTarget();

            TxtPassword.Password = Actual.Password;
            // Must follow the first assignment. Setting TxtPassword fires
            // TxtPassword_PasswordChanged, which clears this box, and doing it the other way round
            // would leave the verify box empty.
            TxtPasswordVerify.Password = Actual.Password;

            // Invoices exist only for saved customers. VerFactura_Click repeats this check.
            HyperLinkVerFactura.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;
            base.RaiseActualChanged(wait);
        }

        /// <summary>
        /// Copies the numeric stock limit into its text twin for editing. SaveEntity converts it
        /// back. It then starts change tracking on the contact, the addresses and the customer, and
        /// applies the local currency when none is set.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            if (Actual.CantMaxMostrarStock != null) Actual.CantMaxMostrarStockStr = Actual.CantMaxMostrarStock.ToString();

            Actual.DatosEmpresa.StartTrackings(x => x.Contacto, x => x.Direcciones);
            Actual.StartTracking();
            if (Actual.CreditoMoneda == null)
                Actual.CreditoMoneda = MonedaLocal;
            base.OnActualSetted(wait);
        }

        /// <summary>
        /// Hands the base form the delete button defined in the XAML.
        /// </summary>
        protected override Button DeleteButton
        {
            get
            {
                return BtnDelete;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// txtCodigo is the only control the base form is given to focus.
        /// </summary>
        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement>() { txtCodigo }; }
        }

        /// <summary>
        /// Any change to the main password empties the verify box. The user must retype it, or
        /// DoSave rejects the save.
        /// </summary>
        private void TxtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                TxtPasswordVerify.Password = "";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Opens the employee picker limited to wholesale sellers and loads the chosen employee by
        /// ID. It checks the seller flag again. If the flag is not set, it clears the current
        /// seller, refreshes the form and returns null. A cancelled picker also returns null.
        /// </summary>
        private object SearchVendedorMayoristaClick(WaitCursorHelper wait)
        {
            Empleado selection = null;
            var securitySelection = SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>.GetSingle(App, wait, false);
            securitySelection.SelectOnlyVendedorMayorista = true;
            if (securitySelection.ShowPopup(ContainerWindow, wait))
                selection = Facade.GetObjectByID<Empleado>(securitySelection.SelectedItem.ID, _QueryHelper);
            if (selection != null)
            {
                if (!selection.EsVendedorMayorista)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EmpleadoDebeSerVendedorMayorista, wait);
                    Actual.Vendedor = null;
                    RaiseActualChanged(wait);
                }
                else
                    return selection;
            }
            return null;
        }

        /// <summary>
        /// Takes the first employee matching the code. It returns the full entity only when that
        /// employee is a wholesale seller. Otherwise it shows an error, with the selector's
        /// AvoidNotFoundMessage raised only while the message is open, and returns null.
        /// </summary>
        private object SearchVendedorMayoristaByCode(string code, WaitCursorHelper wait)
        {
            var result = Facade.GetEmpleadosByFilter(code, null, null, null, null, null, null, null, false, true, _QueryHelper).FirstOrDefault();
            if (result == null)
                return null;
            else
            {
                if (result.EsVendedorMayorista)
                    return Facade.GetObjectByID<Empleado>(result.ID, _QueryHelper);
                else
                {
                    SelVendedorMayorista.AvoidNotFoundMessage = true;
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EmpleadoDebeSerVendedorMayorista, wait);
                    SelVendedorMayorista.AvoidNotFoundMessage = false;
                    return null;
                }
            }
        }

        /// <summary>
        /// Sets the text to the label of the company's tax-ID type, then applies a regex mask shown
        /// as the display format. A type outside the three cases keeps RegEx as the mask type but
        /// gets no mask.
        /// </summary>
        private void NumRegImpositivoLbl_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (sender is TextEdit)
                {
                    var textEdit = sender as TextEdit;
                    textEdit.Text = new TipoRegistroImpositivoLabelConverter().Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();
                }

                if (sender is TextEdit)
                {
                    var textEdit = sender as TextEdit;
                    textEdit.MaskType = MaskType.RegEx;
                    textEdit.MaskUseAsDisplayFormat = true;
                    switch (App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                    {
                        case TipoRegistroImpositivo.RUT:
                            {
                                textEdit.Mask = NumRegImpositivoUtils.RUT_MASK;
                                break;
                            }
                        case TipoRegistroImpositivo.CUIT:
                            {
                                textEdit.Mask = NumRegImpositivoUtils.CUIT_MASK;
                                break;
                            }
                        case TipoRegistroImpositivo.RUT_PY:
                            {
                                textEdit.Mask = NumRegImpositivoUtils.RUT_PY_MASK;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void EntityEditForm_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Builds the account statement for this customer. OnLoading can cancel it, and then the
        /// given reason is shown as an information message instead of the popup.
        /// </summary>
        private void LnkVerSaldoCliente_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var caso = new EstadoCuentaCliente(App, new EntityID<Cliente>(Actual.IDCliente));
                CancelLoadingEventArgs args = new CancelLoadingEventArgs();
                caso.OnLoading(args);
                if (args.Cancel)
                {
                    MessageHandler.ShowInformationMessage(ContainerWindow, args.CancelMotive);
                    return;
                }
                caso.ShowPopup(ContainerWindow, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        /// <summary>
        /// Adds the extra data fields when the general layout loads. AddDatoXFields guards against
        /// adding them twice.
        /// </summary>
        private void LayCtrlDatosGenerales_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                AddDatoXFields();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Returns a fresh copy of the chosen price list loaded by ID, or null when nothing is
        /// chosen.
        /// </summary>
        private object SearchListaPrecioClick(WaitCursorHelper wait)
        {
            var selection = SelectEntity<ListaPrecio>(wait);
            if (selection == null) return null;
            return Facade.GetObjectByID<ListaPrecio>(selection.ID);
        }

        /// <summary>
        /// Uses the first price list matching the code. It returns null when none matches.
        /// </summary>
        private object SearchListaPrecioByCode(string code, WaitCursorHelper wait)
        {
            var data = Facade.GetListasPreciosByFilters(code).FirstOrDefault();
            if (data == null) return null;
            return Facade.GetObjectByID<ListaPrecio>(data.ID);
        }

        /// <summary>
        /// Opens the invoice query for this customer inside a wait cursor. For unsaved customers it
        /// does nothing.
        /// </summary>
        private void VerFactura_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Actual.IsNewEntity())
                {
                    using (var wait = this.WaitCursor())
                    {
                        App.OpenConsultaFacturas(ContainerWindow, Actual, wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Set on the first call to AddDatoXFields. Loaded can fire more than once in WPF, and
        /// without this flag the fields would be added again each time.
        /// </summary>
        private bool DatoXLoaded = false;
        private void AddDatoXFields()
        {
            if (DatoXLoaded) return;
            DatoXLoaded = true;
            // Each field returned for this key is appended to the general data layout in the order
            // given.
            var fields = GetDatoXFields("Cliente_Mayorista");
            foreach (var field in fields) LayCtrlDatosGenerales.Children.Add(field);
        }
    }
}
