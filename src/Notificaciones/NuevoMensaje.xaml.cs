/*
 * Builds a form for composing a notification message with a title, body, optional due date and one
 * recipient kind chosen by TipoDestinatario. The constructor reloads the session's Empresa and
 * Sucursal by ID, loads every Empresa with its Sucursales, and then builds the XAML. Changing the
 * recipient kind in RdbTipoDest runs TipoDestinatario_SelectionChanged, which shows, requires and
 * revalidates only the selectors for that kind. On save, UpdateTipoDestinatarios first drops
 * selections that do not belong to the chosen kind, then the IDs go to
 * Facade.CreateNotificacionMensaje and the window closes.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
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

namespace MileLio.Commons.UI.Notificaciones
{
    /// <summary>
    /// Interaction logic for NuevoMensaje.xaml
    /// </summary>
    public partial class NuevoMensaje : CasoUso
    {

        public List<Empresa> Empresas { get; set; }

        public TipoDestinatarioMensaje TipoDestinatario { get; set; }



        public string TituloNotificacion { get; set; }

        public string Mensaje { get; set; }


        public Empresa Empresa { get; set; }

        public Sucursal SucursalOrigen { get; set; }


        public Sucursal SucursalDestino { get; set; }


        public Usuario UsuarioAsignado { get; set; }


        public Area Area { get; set; }


        public DateTime? FechaLimite { get; set; }




        /// <summary>
        /// The recipient kind starts as Usuario. Empresa and SucursalOrigen are fetched again
        /// through Facade by ID rather than taken from the session objects. Each is left null when
        /// the session has none.
        /// </summary>
        public NuevoMensaje(IIPointApp app) : base(app)
        {
            //Inicializar propiedades



            TipoDestinatario = TipoDestinatarioMensaje.Usuario;

            if (app.SessionManager.Empresa != null)
                Empresa = this.Facade.GetObjectByID<Empresa>(app.SessionManager.Empresa.ID, _QueryHelper, true);
            if (app.SessionManager.Sucursal != null)
                SucursalOrigen = Facade.GetObjectByID<Sucursal>(app.SessionManager.Sucursal.ID, _QueryHelper, true);

            // The Sucursales of each Empresa are loaded together with it.
            Empresas = this.Facade.GetAllObject<Empresa>(_QueryHelper, true, x => x.Sucursales);


            InitializeComponent();

            // The origin selector is editable only when the session has no Sucursal. This line
            // must come after InitializeComponent, because the control exists only from that
            // point.
            EdtSucursalOrigen.IsEnabled = (app.SessionManager.Sucursal == null);

            txttitulo.Focus();

        }



        /// <summary>
        /// Empresa and SucursalOrigen are read without a null check, so both must be set by now.
        /// Destination, user and area go through as null when unset.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {

            // This must run before the call below. Otherwise a selection made under an earlier
            // recipient kind, such as a user picked before switching to Empresa, would be sent
            // along.
            UpdateTipoDestinatarios();





            this.Facade.CreateNotificacionMensaje(
                TipoDestinatario,
                TituloNotificacion, 
                Mensaje,
                Empresa.ID ,
                (SucursalOrigen.ID ),
                (SucursalDestino?.ID),
               (UsuarioAsignado?.ID),
                (Area?.ID) , 
                FechaLimite
                );




            // The window is closed before true is returned to the base save logic.
            Close(wait);
            return true;
        }


        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        /// <summary>
        /// Evitar que se marque modificado cuando se carga el tipo de destinatario inicial en el RadioButtonList
        /// Esto lo hago para q ela forma no se abra con los botones aceptar y cancelar resaltados
        /// </summary>
        /// <param name="sender"></param>
        public override void SetModified(FrameworkElement sender)
        {
            // Changes raised by RdbTipoDest never mark the form modified. Every other sender goes
            // to the base handling.
            if (sender != RdbTipoDest)
                base.SetModified(sender);
        }




















        private object AreaSelectionEdit_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetObjectByCode<Area>(code, _QueryHelper, true);
        }

        /// <summary>
        /// Returns the Area picked in the selection dialog, reloaded by ID, or null when nothing
        /// was picked.
        /// </summary>
        private object AreaSelectionEdit_SearchButtonClick(WaitCursorHelper wait)
        {
            var selectedData = SelectEntity<Area>(wait);
            
            if (selectedData != null)
                return Facade.GetObjectByID<Area>(selectedData.ID, _QueryHelper, true);
            else
                return null;
        }

        private object Sucursal_SerachEntityByCode(string code, WaitCursorHelper wait)
        {
            return Facade.GetObjectByCode<Sucursal>(code, _QueryHelper, true);
        }

        /// <summary>
        /// Works the same way as the Area search, but for Sucursal.
        /// </summary>
        private object Sucursal_SearchButtonClick(WaitCursorHelper wait)
        {

            var selectedData = SelectEntity<Sucursal>(wait);

            if (selectedData != null)
                return Facade.GetObjectByID<Sucursal>(selectedData.ID, _QueryHelper, true);
            else
                return null;

        }

        private object Usuario_SerachEntityByCode(string code, WaitCursorHelper wait)
        {


            // The code is used as a filter, and only the first match is kept. The user is then
            // reloaded by ID with a null query helper, unlike the other lookups. When there is no
            // match, the result is null.
            var usuarioSelData = this.Facade.GetUsuariosByFilters(null, code, null, null, true, this._QueryHelper).FirstOrDefault();

            if (usuarioSelData != null)
                return Facade.GetObjectByID<Usuario>(usuarioSelData.ID, null, true);
            else
                return null;
        }

        private object Usuario_SearchButtonClick(WaitCursorHelper wait)
        {

            var selectedData = SelectEntity<Usuario>(wait);

            if (selectedData != null)
                return Facade.GetObjectByID<Usuario>(selectedData.ID, _QueryHelper, true);
            else
                return null;




        }




        /// <summary>
        /// Actualizar entidades de destinatario BD cambian los TipoDestinatario
        /// </summary>
        private void UpdateTipoDestinatarios()
        {
            // Clears the fields the chosen kind does not use. For example, Area keeps
            // SucursalDestino and Area but clears UsuarioAsignado, while Sucursal keeps only
            // SucursalDestino. Empresa clears all three, and Usuario keeps only UsuarioAsignado.
            switch (TipoDestinatario)
            {
                case TipoDestinatarioMensaje.Usuario:

                    Area = null;
                    SucursalDestino = null;

                    break;
                case TipoDestinatarioMensaje.Area:

                    UsuarioAsignado = null;
                    break;
                case TipoDestinatarioMensaje.Sucursal:

                    Area = null;
                    UsuarioAsignado = null;

                    break;
                case TipoDestinatarioMensaje.Empresa:


                    UsuarioAsignado = null;
                    Area = null;
                    SucursalDestino = null;
                    break;
                default:
                    break;
            }




        }





        private void CasoUso_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {





                // The Empresa field is validated, and its item shown, only when the session has no
                // Empresa; otherwise the session's Empresa is used.
                UIHelper.SetValidationRulesActive(txtEmpresa,  App.SessionManager.Empresa == null);// Si la empresa no esta definida entonces poner la validacion

                ItemEmpresa.Visibility = (App.SessionManager.Empresa == null ? Visibility.Visible : Visibility.Collapsed);



            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TipoDestinatario_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // Selection can change while the XAML is still loading, before the named elements
                // are assigned. The null check on LblUsuario skips the update in that case.
                if (LblUsuario != null)
                {

                    LblUsuario.Visibility =
                        TipoDestinatario == TipoDestinatarioMensaje.Usuario
                        ? Visibility.Visible : Visibility.Collapsed;

                    LblArea.Visibility =
                            TipoDestinatario == TipoDestinatarioMensaje.Area
                            ? Visibility.Visible : Visibility.Collapsed;

                    // The destination Sucursal is shown for both Area and Sucursal. It is required
                    // only for Sucursal, as set below, so an Area message may go without a
                    // Sucursal.
                    LblSucDest.Visibility =
                       TipoDestinatario == TipoDestinatarioMensaje.Area
                       || TipoDestinatario == TipoDestinatarioMensaje.Sucursal
                       ? Visibility.Visible : Visibility.Collapsed;



                    EntitySelUsuario.Visibility =
                        TipoDestinatario == TipoDestinatarioMensaje.Usuario
                        ? Visibility.Visible : Visibility.Collapsed;

                    EntitySelArea.Visibility =
                     TipoDestinatario == TipoDestinatarioMensaje.Area
                            ? Visibility.Visible : Visibility.Collapsed;

                    EntitySelSucDest.Visibility =
                                 TipoDestinatario == TipoDestinatarioMensaje.Area
                                 || TipoDestinatario == TipoDestinatarioMensaje.Sucursal
                                 ? Visibility.Visible : Visibility.Collapsed;




                    EntitySelUsuario.Required = TipoDestinatario == TipoDestinatarioMensaje.Usuario;
                    EntitySelArea.Required = TipoDestinatario == TipoDestinatarioMensaje.Area;
                    EntitySelSucDest.Required = TipoDestinatario == TipoDestinatarioMensaje.Sucursal;


                    // Revalidating right after Required changes refreshes each selector's error
                    // state. Without it, a hidden selector that was required under the earlier
                    // kind could keep showing as invalid.
                    EntitySelUsuario.ForceValidate();
                    EntitySelArea.ForceValidate();
                    EntitySelSucDest.ForceValidate();
                  
                    
                    // Shows a hint text for the chosen kind. Area uses the text shared with
                    // Sucursal because both selectors are visible.
                    switch (TipoDestinatario)
                    {
                        case TipoDestinatarioMensaje.Usuario:
                            LblDestinoTip.Text = Labels.NuevoMensaje_DestinatarioTip_Usuario;
                            break;
                        case TipoDestinatarioMensaje.Area:
                            LblDestinoTip.Text = Labels.NuevoMensaje_DestinatarioTip_AreaSucursal;
                            break;
                        case TipoDestinatarioMensaje.Sucursal:
                            LblDestinoTip.Text = Labels.NuevoMensaje_DestinatarioTip_Sucursal;
                            break;
                        case TipoDestinatarioMensaje.Empresa:
                            LblDestinoTip.Text = Labels.NuevoMensaje_DestinatarioTip_Empresa;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
