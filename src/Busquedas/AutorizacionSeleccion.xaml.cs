/*
 * Lists authorization records for selection, filtered by a date range (the last 30 days by
 * default), two users and an audit state, and lets a permitted user change a record's audit state.
 * GetFilteredItems fetches records through the facade, and CreateDataFromEntity turns each one
 * into an AutorizacionSelectionData row. Auditing takes two steps: BtnAuditar_ItemClick checks the
 * application and the permission, then opens the comment popup. One of the three state buttons
 * then calls AuditarAutorizacion, which saves the new state, updates the row in place and closes
 * the popup. A context-menu item opens the related invoice for Factura or FacturaLinea rows.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for AutorizacionSeleccion.xaml
    /// </summary>
    public partial class AutorizacionSeleccion : SingletonEntitySelectionWindow<Autorizacion, AutorizacionSeleccion>
    {

        #region Properties

        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public Usuario UsuarioAutAccion { get; set; }
        /// <summary>
        /// System-user filter, sent to GetAutorizaciones as an ID. The public constructor can
        /// preset it.
        /// </summary>
        public Usuario UsuarioAutsistema { get; set; }
        public EstadoAuditoriaAutorizacion? Estado { get; set; }

        /// <summary>
        /// Comment text shown in the audit popup. It is loaded from the selected row when the popup
        /// opens and is saved together with the chosen state.
        /// </summary>
        public string ComentariosAuditoria { get; set; }
        /// <summary>
        /// Is true unless the public constructor receives a non-null user. Passing null leaves it
        /// true, like the protected constructor.
        /// </summary>
        public bool UsuarioEnabled { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves UsuarioAutsistema unset, so no system-user filter applies until one is chosen.
        /// </summary>
        protected AutorizacionSeleccion(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            FechaDesde = DateTime.Today.AddDays(-30);
            FechaHasta = DateTime.Today;

            AllowEdit = false;

            this.UsuarioEnabled = true;

            InitializeComponent();
        }

        /// <summary>
        /// Same defaults as the protected constructor, but presets the system-user filter with the
        /// given user.
        /// </summary>
        public AutorizacionSeleccion(IIPointApp app, SelectionType mode, Usuario usuario)
            : base(app, mode)
        {
            FechaDesde = DateTime.Today.AddDays(-30);
            FechaHasta = DateTime.Today;

            AllowEdit = false;

            this.UsuarioAutsistema = usuario;
            this.UsuarioEnabled = (usuario == null);

            InitializeComponent();


        }
        #endregion

        #region Methods

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Both user filters are passed as IDs through IdOrNull, and the facade results are
            // cast to EntitySelectionData so the base window can show them.
            return Facade.GetAutorizaciones(this.FechaDesde, this.FechaHasta, UsuarioAutAccion.IdOrNull(), UsuarioAutsistema.IdOrNull(), this.Estado).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            var row = entity as Autorizacion;
            // Both user names are read from the user's Empleado as a ClienteRetail and stay null
            // when the user or its employee is missing. Sucursal is null when there is no POS but
            // an empty string when the POS has no branch.
            var data = new AutorizacionSelectionData
            {
                ID = row.IDAutorizacion,
                Entity = row.Entidad,
                EntityID = row.IDEntidad,
                Fecha = row.Fecha,
                UsuarioAutorizaAccion = row.UsuarioAutorizaAccion != null && row.UsuarioAutorizaAccion.Empleado != null ? ((ClienteRetail)row.UsuarioAutorizaAccion.Empleado).NombreApellido : null,
                UsuarioAutorizaSistema = row.UsuarioAutorizaSistema != null && row.UsuarioAutorizaSistema.Empleado != null ? ((ClienteRetail)row.UsuarioAutorizaSistema.Empleado).NombreApellido : null,
                TextoAutorizacion = row.TextoAutorizacion,
                TextoAutorizacionUsuario = row.TextoAutorizacionUsuario,
                Sucursal = row.POS != null ? row.POS.Sucursal?.ToString() ?? "" : null,
                POSNumero = row.POS?.Numero,
                EstadoAuditoriaAutorizacion = (EstadoAuditoriaAutorizacion)row.EstadoAuditoria,
                ComentariosAuditoria = row.ComentariosAuditoria,
                NombreUsuarioAuditoria = row.UsuarioAuditoria?.NombreUsuario
            };

            return data;
        }

        private object SearchUsuarioClick(WaitCursorHelper wait)
        {
            // Lets the user pick a Usuario in a nested selection, then reloads the full entity by
            // its ID. Returns null if nothing was picked.
            var sel = SelectEntity<Usuario>(wait);

            if (sel != null)
                return Facade.GetObjectByID<Usuario>(sel.ID);

            return null;
        }

        private object SearchUsuarioByCode(string code, WaitCursorHelper wait)
        {
            // Takes the first user matching the code and reloads it by ID. Returns null when no
            // user matches.
            var sel = Facade.GetUsuariosByFilters(null, code).FirstOrDefault();

            if (sel != null)
                return Facade.GetObjectByID<Usuario>(sel.ID);

            return null;
        }
        #endregion

        private void GridAuditar_Click(object sender, RoutedEventArgs e)
        {
            // The audit handler never reads its event args, so a plain click can pass null.
            this.BtnAuditar_ItemClick(sender, null);
        }

        private void BtnAuditar_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Auditing is not offered in the Retail application, so the click does nothing
                // there.
                if (base.App.ApplicationID == ApplicationID.Retail)
                    return;

                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // Without a selected row there is nothing to audit.
                    if (!(this.SelectedItem is AutorizacionSelectionData row))
                        return;

                    // The permission is checked against the session's security entity, and that
                    // entity is also named in the denial message.
                    ISTEntity securityEntity = this.App.SessionManager.GetEntidadParaPermisoSeguridad();

                    bool tienePermiso = this.Facade.UsuarioTienePermiso(MileLio.Commons.Properties.FuncionesSeguridadCodes.AUDIT_AUTORIZACIONES,
                                                                        securityEntity,
                                                                        this.App.SessionManager.PermisosUsuario);

                    if (!tienePermiso)
                    {
                        MessageHandler.ShowInformationMessage(this.ContainerWindow,
                                                              String.Format(Properties.Labels.AutorizacionSeleccion_SinPermisosParaAuditar, securityEntity),
                                                              wait);

                        return;
                    }

                    // Opens the popup and shows the row's existing comment. An empty string is
                    // used when the row has none.
                    this.ComentarioPopup.IsOpen = true;
                    this.ComentariosAuditoria = row.ComentariosAuditoria ?? "";
                    // Only states that differ from the current one can be chosen. For example, an
                    // Auditado row disables the OK button and keeps the other two enabled.
                    this.BtnAuditarOK.IsEnabled = row.EstadoAuditoriaAutorizacion != EstadoAuditoriaAutorizacion.Auditado;
                    this.BtnPendienteAuditar.IsEnabled = row.EstadoAuditoriaAutorizacion != EstadoAuditoriaAutorizacion.a_Auditar;
                    this.BtnNoAuditar.IsEnabled = row.EstadoAuditoriaAutorizacion != EstadoAuditoriaAutorizacion.No_Auditar;
                    // Notifies listeners that the comment changed, because the property has no
                    // change notification of its own.
                    this.RaisePropertyChanged(this, x => x.ComentariosAuditoria);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Each of the three state buttons calls AuditarAutorizacion with its own state and reports
        /// any failure through ExceptionHandler.
        /// </summary>
        private void BtnAuditarOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarAutorizacion(EstadoAuditoriaAutorizacion.Auditado);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnPendienteAuditar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarAutorizacion(EstadoAuditoriaAutorizacion.a_Auditar);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void BtnNoAuditar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AuditarAutorizacion(EstadoAuditoriaAutorizacion.No_Auditar);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnCancelComentariosPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ComentarioPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ViewDocument_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    if (!(this.SelectedItem is AutorizacionSelectionData row))
                        return;

                    // Only rows for an invoice or an invoice line have a document to open.
                    if (row == null || (!row.Entity.Equals(typeof(Factura).Name) && !row.Entity.Equals(typeof(FacturaLinea).Name))) 
                        return;

                    long? idFactura = row.EntityID;
                    // A line row stores the line's ID, so the parent invoice ID is looked up from
                    // the line. The lookup gives null when the line is not found.
                    if (row.Entity.Equals(typeof(FacturaLinea).Name))
                        idFactura = this.Facade.GetEmptyObjectByID<FacturaLinea>(row.EntityID)?.IDFacura;

                    if(idFactura == null)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, "No se encontró el documento", wait);
                        return;
                    }

                    // Opens the invoice over the application's main window, not over this
                    // selection window.
                    this.App.ViewDocument(Application.Current.MainWindow, TipoDoc.FACTURA, idFactura.Value, wait);

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void AuditarAutorizacion(EstadoAuditoriaAutorizacion nuevoEstado)
        {
            // Returns when no row is selected, so the popup stays as it was.
            if (!(this.SelectedItem is AutorizacionSelectionData row))
                return;


            using (this.WaitCursor())
            {
                // The state and comment are saved before the row is touched. If the save throws,
                // the row keeps its old values, the popup stays open, and the caller's handler
                // reports the error.
                this.Facade.AuditarAutorizacion(this.SelectedItem.GetSelectionEntityID<Autorizacion>(), nuevoEstado, this.ComentariosAuditoria);

                row.EstadoAuditoriaAutorizacion = nuevoEstado;
                row.ComentariosAuditoria = this.ComentariosAuditoria;

                // Refreshes only the focused row so the grid shows the updated state and comment
                // without a new query.
                this.EntitySelectionControl.GridData.RefreshRow(this.EntitySelectionControl.GridData.View.FocusedRowHandle);

                this.ComentarioPopup.IsOpen = false;
            }
        }

        private void EntitySelectionControl_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only right-clicks raised by the EntitySelection control are handled.
            var baseSeleccion = (e.Source as EntitySelection);

            if (baseSeleccion == null)
                return;

            // The menu is adjusted for the focused row. Without one, the menu is left unchanged.
            var row = this.EntitySelectionControl.GridData.GetFocusedItem<AutorizacionSelectionData>();

            if (row == null)
                return;


            // Finds the ViewDocument menu entry by its label text and shows it only for the same
            // entity types that ViewDocument_ItemClick accepts.
            var itemPrint = baseSeleccion.RowCellMenuCustomizations.Cast<CustomBarItem>().ToList().Where(x => x.Item.Content.Equals(Properties.Labels.ViewDocument)).First();
            itemPrint.Item.IsVisible = row.Entity.Equals("FacturaLinea") || row.Entity.Equals("Factura");
        }

    }


    /// <summary>
    /// Wraps an entity type name so that lists display the name returned by
    /// Autorizacion.GetEntityDisplayName.
    /// </summary>
    public class AutorizacionEntityItem
    {
        public string EntityType { get; set; }

        public override string ToString()
        {
            return Autorizacion.GetEntityDisplayName(EntityType);
        }
    }
}
