/*
 * Generic base for WPF edit windows that create, show, save and delete one entity of type T.
 * ShowForm keeps the calling use case and an optional Notify subscriber, then shows the window as
 * a popup or attaches it to the caller's container. Select loads the entity, either new or by ID,
 * and assigns it through the Actual setter, whose hooks run in a fixed order. It then records
 * creation versus edition, clears the modified flag and refreshes controls. Saving runs DoSave,
 * which calls SaveEntity and then Notify and may close the window. GetDatoXFields builds extra
 * editors from configuration, bound to "Actual.<field>" paths against the window itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Commons.UI;
using DevExpress.Xpf.Core;
using MileLio.Entities;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Types;
using System.Data;

using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Editors;

namespace MileLio.Commons.UI.BaseWindows
{
	public class EntityEditForm<T> : EntityEditForm, INotifyPropertyChanged, IObservable where T : ISTEntity, new()
    {
        /// <summary>
        /// Set by ShowForm and required there, so derived forms can reach the calling use case
        /// after the window is shown.
        /// </summary>
        protected CasoUso _caller = null;
        protected bool IsSaved { get; set; }
        public bool IsCreation { get; set; }
        public bool IsEdition { get { return !IsCreation; } }
        protected bool CloseOnSave { get; set; }

        private T _actual;
        /// <summary>
        /// Every assignment, including RetriveActual and Select, runs OnActualSetting, then the
        /// store, then OnActualSetted, then RaiseActualChanged, all under one wait cursor.
        /// </summary>
        public virtual T Actual
        {
            get { return this._actual; }
            set
            {
                try
                {
                    using (WaitCursorHelper wait = WaitCursor())
                    {
                        this.IsSettingActual = true;
                        
                        // Runs before the field is replaced, so an override can still read the
                        // previous entity through Actual and compare it with the incoming value.
                        OnActualSetting(value, wait);
                        this._actual = value;
                        OnActualSetted(wait);
                        RaiseActualChanged(wait);
                    }
                }
                finally
                {
                    // Reset in finally so the flag does not stay true if a hook throws partway
                    // through.
                    this.IsSettingActual = false;
                }
            }
        }
        /// <summary>
        /// True only while the Actual setter and its hooks run, so overrides and handlers can skip
        /// reacting to changes caused by loading.
        /// </summary>
        protected bool IsSettingActual { get; private set; }

        /// <summary>
        /// Read by Select to enable or disable DeleteButton after each load.
        /// </summary>
        protected bool CanDelete;


        public EntityEditForm()
		{
            //constructor exclusivo para quien hereda de esta clase, 
            //cuando quiere que el Designer del VS2013 pueda mostrar la 
            //ventana correctamente
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                throw new ErrorDeProgramacionException("Este constructor es solo para el Designer del VS");

            //La DataContext de las TabWindows tienen que ser ellos mismos
            //para habilitar el databinding de forma correcta
            this.DataContext = this;
		}

        /// <summary>
        /// CloseOnSave defaults to true here, so a successful save closes the window unless a
        /// derived form turns it off.
        /// </summary>
        protected EntityEditForm(IIPointApp app)
            : base(app)
        {
            //La DataContext de las TabWindows tienen que ser ellos mismos
            //para habilitar el databinding de forma correcta
            this.DataContext = this;
            CloseOnSave = true;
		}
                
        public event NotifyCallback Notify;

        /// <summary>
        /// The throwing defaults here and below mark members that derived forms must override;
        /// Select calls RetrieveSelectedEntity, DeleteButton and ControlsToFocus, and DoSave calls
        /// SaveEntity.
        /// </summary>
        protected virtual T RetrieveSelectedEntity(long id)
        {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        protected virtual void SaveEntity(WaitCursorHelper wait)
		{
            throw new NotImplementedException("Método virtual obligatorio");
        }

        /// <summary>
        /// An override may return null to leave delete enabling out of Select.
        /// </summary>
        protected virtual Button DeleteButton 
        {
            get
            {
                throw new NotImplementedException("Método virtual obligatorio");
            }
        }

        protected virtual List<FrameworkElement> ControlsToFocus
        {
            get
            {
                throw new NotImplementedException("Método virtual obligatorio");
            }
        }

        #region Select

        /// <summary>
        /// Returns false when the record is not found or no entity results; otherwise true after
        /// the form is fully prepared.
        /// </summary>
        public override bool Select<TEntity>(long? id, WaitCursorHelper wait)
        {
            if (id == null)
                Actual = NewItem(wait);
            else
            {
                // A record that is not found is not set, so the set hooks never run on null.
                T entidad = RetrieveSelectedEntity(id.Value);
                if (entidad == null)
                    return false;
                Actual = entidad;
            }

            // An ID of 0 still goes through RetrieveSelectedEntity, but the form is then treated
            // as a creation, so Select(0) loads entity 0 and saves it as new.
            IsCreation = id == null || id == 0;
            this.RaisePropertyChanged(x => x.IsCreation);
            this.RaisePropertyChanged(x => x.IsEdition);

            if (Actual == null)
                return false;

            // Cleared after Actual is set, so changes raised while loading do not count as user
            // edits.
            IsModified = false;

            if (DeleteButton != null)
            {
                DeleteButton.IsEnabled = CanDelete;
            }

            UpdateControlsStatus(wait);

                if (this.ControlsToFocus != null)
                    UIHelper.FocusFirstEnabledControl(ControlsToFocus);

            return true;
        }

        public override void ShowForm(NotifyCallback notify, CasoUso caller, bool popup, WaitCursorHelper wait)
        {
            if (caller == null)
                throw new ErrorDeProgramacionException("El parametro caller de EntityEditForm.ShowForm() no puede ser null");

            _caller = caller;

            if (notify != null)
                this.Notify += notify;

            if (popup)
                this.ShowPopup(caller.ContainerWindow, wait);
            else
                this.App.Attach(this, caller.ContainerWindow, wait);
        }

        /// <summary>
        /// The closing flag prevents a second Close call when the save is already part of closing;
        /// e.g. Save clicked with CloseOnSave true closes, while a save during close does not.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper waitCursor)
        {
            SaveEntity(waitCursor);
            IsSaved = true;
            // Notifies after the flag is set, reporting Actual with the current IsCreation and
            // isRemoval false.
            OnNotify(waitCursor);

            if (!closing && CloseOnSave)
                Close(waitCursor);

            return true;
        }

        public override bool Close(WaitCursorHelper waitCursor)
        {
            if (!base.Close(waitCursor))
                return false;

            return true;
        }

        public override long? GetActualID()
        {
            if(Actual == null)
                return null;

            return this.Actual.ID;
        }

        /// <summary>
        /// Sealed and delegating to CopyValuesToActualInternal; RaiseActualChanged receives a null
        /// wait cursor here, so overrides of it must accept null.
        /// </summary>
        public sealed override void CopyValuesToActual<TEntity>(TEntity valuesToCopy)
        {
            CopyValuesToActualInternal(valuesToCopy);
            RaiseActualChanged(null);
        }

        /// <summary>
        /// Derived forms override this to copy the values; the base only breaks into the debugger.
        /// </summary>
        protected virtual void CopyValuesToActualInternal<T1>(T1 ValuesToCopy)
        {
            //Esto es una currada porque está duplicada la firma con el metodo del padre
            //(la unica diferencia es el constraint de la Entidad)
            //El correcto es este metodo virtual, pero no se puede hacer que el CopyValuesToActual del padre
            //haga override dle hijo, porque si no, se rompen otros ctrl que llaman al padre con la T que no toca.
            //Entonces hay que hacer que este virtual sea "protected" y que el del padre sea  "sealed"
            //y que llame a este.
            WindowExtensions.BreakIntoDebugger();
        }

        #endregion

        #region Actions

        protected virtual T NewItem(WaitCursorHelper wait)
        {
            // Default relies on the new() constraint; override to prefill defaults for a new
            // record.
            return new T();
        }

        protected virtual void RaiseActualChanged(WaitCursorHelper wait)
        {
            this.RaisePropertyChanged(x => x.Actual);
        }

        protected virtual void UpdateControlsStatus(WaitCursorHelper wait)
		{
		}

        protected virtual void DeleteEntity(WaitCursorHelper wait)
        {
            throw new NotImplementedException();
        }

        protected virtual void OnActualSetting(T actualEntity, WaitCursorHelper wait)
        {
        }

        protected virtual void OnActualSetted(WaitCursorHelper wait)
        {
            // Called on the newly stored entity, so tracking starts after the setter hook and
            // before change notification.
            this.Actual.StartNulleableTracking();
        }

        protected virtual void OnNotify(WaitCursorHelper wait)
        {
            OnNotify(Actual, IsCreation, false, wait);
        }

        protected virtual void OnNotify(object obj, bool isCreation, bool isRemoval, WaitCursorHelper wait)
        {
            if (Notify != null)
                Notify(obj, isCreation, isRemoval, wait);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Drops every Notify subscriber at once, including those added by ShowForm.
        /// </summary>
        private void Caller_Closed(object sender, EventArgs e)
        {
            try
            {
                Notify = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Nothing to delete when no entity is loaded.
                    if (Actual == null)
                        return;

                    if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, Actual, wait))
                    {
                        // Cleared before deleting and closing, so the deleted entity is not left
                        // marked as edited when the window closes.
                        this.IsModified = false;
                        DeleteEntity(wait);
                        // Subscribers receive the entity just deleted with isRemoval true, before
                        // the window closes.
                        OnNotify(Actual, IsCreation, true, wait);
                        Close(wait);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in confirmation, delete or close is routed to the shared exception
                // handler instead of propagating to WPF.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Reloads the current entity by its ID through the Actual setter, so all hooks and
        /// notifications run again; a null result leaves Actual null.
        /// </summary>
        protected virtual void RetriveActual()
        {
            if (Actual != null)
                Actual = RetrieveSelectedEntity(Actual.ID);
		}

		#endregion

		#region Datos complementarios

		#region "Campos extendidos"
		

		/// <summary>
		/// Builds one LayoutItem per configured extended field of the table; the caller places them
		/// in the layout.
		/// </summary>
		public List<LayoutItem> GetDatoXFields(string tableName)
		{
			List<LayoutItem> l = new List<LayoutItem>();
			// Table names are matched ignoring case, so "Clientes" and "CLIENTES" select the same
			// configuration.
			List<ConfiguracionCampoDatoX> datoXCampos = PrincipalBase.ConfiguracionCamposDato.Where(x => x.NombreTabla.EqualsIgnoreCase(tableName)).ToList();

			// ----------------------------------------
			// Cargo los campos extendidos
			// ----------------------------------------
			if (datoXCampos.Any())
			{

				foreach (ConfiguracionCampoDatoX configuracion in datoXCampos)
				{
					LayoutItem li = new LayoutItem();
					// Resolved against the DataContext, which is this window, so the editor binds
					// to that property of the current entity.
					string name = "Actual." + configuracion.NombreCampo;

					li.Label = configuracion.TextoMostrar;

					// Added before the type switch, so an unknown TipoDatos still yields a
					// labelled item with no editor.
					l.Add(li);

					// Upper-cased, so "bool" and "Bool" both match the BOOL case.
					switch (configuracion.TipoDatos.ToUpper())
					{
						case "BOOL":

							var chkEdit = new CheckEdit();
							chkEdit.EditValueChanged += (a, b) =>
							{
								// Each editor marks the form modified through SetModified when its
								// value changes.
								SetModified(chkEdit);
							};

							chkEdit.Margin = new Thickness(5, 0, 0, 0);
							chkEdit.SetBinding(CheckEdit.IsCheckedProperty, new System.Windows.Data.Binding(name));
							li.Content = chkEdit;
							break;
						case "INT":
							var txtEdit = new TextEdit();
							txtEdit.EditValueChanged += (a, b) =>
							{
								SetModified(txtEdit);
							};

							txtEdit.Margin = new Thickness(5, 0, 0, 0);
							txtEdit.SetBinding(TextEditBase.TextProperty, new System.Windows.Data.Binding(name));
							li.Content = txtEdit;
							break;
						case "STRING":
							var txtEditTxt = new TextEdit();
							// Text fields mark the form modified on key release rather than on
							// value change, so only typing counts, not pasting via the mouse.
							txtEditTxt.PreviewKeyUp += (a, b) =>
							{
								SetModified(txtEditTxt);
							};

							txtEditTxt.Margin = new Thickness(5, 0, 0, 0);
							txtEditTxt.SetBinding(TextEditBase.TextProperty, new System.Windows.Data.Binding(name));
							li.Content = txtEditTxt;
							break;

						case "FIXED_LOV":
							var cmbEdit = new ComboBoxEdit();
							cmbEdit.SelectedIndexChanged += (a, b) =>
							{
								SetModified(cmbEdit);
							};

							cmbEdit.Margin = new Thickness(5, 0, 0, 0);
							cmbEdit.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding(name));
							// The list items come from DatosLov passed through Flatten with ";" as
							// the separator.
							cmbEdit.ItemsSource = configuracion.DatosLov.Flatten(";");

							li.Content = cmbEdit;
							break;
						case "SQL_LOV":
							var cmbEditSQL = new ComboBoxEdit();
							cmbEditSQL.SelectedIndexChanged += (a, b) =>
							{
								SetModified(cmbEditSQL);
							};

							cmbEditSQL.Margin = new Thickness(5, 0, 0, 0);
							cmbEditSQL.SetBinding(ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding(name));
							// For SQL lists DatosLov holds the query; it runs once here, when the
							// editor is built, so later data changes are not shown.
							DataTable sqlResult = Facade.ExecuteSelectSQL(configuracion.DatosLov, null);
							// Only the first column of each row is used, read as a string.
							List<string> data = sqlResult.Rows.OfType<DataRow>().Select(dr => dr.Field<string>(0)).ToList();
							cmbEditSQL.ItemsSource = data;

							li.Content = cmbEditSQL;
							break;
						default:
							break;
					}
				}
			}

			// ----------------------------------------
			return l;
		}
		#endregion

		#endregion
	}
}
