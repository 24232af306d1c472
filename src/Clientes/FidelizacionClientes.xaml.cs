/*
 * A WPF use-case screen that manages a retail customer's or employee's loyalty cards: ClienteSel
 * picks the customer, BtnAdd_Click appends card and number pairs to its Fidelizaciones collection
 * shown in GridData, and DoSave persists the whole customer through Facade. Point balances of
 * existing cards follow a separate path, where an authorization dialog for the points-modification
 * security function must succeed before a popup asks for the amount. After that, Facade records
 * the movement, the in-memory row is updated and the grid is refreshed. _IsForEditForm decides
 * whether saving resets the screen for the next customer or closes it with a true result.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Commons = MileLio.Commons.Properties;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;

namespace MileLio.Commons.UI.Clientes
{
    public partial class FidelizacionClientes : CasoUso
    {
        /// <summary>
        /// True when built for a given customer through the three-argument constructor; the
        /// one-argument constructor sets it back to false after chaining, so standalone use keeps
        /// the screen open after each save.
        /// </summary>
        private bool _IsForEditForm;

        #region Properties
        /// <summary>
        /// Numero and Tarjeta hold the pending card entry read by BtnAdd_Click and reset after each
        /// successful add or Clear.
        /// </summary>
        public long? Numero { get; set; }
        public TarjetaFidelizacion Tarjeta { get; set; }
        public List<TarjetaFidelizacion> TarjetasLookup { get; set; }
        #endregion

        /// <summary>
        /// Constructor para un caso de uso en MP
        /// </summary>
        public FidelizacionClientes(IIPointApp app) : this(app, null, null)
        {
            // Runs after the chained constructor has set the flag to true, so the final value here
            // is false.
            _IsForEditForm = false;
        }


        public FidelizacionClientes(IIPointApp app, long? idCliente, TipoCliente? tipo) : base(app)
        {

            _IsForEditForm = true;
            // Loaded before InitializeComponent, so the card list already exists when the XAML is
            // built.
            TarjetasLookup = Facade.GetAllObject<TarjetaFidelizacion>(_QueryHelper);
            InitializeComponent();
            // Asks the selector to load Fidelizaciones for both ClienteFinalRetail and Empleado
            // results, so the grid has the card collection without a second query.
            ClienteSelectionIncludes csi = new ClienteSelectionIncludes(new Expression<Func<ClienteFinalRetail, object>>[] { x => x.Fidelizaciones }, null, new Expression<Func<Empleado, object>>[] { x => x.Fidelizaciones });
            ClienteSel.Init(this, idCliente, tipo, _QueryHelper, csi);
            // Re-initializes the selector on every Opened with the same customer and includes, so
            // a reopened screen reloads that customer's data.
            Opened += (a, b) =>
            {
                ClienteSel.Init(this, idCliente, tipo, _QueryHelper, csi);
            };
            
        }


        #region Overridden
        public override FrameworkElement ContentTitleElement { get { return this.ContentTitle; } }

        protected override Visual ModificationControlContainer => null;

        #endregion Overridden

        #region Events
        /// <summary>
        /// Employees and final retail customers go to different Facade save methods, chosen by the
        /// runtime type of the selected customer.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper waitCursor)
        {
            if (this.ClienteRetail is Empleado)
            {
                // Employees can only be saved through the MileLio Manager facade.
                if (Facade.FacadeType != FacadeType.MileLioManager) { throw new ErrorDeProgramacionException("No se puede Guardar un Empleado fuera de MileLio Manager"); }
                Facade.SaveEmpleado(this.ClienteRetail as Empleado);
            }
            else
                Facade.SaveClienteFinalRetail(this.ClienteRetail as ClienteFinalRetail);

            // Standalone mode clears everything and returns focus to the selector for the next
            // customer; edit mode sets a true result and closes.
            if (!_IsForEditForm)
                { Clear(); ClienteSel.SelectionEditControl.Focus(); }
            else
            {
                base.CasoResult = true;
                Close(waitCursor);
            }

            return true;
        }



        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper c = WaitCursor())
                {
                    // Without both a selected customer and a chosen card there is nothing to add,
                    // so the click is silently ignored.
                    if (this.ClienteRetail == null || Tarjeta == null)
                        return;

                    // A duplicate means the same card with the same number: if card A number 123
                    // already exists, adding A/123 shows an error, while A/124 or B/123 are
                    // accepted.
                    if (this.ClienteRetail.Fidelizaciones.Any(x => x.TarjetaFidelizacion.Equals(Tarjeta) && x.Numero == Numero))
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.FidelizacionClientes_NumeroDuplicado,c, null);
                        return;
                    }

                    // New entries always start at zero points; balances change only through the
                    // authorized point flows below.
                    FidelizacionCliente fid = new FidelizacionCliente() { Puntos = 0, Numero = Numero.Value, TarjetaFidelizacion = Tarjeta, ClienteRetail = (ClienteRetail)ClienteSel.Cliente };
                    this.ClienteRetail.Fidelizaciones.Add(fid);
                    this.SetModified(GridData);

                    // Resets the inputs and raises change notifications so the bound editors show
                    // empty values again.
                    Tarjeta = null;
                    Numero = null;
                    RaisePropertyChanged(this, x => x.Tarjeta);
                    RaisePropertyChanged(this, x => x.Numero);

                    BtnGuardar.IsEnabled = true;
                    // Enables saving and keeps the customer fixed until Clear re-enables the
                    // selector.
                    ClienteSel.IsEnabled = false;
                }
            }
            catch (Exception z)
            {
                ExceptionHandler.HandleException(z, this);
            }
        }

        private void bRemove_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                if (this.ClienteRetail == null)
                    return;

                BtnGuardar.IsEnabled = true;
                // Enables saving before the removal, so the button is on even if no row ends up
                // being removed.
                this.RemoveFromGrid<FidelizacionCliente>(GridData, ClienteRetail.Fidelizaciones);
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        #endregion Events

        #region Event Handlers

        private void CasoUso_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateCliente();

            }
            catch (Exception ee)
            {
                ExceptionHandler.HandleException(ee, this);
            }
        }
        #endregion Event Handlers


        #region Private Methods

        /// <summary>
        /// Derived on every read from the selector's current customer, so it is null whenever
        /// nothing is selected or the selection is not a ClienteRetail.
        /// </summary>
        public ClienteRetail ClienteRetail
        {
            get
            {
                if (ClienteSel.Cliente != null)
                    return ClienteSel.Cliente as ClienteRetail;
                else
                    return null;
            }
        }


        /// <summary>
        /// Resets the pending entry, disables saving and empties the selector, and notifies
        /// ClienteRetail so bindings drop the previous customer.
        /// </summary>
        private void Clear()
        {
            this.Tarjeta = null;
            this.Numero = null;
            RaisePropertyChanged(this, x => x.Tarjeta);
            RaisePropertyChanged(this, x => x.Numero);
            RaisePropertyChanged(this, x => x.ClienteRetail);
            BtnGuardar.IsEnabled = false;
            if (ClienteSel != null) { ClienteSel.Clear(); ClienteSel.IsEnabled = true; }
        }

        /// <summary>
        /// Runs on load and on every customer change; an employee selection is checked before a
        /// final retail customer, and when neither is set the screen is cleared instead.
        /// </summary>
        private void UpdateCliente()
        {


            BtnGuardar.IsEnabled = false;
            List<FidelizacionCliente> collection = null;
            if (ClienteSel.Empleado != null)
                collection = ((ClienteRetail)ClienteSel.Empleado).Fidelizaciones.ToList();
            else
            {
                if (ClienteSel.ClienteFinalRetail != null)
                    collection = ((ClienteRetail)ClienteSel.ClienteFinalRetail).Fidelizaciones.ToList();
                else
                {
                    Clear();
                    return;
                }
            }

            // Notifying ClienteRetail makes the bindings re-read the newly selected customer and
            // its cards.
            RaisePropertyChanged(this, x => x.ClienteRetail);
        }
        #endregion Private Methods

        private void ClienteSel_ClienteChanged()
        {
            UpdateCliente();
        }

        private void bChangePointsTarFid_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {

                    // Acts on the focused grid row; with no row focused nothing happens.
                    FidelizacionCliente focused = (FidelizacionCliente)GridData.GetFocusedRow();
                    if (focused == null) return;

                    UpdatePuntosTarjetaFid(focused, wait);
                }
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        /// <summary>
        /// Opens the authorization dialog for this card first, then a numeric popup prefilled with
        /// the current balance. On confirm, the new balance goes to the server before the
        /// authorization text and record are saved.
        /// </summary>
        private void UpdatePuntosTarjetaFid(FidelizacionCliente fid, WaitCursorHelper wait)
        {
            AutorizacionWindow w = 
                new AutorizacionWindow(App, ContainerWindow, typeof(FidelizacionCliente), fid.ID, 
                    Labels.FidelizacionClientes_EditPuntos, Labels.FidelizacionCliente_AutorizacionDenied, 
                    queryHelper: _QueryHelper, isUpdateEntity: true, funciones: new string[] { 
                        MileLio.Commons.Properties.FuncionesSeguridadCodes.MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE});

            // A denied or cancelled authorization leaves without refreshing the grid.
            if (!w.ShowWindowDialog().GetValueOrDefault())
                return;


            MessageInputPopup p = new MessageInputPopup(Labels.ClienteRetailEdit_ModificarPuntos,null, true, true);
            string pointField = MileLio.Commons.Properties.EntitiesFields.Property_Puntos;
            p.AddTextField(pointField, "", true, DevExpress.Xpf.Editors.MaskType.Numeric, mask: "N", outputValue: fid.Puntos);

            if (p.ShowWindowDialog(wait).Value)
            {
                decimal newValue = (decimal)p.GetFieldValue(pointField);
                Facade.UpdatePuntosTarjetaFid(fid.GetEntityID(), newValue);
                // fid.Puntos still holds the old balance here because it is assigned only
                // afterwards, so a change from 150 to 200 is logged with "150.00" and 200.
                w.Autorizacion.TextoAutorizacionUsuario += string.Format(Labels.FidelizacionCliente_Autorizacion, fid.ClienteRetail.NombreApellido, string.Format("{0:0.00}", fid.Puntos), newValue);
                Facade.SaveAutorizacion(w.Autorizacion);
                fid.Puntos = newValue;
            }
            
            // Refreshes the grid whether or not the popup was confirmed.
            GridData.RefreshData();
        }

        /// <summary>
        /// Unlike UpdatePuntosTarjetaFid, the authorization record is saved immediately on success,
        /// before any amount is entered, so it exists even if the amount popup is later cancelled.
        /// </summary>
        private bool ShowAuthorizationWindow(FidelizacionCliente fid)
        {
            AutorizacionWindow w =
                new AutorizacionWindow(App, ContainerWindow, typeof(FidelizacionCliente), fid.ID,
                    Labels.FidelizacionClientes_EditPuntos, Labels.FidelizacionCliente_AutorizacionDenied,
                    queryHelper: _QueryHelper, isUpdateEntity: true, funciones: new string[] {
                        MileLio.Commons.Properties.FuncionesSeguridadCodes.MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE});

            if (w.ShowWindowDialog().GetValueOrDefault())
            {
                Facade.SaveAutorizacion(w.Autorizacion);
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Returns null when the popup is cancelled; otherwise a tuple of the entered amount and
        /// the required observations text. The amount field starts at 0 and its name is prefixed
        /// with the operation, so adding and subtracting use different field keys.
        /// </summary>
        private Tuple<decimal?,string> ShowAddRemovePopup(bool add, WaitCursorHelper wait, FidelizacionCliente fid)
        {
            string title = add ? "Agregar puntos" : "Restar puntos";
            string pointField = add ? "Agregar " : "Quitar ";
            MessageInputPopup p = new MessageInputPopup(title, null, true, true);
            string pointsFieldName = pointField + MileLio.Commons.Properties.EntitiesFields.Property_Puntos;
            p.AddTextField(pointsFieldName, title, true, DevExpress.Xpf.Editors.MaskType.Numeric, mask: "N", outputValue: 0M);
            p.AddDescripcionField("Observaciones", "Observaciones", true, null, null, null, false, null, null, false);

            if (p.ShowWindowDialog(wait).Value)
            {
                decimal newValue = (decimal)p.GetFieldValue(pointsFieldName);
                string observaciones = (string)p.GetFieldValue("Observaciones");
                return new Tuple<decimal?,string>(newValue,observaciones);
            }

            return null;
        }

        /// <summary>
        /// A cancelled amount popup gives a null tuple, so puntos has no value and nothing is
        /// recorded.
        /// </summary>
        private void bAddPointsTarFid_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    FidelizacionCliente focused = (FidelizacionCliente)GridData.GetFocusedRow();
                    if (focused == null) return;

                    if (ShowAuthorizationWindow(focused))
                    {
                        var valores = ShowAddRemovePopup(true, wait, focused);
                        decimal? puntos = valores?.Item1;
                        string descripcion = valores?.Item2;
                        if (puntos.HasValue)
                        {
                            // The movement is recorded on the server before the local balance is
                            // increased by the same amount.
                            Facade.MovimientoFidelizacionManual(focused.GetEntityID(), puntos.Value, true, descripcion);
                            focused.Puntos += puntos.Value;
                        }
                    }
                }
                // Runs after the wait cursor is disposed, and also when authorization was denied.
                GridData.RefreshData();
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }

        private void bRemovePointsTarFid_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    FidelizacionCliente focused = (FidelizacionCliente)GridData.GetFocusedRow();
                    if (focused == null) return;
                    
                    if (ShowAuthorizationWindow(focused))
                    {
                        var valores = ShowAddRemovePopup(false, wait, focused);
                        decimal? puntos = valores?.Item1;
                        string descripcion = valores?.Item2;

                        if (puntos.HasValue)
                        {
                            // Subtraction must not leave a negative balance: with 100 points,
                            // removing 30 leaves 70, while removing 120 gives -20 and raises a
                            // BusinessException. The handler below shows that exception, and no
                            // movement is recorded.
                            if ((focused.Puntos - puntos) >= 0)
                            {
                                Facade.MovimientoFidelizacionManual(focused.GetEntityID(), puntos.Value, false, descripcion);
                                focused.Puntos -= puntos.Value;
                            }
                            else
                            {
                                throw new BusinessException("La cantidad total de puntos no puede ser negativo");
                            }
                        }
                    }
                }
                // Reached only when no exception was thrown, so a rejected subtraction skips this
                // refresh.
                GridData.RefreshData();
            }
            catch (Exception x)
            {
                ExceptionHandler.HandleException(x, this);
            }
        }
    }
}
