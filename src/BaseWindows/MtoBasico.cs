/*
 * Provides a generic maintenance screen for entities of type T, handing grid, edit state, save,
 * cancel and validation work to a MtoBasicoControl. The runtime constructor calls the overridable
 * Initialize to get that control and its create, remove and copy flags, then sets itself as the
 * control's MantenimientoController. GetItemsList, DeleteISTEntity and SaveISTEntity adapt the
 * typed hooks NewItemList, DeleteEntity and SaveEntity to untyped IList and ISTEntity signatures.
 * Most members dereference MtoControl, which is null in design mode, so they need the runtime
 * constructor or ReInitializeMto to have run first.
 */
using DevExpress.Xpf.Editors;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MileLio.Commons.UI.BaseWindows
{
	/// <summary>
	/// Mantenimiento
	/// </summary>

	public class MtoBasico<T> : CasoUso, IMantenimientoBasico where T : ISTEntity, new()
	{
		/// <summary>
		/// Returns the closed entity type, so each subclass reports its own T with no override.
		/// </summary>
		public Type SelectionEntityType
		{
			get { return typeof(T); }
		}

		/// <summary>
		/// Stays null in design mode and is replaced wholesale by ReInitializeMto.
		/// </summary>
		private MtoBasicoControl MtoControl;
		/// <summary>
		/// By default creation is allowed while removal and copying are off, so a subclass must
		/// enable those explicitly.
		/// </summary>
		protected class InitParams {
			public MtoBasicoControl ControlBasico;
			public bool CanCreate = true;
			public bool CanRemove = false;
			public bool CanCreateCopy = false;
		}

		/// <summary>
		/// Inicializa el MtoBasico generico
		/// </summary>
		/// <returns></returns>
		protected virtual InitParams Initialize()
		{
			// Derived classes must override this, because the runtime constructor calls it; it
			// runs before the derived constructor body, so fields set in that body are not yet
			// assigned.
			throw new ErrorDeProgramacionException(" no llamar a este metodo");
		}

		/// <summary>
		/// Retorna la lista de los elementos que seran mostrados en el mto.
		/// </summary>
		/// <returns></returns>
		protected virtual List<T> NewItemList()
		{
			// Must be overridden by any screen that uses GetItemsList, since that is its only
			// caller here.
			throw new ErrorDeProgramacionException(" no llamar a este metodo");
		}

		/// <summary>
		/// Guarda la entidad en el modelo.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void SaveEntity(T e, WaitCursorHelper wait)
		{
			// Must be overridden to persist; SaveISTEntity casts the untyped entity and forwards
			// it here.
			throw new ErrorDeProgramacionException(" no llamar a este metodo");
		}

		/// <summary>
		/// Elimina la entidad del modelo
		/// </summary>
		/// <param name="e"></param>
		protected virtual void DeleteEntity(T e, WaitCursorHelper wait)
		{
			// Default removal goes through Facade.DeleteObject and ignores the wait helper.
			Facade.DeleteObject(e);
		}

		public virtual object NewItem()
		{
			// Relies on the new() constraint; override to return a prefilled entity.
			return new T();
		}

		public virtual object NewItemCopy()
		{
			// The base version throws, so a screen that turns on CanCreateCopy needs its own
			// override.
			throw new ErrorDeProgramacionException("Se debe implementar en la clase final o marcar el Mto como SetCanCreateCopy=false;");
		}

		/// <summary>
		///  No es lo mismo el row seleccionado que el item actual (cuando se esta modificando el row seleccionado)
		/// </summary>
		public virtual void RowSelected()
		{ }

		public virtual void UpdateControls()
		{ }
		public virtual void BarNewItemClicked()
		{ }
		public virtual void BarEditItemClicked()
		{ }
		public virtual void BarDeleteItemClicked()
		{ }

		/// <summary>
		/// Se llama desde el MtoBasicoControl
		/// </summary>
		public virtual void ReloadData()
		{ }

		protected void RaiseActualChanged()
		{
			MtoControl.RaiseActualChanged();
		}

		protected virtual void Delete(WaitCursorHelper wait)
		{
			MtoControl.Delete(wait);
		}

		public virtual void EnableControl(Control c, bool b)
		{
			// DevExpress editors stay enabled but become read-only, for example b false sets
			// IsReadOnly true, while other controls are disabled.
			if (c is BaseEdit) (c as BaseEdit).IsReadOnly = !b;
			else c.IsEnabled = b;
		}

		public MtoBasico()
		{
			// At runtime this constructor always throws, so real screens must pass an IIPointApp.
			if (!DesignerProperties.GetIsInDesignMode(new DependencyObject())) throw new ErrorDeProgramacionException("Este constructor es solo para el Designer del VS");
		}

		public MtoBasico(IIPointApp app) : base(app)
		{
            // In the designer the wiring is skipped and MtoControl stays null.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				InitParams initParams = Initialize();
				MtoControl = initParams.ControlBasico;
				MtoControl.MantenimientoController = this;
                MtoControl.CanCreate = initParams.CanCreate;
                MtoControl.CanRemove = initParams.CanRemove;
                MtoControl.CanCreateCopy = initParams.CanCreateCopy; 
            }

            // The handler reads the field when Loaded fires, so after ReInitializeMto it updates
            // the new control.
            Loaded += (a, b) => { MtoControl.ScreenTitle = Titulo; };
		}

		public override void SetModified(FrameworkElement sender)
		{
			base.SetModified(sender);
			// Base bookkeeping runs first, then the control is told that input changed.
			MtoControl.InputModified();
		}

		/// <summary>
		/// Salva.
		/// 
		/// </summary>
		/// <returns></returns>
		protected override bool DoSave(bool closing, WaitCursorHelper wait)
		{
			// The closing flag is not used; the whole save is done by the control.
			return MtoControl.DoSave(wait);
		}

		/// <summary>
		/// Cancel.
		/// Se re_establece la lista de objetos que se estan manejando.
		/// </summary>
		/// <returns></returns>
		protected override bool DoCancel(WaitCursorHelper wait)
		{
			bool result = MtoControl.DoCancel(wait);
            // The list is reloaded after the control's cancel, and the control's result is
            // returned either way.
            ReloadData();
			return result;
		}

		protected override bool Validate(WaitCursorHelper wait)
		{
			// Control validation only runs when base validation passes.
			if (!base.Validate(wait)) return false;
			return MtoControl.Validate();
		}

		/// <summary>
		/// Se cancela cuando se presiona escape
		/// </summary>
		/// <param name="wait"></param>
		protected override void OnEscape(WaitCursorHelper wait)
		{
			// Escape does nothing in Browsing state, so it never cancels when there are no edits.
			if (MtoControl.State != EditState.Browsing) Cancel(wait);
		}

		public ObservableCollection<T> ListItems
		{
			get 
			{ 
				// With no control, a new empty collection is returned on each call, so items added
				// to it are lost; a control list of another type yields null.
				return MtoControl != null ? MtoControl.ListItems as ObservableCollection<T> : new ObservableCollection<T>();
			}
		}

		public EditState State
		{
			get { return MtoControl.State; }
		}

		public bool IsChangingFocus
		{
			get
			{
				return (MtoControl.IsChangingFocus);
			}
		}

		public bool IsRefreshingSource
		{
			get
			{
				return MtoControl.IsRefreshingSource;
			}
		}

		/// <summary>
		/// Reads and writes go straight to the control; with no control the getter gives default(T)
		/// and the setter does nothing.
		/// </summary>
		public virtual T Actual
		{
			get
			{ 
				return MtoControl != null ? (T)MtoControl.Actual : default(T);
			}
			set
			{
				if(MtoControl!=null)MtoControl.Actual = value;
			}
		}	

        /// <summary>
        /// Converts list index to row handle to visible index before moving focus, because sorting
        /// or grouping can make the visible position differ from the list position.
        /// </summary>
        public void SelectItem(T toSelect)
        {
			// Before the grid exists, selection is deferred to GridLoaded, which the grid raises
			// once.
			if (MtoControl.Grid == null) 
            {
				MtoControl.GridLoaded += (a, b) =>
				{
					int indx = ListItems.IndexOf(toSelect);
					int rowHandle = MtoControl.Grid.GetRowHandleByListIndex(indx);
					int rowVisualIndx = MtoControl.Grid.GetRowVisibleIndexByHandle(rowHandle);
					MtoControl.Grid.View.MoveFocusedRow(rowVisualIndx);
				};
			} 
			else 
			{
				int indx = ListItems.IndexOf(toSelect);
				int rowHandle = MtoControl.Grid.GetRowHandleByListIndex(indx);
				int rowVisualIndx = MtoControl.Grid.GetRowVisibleIndexByHandle(rowHandle);
				MtoControl.Grid.View.MoveFocusedRow(rowVisualIndx);
            }			
		}		

		/// <summary>
		/// Same selection path as SelectItem; EditSelectedItem runs after the focus move so it
		/// applies to the row just focused.
		/// </summary>
		public void SelectAndEditItem(T toSelect)
		{
			if (MtoControl.Grid == null)
			{
				MtoControl.GridLoaded += (a, b) =>
				{
					int indx = ListItems.IndexOf(toSelect);
					int rowHandle = MtoControl.Grid.GetRowHandleByListIndex(indx);
					int rowVisualIndx = MtoControl.Grid.GetRowVisibleIndexByHandle(rowHandle);
					MtoControl.Grid.View.MoveFocusedRow(rowVisualIndx);
					MtoControl.EditSelectedItem();
				};
			}
			else
			{
				int indx = ListItems.IndexOf(toSelect);
				int rowHandle = MtoControl.Grid.GetRowHandleByListIndex(indx);
				int rowVisualIndx = MtoControl.Grid.GetRowVisibleIndexByHandle(rowHandle);
				MtoControl.Grid.View.MoveFocusedRow(rowVisualIndx);
				MtoControl.EditSelectedItem();
			}
		}

		public override void OnTituloChanged(Object sender, EventArgs e)
		{
			// Errors here go to ExceptionHandler instead of propagating to the caller that raised
			// the event.
			try
			{
				base.OnTituloChanged(sender, e);
                if (MtoControl != null) 
                    MtoControl.ScreenTitle = this.Titulo;			
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this, null);
			}
		}

		public override FrameworkElement ContentTitleElement
		{
			get
			{
				return MtoControl.TitleElement;
			}
		}

		protected void RefreshSource(WaitCursorHelper wait)
		{
			MtoControl.RefreshSource(wait);
		}

		public virtual void WindowStateChanged(EditState state)
		{
			// Input controls can be edited in any state except Browsing.
			IsModificationControlEnabled = state != EditState.Browsing;
		}

		public virtual void ActualChanged()
		{ }

		/// <summary>
		/// Repeats the constructor's wiring with a new Initialize result, without the design-mode
		/// check.
		/// </summary>
		public void ReInitializeMto()
		{
			InitParams initParams = Initialize();
			MtoControl = initParams.ControlBasico;
            MtoControl.MantenimientoController = this;
            MtoControl.CanCreate = initParams.CanCreate;
            MtoControl.CanRemove = initParams.CanRemove;
            MtoControl.CanCreateCopy = initParams.CanCreateCopy;
        }

		/// <summary>
		/// MtoBasico
		/// Obtiene el control de la tabControl del mantenimiento
		/// </summary>
		/// <typeparam name="Ts">tipo del control primario</typeparam>
		/// <param name="tag">tag del control a buscar</param>
		/// <returns></returns>
		public Ts GetFormControlByTag<Ts>(string tag) where Ts : FrameworkElement
		{
			// Takes the first form control whose Tag string equals tag, or null if none; a match
			// of another type throws InvalidCastException on the cast.
			FrameworkElement element = MtoControl.FormControls.Where(x => x.Tag != null && x.Tag.ToString() == tag).FirstOrDefault();
			if (element == null) return null;
			return (Ts)element;
		}

		public IList GetItemsList()
		{
			// Each call runs NewItemList again and copies its items into a new
			// ObservableCollection<T>, the same type ListItems casts the control's list to.
			List<T> temp = NewItemList();
			var listT = new ObservableCollection<T>(temp);
			return listT;
		}

        public void DeleteISTEntity(ISTEntity entity, WaitCursorHelper wait)
        {
			// A null entity is ignored; an entity that is not T throws InvalidCastException.
			if (entity == null) return;
			DeleteEntity((T)entity, wait);
		}

        /// <summary>
        /// Declared with new, so calls through a base-class reference reach the base version, not
        /// this one.
        /// </summary>
        public new void SaveISTEntity(ISTEntity entity, WaitCursorHelper wait)
        {
			SaveEntity((T)entity, wait);
		}

        public event EventHandler GridLoaded
        {
			// Subscribing forwards straight to the control, so it needs MtoControl to be set.
			add { MtoControl.GridLoaded += value; }
			remove { MtoControl.GridLoaded -= value; }
		}

		/// <summary>
		/// Re-declared with new so the base value can be read through this public property.
		/// </summary>
		public new QueryHelper _QueryHelper
		{
			get
			{
				return base._QueryHelper;
			}
		}

		public bool IsNewEntity
		{
			// With no current item the screen counts as new, so the entity's own check only runs
			// when Actual is set.
			get { return Actual == null || Actual.IsNewEntity(); }
		}

        public MtoBasicoControl control
        {
			get {  return MtoControl;  }
        }
    }
}
