/*
 * Edits a retail end customer in a WPF form built on EntityEditForm, adding lookups, validation
 * and side actions around the base save flow. The constructor loads lookups and parameters for the
 * session branch or company before InitializeComponent, and NewItem, OnActualSetted and the
 * validation handlers read them later. DoSave runs a chain of checks, and any one of them can
 * cancel the save by returning false. It then calls base.DoSave and, if the e-mail changed and the
 * coupon parameter is active, generates or resends a discount coupon. SaveEntity syncs the
 * external account, persists the customer and, for a new customer with a default loyalty card,
 * adds a card and saves again. Some tabs load their data on Loaded, and flags keep that to a
 * single run.
 */
namespace MileLio.Commons.UI.Ediciones
{
    using DevExpress.Xpf.Bars;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Input;
    using System.Linq.Expressions;
    using MileLio.Commons.Exceptions;
    using MileLio.Commons.Properties;
    using MileLio.Commons.UI.BaseWindows;
    using MileLio.Commons.UI.Controls;
    using MileLio.Commons.UI.Misc;
    using MileLio.Commons.UI.Popups;
    using MileLio.Commons.Utils;
    using DevExpress.Xpf.Core;
    using MileLio.Common.BL;
    using MileLio.Common.BL.Utils;
    using Entities;
    using Labels = Properties.Labels;

    using MileLio.Commons.UI.Interfaces;

    /// <summary>
    /// Lógica de interacción para ClienteRetailEdit.xaml
    /// </summary>
    public partial class ClienteRetailEdit : EntityEditForm<ClienteFinalRetail>, INotifyPropertyChanged
    {
        #region Atributos
        /// <summary>
        /// E-mail of the customer as it stood when Actual was set in OnActualSetted. DoSave and
        /// TextEditEmail_EditValueChanged compare the current e-mail with it to tell whether the
        /// address changed.
        /// </summary>
        public string MailActualCliente;
        public string UsuarioCreacion { get; set; }
        public string UsuarioModificacion { get; set; }
        /// <summary>
        /// Lookups filled once in the constructor. CopyValuesToActualInternal resolves document
        /// types from TipoDocumentoIdentidadLookup, and NewItem matches the default category in
        /// CategoriaClienteRetailLookup.
        /// </summary>
        public List<CategoriaClienteRetail> CategoriaClienteRetailLookup { get; set; }
        public List<TipoDocumentoIdentidad> TipoDocumentoIdentidadLookup { get; set; }
        /// <summary>
        /// Card number typed for BtnAdd_Click, which requires it to be above zero and resets it to
        /// null after each successful add.
        /// </summary>
        public long? Numero { get; set; }
        /// <summary>
        /// Card chosen for BtnAdd_Click. The constructor presets it only when TarjetasLookup holds
        /// exactly one card, and every successful add resets it to null.
        /// </summary>
        public TarjetaFidelizacion Tarjeta { get; set; }
        public List<TarjetaFidelizacion> TarjetasLookup { get; set; }
        /// <summary>
        /// OnActualSetted sets this to true once the coupon mail parameter resolves an entity ID,
        /// and this class never sets it back to false. It gates coupon sending in DoSave.
        /// </summary>
        public bool paramEnviarCuponMail { get; set; } = false;
        /// <summary>
        /// NewItem sets this from the default-card parameter. SaveEntity uses its presence to
        /// decide whether a new customer gets an automatic loyalty card after the first save.
        /// </summary>
        public TarjetaFidelizacion TarjetaFidelizacionPorDefecto { get; set; }
        /// <summary>
        /// NewItem picks this from CategoriaClienteRetailLookup using the default-category
        /// parameter, and also stores that parameter's ID on the new customer.
        /// </summary>
        public CategoriaClienteRetail CategoriaClienteRetailDefault { get; set; }
        public bool _fechaEnable = true;
        /// <summary>
        /// Bound enabled state of the birth-date editor. The setter does not notify, so
        /// ChxValidarFechaNacimiento_Click raises PropertyChanged for it explicitly.
        /// </summary>
        public bool FechaEnabled
        {
            get
            {
                return _fechaEnable;
            }
            set
            {
                _fechaEnable = value;
                }
        }
        public bool PermisoVerFactura { get; set; }
        /// <summary>
        /// The constructor reads these parameter values once. Before any use, NewItem and
        /// OnActualSetted check each for null and for a missing entity ID.
        /// </summary>
        private MileLio.Entities.ParametroInst ParamIdTarjFidelizacionDefaultParam;
        private MileLio.Entities.ParametroInst ParamIdCategoriaClienteRetailDefaultParam;
        private MileLio.Entities.ParametroInst ParamMail;
        /// <summary>
        /// Guards AddDatoXFields so the extra fields go into LayCtrlDatosOtros only on the first
        /// Loaded event; later events would otherwise add them again.
        /// </summary>
        private bool DatoXLoaded = false;

        private string _docMask = "";
        /// <summary>
        /// Mask for the identity-document editor. The setter raises PropertyChanged, so the bound
        /// editor picks up the mask of each newly chosen document type.
        /// </summary>
        public string DocMask { get { return _docMask; } set { _docMask = value; RaisePropertyChanged<ClienteRetailEdit>(this, x => x.DocMask); } }
        /// <summary>
        /// Parameter-driven flags: RequerirFechaNacimiento locks the birth-date checkbox,
        /// RequerirCelular drives CelularEdit_Validate, and RequerirDireccion makes DoSave demand
        /// an address.
        /// </summary>
        public bool RequerirFechaNacimiento { get; set; }
        public bool RequerirCelular { get; set; }
        public bool RequerirDireccion { get; set; }

        #endregion

        #region Construcción e Inicialización

        /// <summary>
        /// Lookups and parameters are loaded before InitializeComponent so bindings find them at
        /// load time. The control adjustments that follow need the XAML elements, so they must come
        /// after InitializeComponent.
        /// </summary>
        public ClienteRetailEdit(IIPointApp app)
          : base(app)
        {
            CategoriaClienteRetailLookup = Facade.GetAllObject<CategoriaClienteRetail>(_QueryHelper);
            TipoDocumentoIdentidadLookup = Facade.GetAllObject<TipoDocumentoIdentidad>(_QueryHelper);
            TarjetasLookup = Facade.GetAllObject<TarjetaFidelizacion>(_QueryHelper);
            if (TarjetasLookup != null && TarjetasLookup.Count == 1)
                Tarjeta = TarjetasLookup.First();

            // Permission to view sales invoices, checked once against the session's permission
            // entity and stored for binding.
            PermisoVerFactura = Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.CONSULTAR_FACTURAS_VENTA, App.SessionManager.GetEntidadParaPermisoSeguridad(), App.SessionManager.PermisosUsuario);

            // Parameters are resolved for the session branch when there is one, and for the
            // company otherwise.
            Commons.Interfaces.ISTEntity entidad = App.SessionManager.Sucursal != null ? (Commons.Interfaces.ISTEntity)App.SessionManager.Sucursal : (Commons.Interfaces.ISTEntity)App.SessionManager.Empresa;
            // Fetches the six parameter definitions in one call, and each GetValorParametro below
            // receives this set together with entidad.
            var parametros = Facade.GetParametros(null,
                ParametrosCodes.REQUERIR_FECHA_NACIMIENTO_CLIENTES_RETAIL,
                ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL,
                ParametrosCodes.REQUERIR_DIRECCION_CLIENTES,
                ParametrosCodes.TARJETA_FIDELIZACION_POR_DEFECTO,
                ParametrosCodes.TIPO_CLIENTE_RETAIL_DEFAULT,
                ParametrosCodes.CUPON_CAMBIO_MAIL_REPORTE);

            RequerirFechaNacimiento = Facade.GetValorParametro(entidad, ParametrosCodes.REQUERIR_FECHA_NACIMIENTO_CLIENTES_RETAIL, true, parametros).GetBoolean();
            RequerirCelular = Facade.GetValorParametro(entidad, ParametrosCodes.REQUERIR_CELULAR_CLIENTES_RETAIL, true, parametros).GetBoolean();
            RequerirDireccion = Facade.GetValorParametro(entidad, ParametrosCodes.REQUERIR_DIRECCION_CLIENTES, true, parametros).GetBoolean();
            ParamIdTarjFidelizacionDefaultParam = Facade.GetValorParametro(entidad, ParametrosCodes.TARJETA_FIDELIZACION_POR_DEFECTO, true, parametros);
            ParamIdCategoriaClienteRetailDefaultParam = Facade.GetValorParametro(entidad, ParametrosCodes.TIPO_CLIENTE_RETAIL_DEFAULT, true, parametros);
            ParamMail = Facade.GetValorParametro(entidad, ParametrosCodes.CUPON_CAMBIO_MAIL_REPORTE, true, parametros);

            InitializeComponent();

            // When the birth date is required, the skip-validation checkbox starts unchecked and
            // locked. RetrieveSelectedEntity re-enables it for stored customers.
            if (RequerirFechaNacimiento)
            {
                ChxValidarFechaNacimiento.IsChecked = false;
                ChxValidarFechaNacimiento.IsEnabled = false;
            }

            // Under this application ID the category combo starts locked.
            // BtnCambiarClasificacion_Click can unlock it after a permission check.
            if (app.ApplicationID == ApplicationID.MileLioSales)
                CmbCategoriaCliente.IsEnabled = false;
            
            // Called with null arguments only to set the initial enabled state of the change and
            // delete address buttons, which start disabled because nothing is selected.
            LstDirecciones_SelectionChanged(null, null);

            // The external-systems tab is hidden when GetSistemasExternos returns no entries.
            if (App.Facade.GetSistemasExternos().Count == 0)
                tabItemSistemasExternos.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Loads the customer by ID and sets the birth-date checkbox from it. The box is checked
        /// when the stored birth date is null, so a customer without a date passes
        /// DateEdit_Validate. A null customer also leaves the box checked and is returned as is.
        /// </summary>
        protected override ClienteFinalRetail RetrieveSelectedEntity(long id)
        {
            var cliente = Facade.GetClienteRetailByID(id, _QueryHelper);

            if (RequerirFechaNacimiento)
                ChxValidarFechaNacimiento.IsEnabled = true;

            ChxValidarFechaNacimiento.IsChecked = cliente?.FechaNacimiento == null;
            return cliente;
        }
        /// <summary>
        /// Copies identity and tax fields from another ClienteFinalRetail onto Actual and ignores
        /// any other type. The document type is looked up by ID only when the source ID is not
        /// zero, so an unset ID keeps Actual's current type. An ID missing from the lookup sets the
        /// type to null.
        /// </summary>
        protected override void CopyValuesToActualInternal<T>(T ValuesToCopy)
        {
            var cli = ValuesToCopy as ClienteFinalRetail;

            if (cli == null)
                return;

            if (cli.IDTipoDocIdentidad != default(long)) Actual.TipoDocIdentidad = TipoDocumentoIdentidadLookup.FirstOrDefault(x => x.ID == cli.IDTipoDocIdentidad);
            Actual.DocumentoIdentidad = cli.DocumentoIdentidad;
            Actual.Nombre = cli.Nombre;
            Actual.Apellido = cli.Apellido;
            Actual.Telefono1 = cli.Telefono1;
            Actual.NumeroRegistroImpositivo = cli.NumeroRegistroImpositivo;
            Actual.EmpresaCliente = cli.EmpresaCliente;
            Actual.CondicionIVA = cli.CondicionIVA;
        }
        #endregion
        #region Eventos

        /// <summary>
        /// Builds the blank customer for a new record. It reloads the session company by ID and
        /// uses its default document type, then loads the default card and category from parameters
        /// when they hold an entity ID. Without a session company, Empresa and TipoDocIdentidad
        /// stay unset.
        /// </summary>
        protected override ClienteFinalRetail NewItem(WaitCursorHelper wait)
        {
            var cli = new ClienteFinalRetail();

            if (App.SessionManager.Empresa != null)
            {
                cli.Empresa = Facade.GetObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper);

                cli.TipoDocIdentidad = cli.Empresa.TipoDocumentoIdentidadDefault;
            }

            if (ParamIdTarjFidelizacionDefaultParam != null && ParamIdTarjFidelizacionDefaultParam.GetIDEntidad() != null)
            {
                long TarjFidelizacionDefaultParam = ParamIdTarjFidelizacionDefaultParam.GetIDEntidad().Value;
                TarjetaFidelizacionPorDefecto = Facade.GetObjectByID<TarjetaFidelizacion>(TarjFidelizacionDefaultParam, _QueryHelper);
            }

            if (ParamIdCategoriaClienteRetailDefaultParam != null && ParamIdCategoriaClienteRetailDefaultParam.GetIDEntidad() != null)
            {
                long IdCategoriaClienteRetailDefault = ParamIdCategoriaClienteRetailDefaultParam.GetIDEntidad().Value;
                // Example: a parameter ID of 3 picks the lookup entry whose
                // IDCategoriaClienteRetail is 3, or null if there is none. The customer gets
                // IDCategoriaCliente 3 either way.
                CategoriaClienteRetailDefault = (CategoriaClienteRetailLookup.Where(x => x.IDCategoriaClienteRetail == IdCategoriaClienteRetailDefault).FirstOrDefault());
                cli.IDCategoriaCliente = IdCategoriaClienteRetailDefault;
            }

            return cli;
        }

        /// <summary>
        /// The creation branch and the invoice link are collapsed while Actual is new, and shown
        /// for stored customers, before the base notification runs.
        /// </summary>
        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            itemSucursalCreacion.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;
            HyperLinkVerFactura.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;
            base.RaiseActualChanged(wait);
        }

        /// <summary>
        /// Runs after the base setup for each new Actual, records the e-mail baseline and decides
        /// whether the coupon button shows. The button is hidden for new customers, for customers
        /// without an e-mail, and while the coupon parameter has no entity ID.
        /// </summary>
        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);
            MailActualCliente = Actual.Email;

            if (ParamMail != null && ParamMail.GetIDEntidad() != null)
                paramEnviarCuponMail = true;

            if (!paramEnviarCuponMail || StringUtils.IsNullOrWhiteSpace(MailActualCliente))
                bEnviarCupon.Visibility = Visibility.Collapsed;

            if (Actual.IsNewEntity())
            {
                bEnviarCupon.Visibility = Visibility.Collapsed;
            }
            else if (App.ApplicationID == ApplicationID.MileLioSales && Actual != null
                && Actual.Nombre.ToLowerInvariant() == "consumidor" && Actual.Apellido.ToLowerInvariant() == "final")
            {
                // Throwing here stops a stored customer named Consumidor Final, compared
                // case-insensitively, from being edited under this application ID. New customers
                // never reach this check.
                throw new BusinessException("No se puede editar el cliente \"Consumidor Final\" desde MileLio Sales. \\n Modifique el cliente desde MileLio Manager", ExceptionType.Default);
            }
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        /// <summary>
        /// Validation steps run in order, and each one cancels the save by returning false, in some
        /// cases after selecting the offending tab or field. An invalid e-mail throws a
        /// BusinessException instead. Only after every check passes is base.DoSave called, and its
        /// result is what this method returns.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper waitCursor)
        {
            // With no sex selected the user is asked to confirm, and the save continues on
            // acceptance. An explicit SinDefinir value is rejected outright.
            if (RadioButtonSexo.SelectedItem == null)
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.ClienteRetailEdit_ValidateSexoCliente, waitCursor)) return false;
            }
            if (RadioButtonSexo.SelectedItem is Sexo && (Sexo)RadioButtonSexo.SelectedItem == Sexo.SinDefinir)
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, "Debe seleccionar el Sexo", waitCursor);
                return false;
            }
        
            // Customers with RespInscripto tax status must have a registration number, a company
            // name and at least one address. The messages are filled with the status label and the
            // label of the company's default registration type.
            if (Actual.CondicionIVA == CondicionIVA.RespInscripto)
            {
                string CondicionIvaCliente = (new CondicionIVALabelConverter()).Convert(Actual.CondicionIVA, null, null, null).ToString();
                string DocumentoReg = (new TipoRegistroImpositivoLabelConverter()).Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();

                if (StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_RUTVacio, CondicionIvaCliente, DocumentoReg), waitCursor, null);
                    tabDatosFacturacion.IsSelected = true;
                    FocusManager.SetFocusedElement(this, ((IInputElement)txtRegistroImpositivo));
                    return false;
                }
                if (StringUtils.IsNullOrWhiteSpace(Actual.EmpresaCliente))
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_RazonSocalVacia, CondicionIvaCliente, DocumentoReg), waitCursor, null);
                    tabDatosFacturacion.IsSelected = true;
                    FocusManager.SetFocusedElement(this, ((IInputElement)txtEmpresaCliente));
                    txtEmpresaCliente.Focus();
                    return false;
                }
                if (Actual.Direcciones.Count == 0)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString(Labels.ClienteRetailEdit_Inscripto_DireccionesVacio, CondicionIvaCliente, DocumentoReg), waitCursor, null);
                    tabDatosBasicos.IsSelected = true;
                    // Opens the new-address popup right away so the user can supply the missing
                    // address. The save still returns false and has to be repeated.
                    BtnAddDir_Click(null, null);
                    return false;
                }
            }
            // Parameter-driven address requirement, checked for every tax status after the
            // RespInscripto checks.
            if (RequerirDireccion && Actual.Direcciones.Count == 0)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.ClienteRetailEdit_DireccionRequeridaError, waitCursor);
                return false;
            }
            
            // Validates the number by the company's default registration type. Types other than
            // CUIT, RUT and RUT_PY skip this validation.
            if (!StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
            {
                switch (App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                {
                    case TipoRegistroImpositivo.CUIT:
                        var rCUIT = NumRegImpositivoUtils.ValidarCUIT(Actual.NumeroRegistroImpositivo);
                        if (!rCUIT.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, rCUIT.Message, waitCursor);
                            return false;
                        }
                        break;
                    case TipoRegistroImpositivo.RUT:
                        var rRUT = NumRegImpositivoUtils.ValidarRUT(Actual.NumeroRegistroImpositivo);
                        if (!rRUT.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, rRUT.Message, waitCursor);
                            return false;
                        }
                        break;
                    case TipoRegistroImpositivo.RUT_PY:
                        var rRUT_PY = NumRegImpositivoUtils.ValidarRUT_PY(Actual.NumeroRegistroImpositivo);
                        if (!rRUT_PY.IsValid)
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, rRUT_PY.Message, waitCursor);
                            return false;
                        }
                        break;
                }
            }

            // The identity document is checked with ValidarCI only when the selected document
            // type's name equals CI-UY, ignoring case.
            if (!StringUtils.IsNullOrWhiteSpace(Actual.DocumentoIdentidad) && Actual.TipoDocIdentidad != null && StringUtils.EqualsIgnoreCase(Actual.TipoDocIdentidad.Nombre, "CI-UY"))
            {
                //valido cedula de identidad de Uruguay
                var numRegResult = NumRegImpositivoUtils.ValidarCI(Actual.DocumentoIdentidad);
                if (!numRegResult.IsValid)
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, numRegResult.Message, waitCursor);
                    return false;
                }
            }

            if (!StringUtils.IsNullOrWhiteSpace(Actual.NumeroRegistroImpositivo))
            {
                // Searches for other customers with the same registration number, excluding this
                // one by ID. A match only asks for confirmation, so the save goes ahead if the
                // user accepts.
                var cliExistente = Facade.GetClientesRetailByFilters(null, null, null, Actual.NumeroRegistroImpositivo, null, null, false, true, null, null, _QueryHelper)
                                                .Where(x => x.ID != Actual.ID).FirstOrDefault();

                if (cliExistente != null)
                {
                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString(Labels.Cliente_ConfirmarMismoRegistroImpositivo, cliExistente.Nombre, Actual.NumeroRegistroImpositivo), waitCursor))
                        return false;
                }
            }
            
            // An empty e-mail is allowed, but a non-empty one must pass IsValidEmail.
            if (!StringUtils.IsNullOrEmpty(Actual.Email))
            {
                if (!StringUtils.IsValidEmail(Actual.Email)) throw new BusinessException("Correo No válido", ExceptionType.Default);
            }
            // Coupon handling runs after the base save, and only when the e-mail is non-blank,
            // differs from MailActualCliente after trimming and ignoring case, and
            // paramEnviarCuponMail is true.
            var save = base.DoSave(closing, waitCursor);

            if (!StringUtils.IsNullOrWhiteSpace(Actual.Email) && !StringUtils.EqualsIgnoreCaseTrimmed(Actual.Email,this.MailActualCliente) && paramEnviarCuponMail)
            { // Existe parámetro de mail de cliente y realmente se efectuó cambios 

                #region Generar Cupón y Enviar por Mail

                GenerarCuponYEnviarPorMail();

                #endregion
            }

            return save;
        }

        /// <summary>
        /// If GetUltimoCupon finds a coupon for this customer and e-mail, it is resent; otherwise a
        /// new coupon is generated and sent. SendMailCompleted reports the outcome. Before an
        /// existing coupon is resent, MailEnviado is set to the current e-mail. If that e-mail
        /// equals MailActualCliente, the user is told instead that it was already sent.
        /// </summary>
        private void GenerarCuponYEnviarPorMail()
        {
            using (var wait = WaitCursor())
            {
                Tuple<CuponPromo, DevExpress.XtraReports.UI.XtraReport> resulReport = Facade.GetUltimoCupon(new EntityID<Cliente>(Actual.ID), Actual.Email);

                if ( resulReport== null)
                { // No tenía cupones emitidos
                    resulReport = Facade.GenerarCuponDescuento(Actual);
                    
                    Facade.EnviarCuponMail(  resulReport.Item1, resulReport.Item2,PrincipalBase.MailConfiguration, SendMailCompleted); // Se envía cupón
                }
                else
                {
                    // Tenía cupones emitidos, se lo envía al nuevo mail
                    if (StringUtils.EqualsIgnoreCase(MailActualCliente,Actual.Email))
                    { // Ya fue enviado el último cupón a este mail
                        MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(Labels.ClienteFinalRetail_CuponYaEnviado,Actual.Email), wait);
                        return; // ya le llega por mail el último cupón.
                    }

                    // The reused coupon records the address it is now being sent to.
                    resulReport.Item1.MailEnviado = Actual.Email;
                    Facade.EnviarCuponMail(resulReport.Item1, resulReport.Item2, PrincipalBase.MailConfiguration, SendMailCompleted);
                }
            }
        }
        /// <summary>
        /// Resend action behind the coupon button. With no prior coupon it offers to create one
        /// through GenerarCuponYEnviarPorMail. A coupon with FechaUso set is only reported as used.
        /// Any other coupon is sent again unchanged after confirmation.
        /// </summary>
        private void RenviarCupon(WaitCursorHelper wait)
        {
            Tuple<CuponPromo, DevExpress.XtraReports.UI.XtraReport> resulReport = Facade.GetUltimoCupon(new EntityID<Cliente>(Actual.ID), Actual.Email);

            if (resulReport == null)
            {
                // No tenía cupones emitidos
                if (MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Labels.ClienteRetailEdit_NoExisteCuponCliente, Actual.NombreApellido, Actual.Email), wait, "Enviar", null))
                    GenerarCuponYEnviarPorMail(); // envio uno

            }
            else
            {

                if (resulReport.Item1.FechaUso.HasValue) //Si esta Usado    
                    MessageHandler.ShowInformationMessage(ContainerWindow, string.Format(Labels.ClienteRetailEdit_CuponYaUtilizado, Actual.NombreApellido, Actual.Email), wait);
                else if (MessageHandler.ShowConfirmationMessage(ContainerWindow, StringUtils.FormatString("Se re-enviará un Cupón de Descuento a {0}. ¿Desea Continuar?", Actual.Email), null, "Enviar", null))
                    Facade.EnviarCuponMail(resulReport.Item1, resulReport.Item2, PrincipalBase.MailConfiguration, SendMailCompleted);// reenvio el mismo
            }
        }
        /// <summary>
        /// With no ID text, every linked account is deleted. The account is updated only when the
        /// lookup loaded a picture; UpdateFacebookUser clears the picture when the lookup throws,
        /// so a failed lookup leaves the linked accounts as they are.
        /// </summary>
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            CuentaCliente cuenta = null;

            if (StringUtils.IsNullOrWhiteSpace(txtFBID.Text))
            {
                // ToList takes a copy, so RemoveWithDelete can change CuentasSistExterno while the
                // loop runs.
                foreach (CuentaCliente c in Actual.CuentasSistExterno.ToList())
                    Actual.CuentasSistExterno.RemoveWithDelete(c);
            }
            else if (fbUserImage.Source != null)
            {
                // Only the first existing account is updated, and a customer without accounts gets
                // a new one.
                if (Actual.CuentasSistExterno.Any())
                    cuenta = Actual.CuentasSistExterno.First();
                else
                    cuenta = new CuentaCliente();

                // A new account gets external system ID 1 when none is set, and an existing
                // account keeps its system ID.
                if (cuenta.IDSistemaExterno == default(long))
                    cuenta.IDSistemaExterno = 1;

                cuenta.IdentificadorExterno = txtFBID.Text.Trim();
                cuenta.NombreExterno = fbProperties.Text;
                Actual.CuentasSistExterno.Add(cuenta);
            }
            // Evaluated before SaveClienteFinalRetail, so it reflects whether the customer was new
            // before this save.
            bool crearTarjeta = Actual.IsNewEntity() && TarjetaFidelizacionPorDefecto != null;

            Facade.SaveClienteFinalRetail(Actual);
            ArchControl.NewDocID = Actual.ID;

            if (crearTarjeta)
                CrearTarjetaFidelización();
        }
        protected override System.Windows.Controls.Button DeleteButton { get { return BtnDelete; } }
        protected override List<FrameworkElement> ControlsToFocus { get { return new List<FrameworkElement>() { GrdMain }; } }
        #endregion

        #region Eventos
        /// <summary>
        /// Adds a loyalty card to Actual from Tarjeta and Numero. It rejects a missing card, a
        /// number that is null or not positive, and a card-and-number pair already in
        /// Fidelizaciones. On success the card starts with zero points and the grid is marked
        /// modified. Both inputs are then cleared with explicit notifications, because their
        /// setters do not raise PropertyChanged.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (Actual == null)
                        return;

                    if (Tarjeta == null)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.Validation_EmptyField, EntitiesFields.Entity_TarjetaFidelizacion), wait);
                        return;
                    }
                    if (Numero == null || Numero <= 0)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.Validation_EmptyField, Labels.NumeroTarjetaFidelizacion), wait);
                        return;
                    }
                    // A duplicate means the same card, compared with Equals, together with the
                    // same number. The same number on a different card is allowed.
                    if (Actual.Fidelizaciones.Any(x => x.TarjetaFidelizacion.Equals(Tarjeta) && x.Numero == Numero))
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.FidelizacionClientes_NumeroDuplicado, wait);
                        return;
                    }


                    FidelizacionCliente fid = new FidelizacionCliente
                    {
                        Puntos = 0,
                        Numero = Numero.Value,
                        TarjetaFidelizacion = Tarjeta,
                        ClienteRetail = (ClienteRetail)Actual
                    };
                    Actual.Fidelizaciones.Add(fid);
                    SetModified(GridFidelizaciones);

                    Tarjeta = null;
                    Numero = null;
                    RaisePropertyChanged<ClienteRetailEdit>(this, x => x.Tarjeta);
                    RaisePropertyChanged<ClienteRetailEdit>(this, x => x.Numero);
                    this.IsModified = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Opens an empty address popup and appends the result only when the dialog returns true.
        /// The new address becomes selected if nothing was selected before.
        /// </summary>
        private void BtnAddDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    DireccionPopup Pop = new DireccionPopup(ContainerWindow, null);
                    if (Pop.ShowWindowDialog(wait) == true)
                    {
                        Actual.Direcciones.Add(Pop.Direccion);
                        SetModified(LstDirecciones);
                        if (LstDirecciones.SelectedItem == null && Actual.Direcciones.Count > 0)
                            LstDirecciones.SelectedItem = Actual.Direcciones.Last();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Edits the selected address in the popup. The list is marked modified only when the
        /// dialog is accepted and MergeDireccion returns true.
        /// </summary>
        private void BtnChangeDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    Direccion dir = LstDirecciones.SelectedItem as Direccion;

                    if (dir == null)
                        return;

                    DireccionPopup Pop = new DireccionPopup(ContainerWindow, dir);
                    if (Pop.ShowWindowDialog(wait) == true)
                        if (Pop.MergeDireccion())
                            SetModified(LstDirecciones);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Removes the selected address with RemoveWithDelete, then selects the last remaining
        /// address if the selection became empty.
        /// </summary>
        private void BtnDelDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Direccion dir = LstDirecciones.SelectedItem as Direccion;
                if (dir != null)
                {
                    Actual.Direcciones.RemoveWithDelete(dir);
                    SetModified(LstDirecciones);
                    if (LstDirecciones.SelectedItem == null && Actual.Direcciones.Count > 0)
                        LstDirecciones.SelectedItem = Actual.Direcciones.Last();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Copies the chosen document type's mask into DocMask, which notifies the bound editor.
        /// Any exception is passed to ExceptionHandler.
        /// </summary>
        private void CmbTipoDocIdentidad_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                DocMask = Actual.TipoDocIdentidad.Mascara;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void LstDirecciones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                BtnDelDir.IsEnabled = BtnChangeDir.IsEnabled = (LstDirecciones.SelectedItem != null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Opens the loyalty maintenance screen for this customer. When it returns true, the grid
        /// is reloaded from the facade rather than from Actual.Fidelizaciones.
        /// </summary>
        private void LnkFidelizacionClientes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    var casoUso = new MileLio.Commons.UI.Clientes.FidelizacionClientes(App, Actual.IDCliente, TipoCliente.Retail);
                    if (casoUso.ShowPopup(ContainerWindow, wait))
                        GridFidelizaciones.ItemsSource = Facade.GetFidelizacionesCliente(Actual.GetEntityID());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Shared Initialized handler for the layout item and the editor of the tax registration
        /// number, both configured from the company's default registration type. The layout item
        /// gets its label text, and the editor gets a regex mask that is also used as the display
        /// format. An unrecognised type leaves the mask unset, reports the error and calls
        /// BreakIntoDebugger.
        /// </summary>
        private void NumRegImpositivoItem_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (sender is DevExpress.Xpf.LayoutControl.LayoutItem)
                {
                    DevExpress.Xpf.LayoutControl.LayoutItem tmpTemplate = sender as DevExpress.Xpf.LayoutControl.LayoutItem;
                    tmpTemplate.Label = (new TipoRegistroImpositivoLabelConverter()).Convert(App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault, null, null, null).ToString();
                }
                
                if (sender is DevExpress.Xpf.Editors.TextEdit)
                {
                    DevExpress.Xpf.Editors.TextEdit tmpTemplate = sender as DevExpress.Xpf.Editors.TextEdit;
                    tmpTemplate.MaskType = DevExpress.Xpf.Editors.MaskType.RegEx;
                    tmpTemplate.MaskUseAsDisplayFormat = true;

                    switch (App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                    {
                        case TipoRegistroImpositivo.RUT:
                            tmpTemplate.Mask = NumRegImpositivoUtils.RUT_MASK;
                            break;
                        case TipoRegistroImpositivo.CUIT:
                            tmpTemplate.Mask = NumRegImpositivoUtils.CUIT_MASK;
                            break;
                        case TipoRegistroImpositivo.RUT_PY:
                            tmpTemplate.Mask = NumRegImpositivoUtils.RUT_PY_MASK;
                            break;
                        default:
                            ErrorReporter.ReportError(string.Format(@"Error en línea 320. 
                                                App.SessionManager.Empresa = {0}
                                                App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault = {1}",
                                                App.SessionManager.Empresa,
                                                App.SessionManager.Empresa.TipoDocumentoRegImpositivoDefault)
                                                , "Error en NroRegImpositivo: ClienteRetailEdit");
                            WindowExtensions.BreakIntoDebugger();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Ignores the click when the customer has no e-mail, and otherwise hands off to
        /// RenviarCupon.
        /// </summary>
        private void BtnEnviarCupon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    if (StringUtils.IsNullOrWhiteSpace(Actual.Email)) return;

                    RenviarCupon(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Unlocks the category combo only if the user holds the modify-classification permission
        /// for the session branch. Otherwise it shows an information message.
        /// </summary>
        private void BtnCambiarClasificacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.MODIFICAR_CLASIFICACION_CLIENTE_RETAIL, App.SessionManager.Sucursal, App.SessionManager.PermisosUsuario))
                {
                    CmbCategoriaCliente.IsEnabled = true;
                }
                else
                    MessageHandler.ShowInformationMessage(ContainerWindow, "No tiene permisos para MODIFICAR_CLASIFICACION_CLIENTE_RETAIL");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Shows the coupon button only while the typed e-mail matches MailActualCliente after
        /// trimming and ignoring case. Editing the address hides the button, and typing the
        /// original back shows it again.
        /// </summary>
        private void TextEditEmail_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            try
            {
                string value = e.NewValue?.ToString();

                if (!StringUtils.EqualsIgnoreCaseTrimmed(value, MailActualCliente))
                    bEnviarCupon.Visibility = Visibility.Collapsed; //cambió el mail, no tiene sentido enviarle cupón porque en este instante no es dueño del mail y no recibe el cupón.
                else
                    bEnviarCupon.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Sistemas Externos
        /// <summary>
        /// Pressing Enter in the ID box runs the lookup and marks the key as handled.
        /// </summary>
        private void txtFBID_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UpdateFacebookUser();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Leaving the ID box also runs the lookup, so fbUserImage reflects the current ID when
        /// SaveEntity reads it.
        /// </summary>
        private void txtFBID_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateFacebookUser();
        }

        /// <summary>
        /// Set on the first Loaded event of the external-systems tab, so the accounts are loaded
        /// and tracking is started only once.
        /// </summary>
        private bool datosExternosLoaded = false;

        /// <summary>
        /// For stored customers, loads the external accounts if they are not loaded yet and shows
        /// the account ID and name in the tab; if there are several accounts, the last one wins. It
        /// then refreshes the lookup and starts collection tracking on the loaded accounts.
        /// </summary>
        private void tabItemSistemasExternos_Loaded(object sender, RoutedEventArgs e)
        {
            if (datosExternosLoaded)
                return;
            datosExternosLoaded = true;

            if (Actual.IsNewEntity())
                return;

            Facade.LoadPropertiesIfNull<ClienteFinalRetail>(Actual, _QueryHelper, x => x.CuentasSistExterno);

            foreach (CuentaCliente cuenta in Actual.CuentasSistExterno)
            {
                txtFBID.Text = cuenta.IdentificadorExterno;
                fbProperties.Text = cuenta.NombreExterno;
            }

            UpdateFacebookUser();
            Actual.CuentasSistExterno.StartCollectionTrackings();
        }

        /// <summary>
        /// The audit tab is disabled for new customers. For stored ones the creating and modifying
        /// user names are looked up by ID and notified for binding, and a null modifier ID leaves
        /// UsuarioModificacion null. This runs on every Loaded event.
        /// </summary>
        private void tabItemDatosAuditoria_Loaded(object sender, RoutedEventArgs e)
        {
            if (Actual.IsNewEntity())
            {
                tabItemDatosAuditoria.IsEnabled = false;
            }
            else
            {
                UsuarioCreacion = Facade.GetObjectByID<MileLio.Entities.Usuario>(Actual.UsrCreacion)?.NombreUsuario;
                UsuarioModificacion = Actual.UsrModificacion != null ? Facade.GetObjectByID<MileLio.Entities.Usuario>((long)Actual.UsrModificacion)?.NombreUsuario : null;
                this.RaisePropertyChanged(nameof(UsuarioCreacion));
                this.RaisePropertyChanged(nameof(UsuarioModificacion));
            }
        }

        /// <summary>
        /// Opens the invoice query only for stored customers.
        /// </summary>
        private void VerFactura_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Actual.IsNewEntity())
                {
                    using (var wait = WaitCursor())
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
        /// Looks up the external user for the trimmed ID and shows the returned name and picture.
        /// The like marker is shown when Item3 has a value. A blank ID clears all three, and a
        /// failed lookup puts the exception message in place of the name and clears the picture.
        /// </summary>
        private void UpdateFacebookUser()
        {
            try
            {
                if (!StringUtils.IsNullOrWhiteSpace(txtFBID.Text))
                {
                    Tuple<string, Uri, DateTime?> usr = Facade.GetFacebookUser(txtFBID.Text.Trim());
                    fbUserImage.Source = new BitmapImage(usr.Item2);
                    fbProperties.Text = usr.Item1;
                    fbLike.Visibility = usr.Item3.HasValue ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    fbUserImage.Source = null;
                    fbProperties.Text = "";
                    fbLike.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                fbProperties.Text = ex.Message;
                fbUserImage.Source = null;
                fbLike.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Mail Cupon

        /// <summary>
        /// Callback passed to EnviarCuponMail. It reports success with the current e-mail, or
        /// failure with the error message.
        /// </summary>
        private void SendMailCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                    MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString("Se ha enviado el cupón de Descuento a {0}", Actual.Email));
                else
                    MessageHandler.ShowErrorMessage(ContainerWindow, "Error al enviar el mail del cupón", null, e.Error.Message);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region CrearTarjetaFidelizacion

        /// <summary>
        /// Creates the default loyalty card for a customer that SaveEntity has just saved. The card
        /// number is the identity document passed through QuitSpaces_Dots_Dash, and it must parse
        /// as a long. A parse failure or a duplicate shows an error, and the already-saved customer
        /// is left without the card. Otherwise the card is added with zero points and the customer
        /// is saved a second time.
        /// </summary>
        private void CrearTarjetaFidelización()
        {
            if (Actual != null && TarjetaFidelizacionPorDefecto != null)
            {
                using (var wait = WaitCursor())
                {
                    long NroTarjeta;
                    if (long.TryParse(StringUtils.QuitSpaces_Dots_Dash(Actual.DocumentoIdentidad), out NroTarjeta))
                    {
                        if (Actual.Fidelizaciones.Any(x => x.TarjetaFidelizacion.Equals(TarjetaFidelizacionPorDefecto) && x.Numero == NroTarjeta))
                        {
                            MessageHandler.ShowErrorMessage(ContainerWindow, Labels.FidelizacionClientes_NumeroDuplicado, wait);
                            return;
                        }

                        FidelizacionCliente fid = new FidelizacionCliente
                        {
                            Puntos = 0,
                            Numero = NroTarjeta,
                            TarjetaFidelizacion = TarjetaFidelizacionPorDefecto,
                            ClienteRetail = (ClienteRetail)Actual
                        };
                        Actual.Fidelizaciones.Add(fid);

                        Facade.SaveClienteFinalRetail(Actual);
                    }
                    else
                        MessageHandler.ShowErrorMessage(ContainerWindow, StringUtils.FormatString("No es posible crear la tarjeta de fidelización con número {0}", StringUtils.QuitSpaces_Dots_Dash(Actual.DocumentoIdentidad)), wait);
                }
            }
        }

        #endregion
        private void LayCtrlDatosOtros_Loaded(object sender, RoutedEventArgs e)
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
        /// Adds the fields that GetDatoXFields returns for the key Cliente_Retail to
        /// LayCtrlDatosOtros, only once thanks to DatoXLoaded.
        /// </summary>
        private void AddDatoXFields()
        {
            if (DatoXLoaded)
                return;
            DatoXLoaded = true;

            var dxfs = GetDatoXFields("Cliente_Retail");
            foreach (var citem in dxfs)
                LayCtrlDatosOtros.Children.Add(citem);
        }


        /// <summary>
        /// When a cell phone is required, the editor is valid only with a non-null value other than
        /// the empty string. When it is not required, any value passes.
        /// </summary>
        private void CelularEdit_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (RequerirCelular)
            {
                if (Celular != null && e.Value != null && e.Value != "")
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
            else
            {
                e.IsValid = true;
            }
        }

        /// <summary>
        /// The birth date passes when the skip checkbox is checked or a value is present, and fails
        /// when it is empty and the box is unchecked. If either control is null, the validation
        /// result is left untouched.
        /// </summary>
        private void DateEdit_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (ChxValidarFechaNacimiento != null && FechaNacimiento != null)
            {

                bool disableValidation = (bool)ChxValidarFechaNacimiento.IsChecked;
                if (disableValidation)
                {// si el check está tildado entonces no hago la validacion porque campo FechaNacimiento no es requerido.
                    e.IsValid = true;
                }
                else if (e.Value != null)
                    e.IsValid = true;
                else
                    e.IsValid = false;

            }
        }

        /// <summary>
        /// Checking the box disables and clears the birth-date editor, and unchecking it enables
        /// the editor again. In both cases the editor revalidates and FechaEnabled is announced so
        /// its binding updates.
        /// </summary>
        private void ChxValidarFechaNacimiento_Click(object sender, RoutedEventArgs e)
        {
            if (ChxValidarFechaNacimiento != null && FechaNacimiento != null)
            {

                if (ChxValidarFechaNacimiento.IsChecked == true)
                {
                    FechaEnabled = false;
                     FechaNacimiento.Clear();
                }
                else if (ChxValidarFechaNacimiento.IsChecked == false)
                {
                    FechaEnabled = true;
                }

                FechaNacimiento.DoValidate();

                RaisePropertyChanged(nameof(FechaEnabled));
            }
        }

        /// <summary>
        /// Stored customers get their saved sex preselected when the radio group loads. New ones
        /// start with no selection, which DoSave asks the user to confirm.
        /// </summary>
        private void RadioButtonSexo_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Actual.IsNewEntity())
                RadioButtonSexo.SelectedItem = Actual.Sexo;
        }

        /// <summary>
        /// Changes the points of the focused loyalty row, and does nothing when no row is focused.
        /// </summary>
        private void bChangePointsTarFid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (var wait = WaitCursor())
                {
                    FidelizacionCliente fidCli = (FidelizacionCliente)GridFidelizaciones.GetFocusedRow();
                    if (fidCli == null)
                        return;
                    UpdatePuntosTarjetaFid(fidCli, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Requires authorization for the points permission first. On approval, the user enters the
        /// new points, prefilled with the current value. The facade is updated, and the
        /// authorization text records old and new points, for example 12.50 before and 20 after.
        /// That text is built before fid.Puntos is overwritten, so it still shows the old value.
        /// The grid is refreshed whenever authorization is granted, even if the input is cancelled.
        /// </summary>
        private void UpdatePuntosTarjetaFid(FidelizacionCliente fid, WaitCursorHelper wait)
        {
            AutorizacionWindow AutWindow = new AutorizacionWindow(App, ContainerWindow, typeof(FidelizacionCliente), fid.ID, Labels.FidelizacionClientes_EditPuntos,
                Labels.FidelizacionCliente_AutorizacionDenied, "", _QueryHelper, true, new string[] { FuncionesSeguridadCodes.MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE });
            if (AutWindow.ShowWindowDialog() == true)
            {
                var CamposPopup = new MessageInputPopup(Labels.ClienteRetailEdit_ModificarPuntos,
                                                        null, true, true);
                string Campo1 = EntitiesFields.Property_Puntos;
                CamposPopup.AddTextField(Campo1, "", true, DevExpress.Xpf.Editors.MaskType.Numeric, "N", fid.Puntos);

                if (CamposPopup.ShowWindowDialog(wait) == true)
                {

                    decimal p = (decimal)CamposPopup.GetFieldValue(Campo1);
                    Facade.UpdatePuntosTarjetaFid(fid.GetEntityID(), p);
                    AutWindow.Autorizacion.TextoAutorizacionUsuario = string.Format(Labels.FidelizacionCliente_Autorizacion, fid.ClienteRetail.NombreApellido, string.Format("{0:0.00}", fid.Puntos), p);
                    Facade.SaveAutorizacion(AutWindow.Autorizacion);
                    fid.Puntos = p;
                }

                GridFidelizaciones.RefreshData();
            }
        }

        private void tabDocumentos_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }

}
