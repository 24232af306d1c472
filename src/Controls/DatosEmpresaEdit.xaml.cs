/*
 * Edits the address list of the company data set as DataContext through a local observable copy of
 * its Direcciones that the list box shows. UpdateTarget fills the copy from the entity. The add,
 * change and delete buttons edit only the copy through the address popup, and UpdateSource writes
 * additions and removals back to the entity. Each of these steps ends with UpdateProperties, which
 * raises change notices for the derived properties. ParentWindow must be set before the buttons
 * are used, because they read its ContainerWindow and report changes to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MileLio.Entities;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Common.BL;
using System.Linq.Expressions;

namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Interaction logic for DatosEmpresaEdit.xaml
	/// </summary>
	public partial class DatosEmpresaEdit : HeaderedContentControl, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(String propertyName)
		{
			// verify event handler not null && verify propertyName given
			if (this.PropertyChanged != null)
			{
				//Invoke PropertyChanged event
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#region DependencyProperty

		public static readonly DependencyProperty CtrlOrientationProperty =
			DependencyProperty.Register("CtrlOrientation", typeof(Orientation), typeof(DatosEmpresaEdit), new UIPropertyMetadata(Orientation.Horizontal));

		public Orientation CtrlOrientation
		{
			get { return (Orientation)GetValue(CtrlOrientationProperty); }
			set { SetValue(CtrlOrientationProperty, value); }
		}

		#endregion

		public Boolean MultipleDirecciones
		{
			get { return this.Direcciones != null && this.Direcciones.Count >= 2; }
		}

		/// <summary>
		/// True whenever the count is not exactly one, so with two addresses both this and
		/// MultipleDirecciones are true.
		/// </summary>
		public Boolean SinDireccion
		{
			get { return (this.Direcciones == null || this.Direcciones.Count != 1); }
		}

		#region Constructors

		public DatosEmpresaEdit()
		{
			// Created before InitializeComponent and then handed to LstDirecciones, so the list
			// and the derived properties never see a null collection.
			this.Direcciones = new ObservableCollection<DatosEmpresaDireccion>();

			InitializeComponent();

			this.LstDirecciones.ItemsSource = this.Direcciones;
			UpdateProperties();
		}

		#endregion

		#region Properties

		private DatosEmpresa Actual
		{
			// The cast throws if DataContext holds another type, and it yields null when
			// DataContext is unset.
			get { return (DatosEmpresa)DataContext; }
		}

		#endregion

		#region Methods

		public void UpdateTarget()
		{
			// Clear-then-refill mirrors the entity's list in its order; the entries are the same
			// objects, not clones.
			this.Direcciones.Clear();
			foreach (DatosEmpresaDireccion datosEmpresaDireccion in Actual.Direcciones)
				this.Direcciones.Add(datosEmpresaDireccion);
			UpdateProperties();
		}

		public void UpdateSource(CommonFacade facade)
		{
			// add new DatosEmpresaDireccion objects to actual
			this.Direcciones.Except(Actual.Direcciones).ToList().ForEach(x => Actual.Direcciones.Add(x));

			// remove from actual those that are not in the collection
			Actual.Direcciones.Except(this.Direcciones).ToList().ForEach(x => Actual.Direcciones.Remove(x));

			UpdateProperties();
		}

		public Entities.Direccion FirstDireccion
		{
			get
			{
				if (this.Direcciones.Any())
				{
					// Lowest tTipo first, then lowest IDDireccion; two entries with equal tTipo
					// and IDs 7 and 3 give the one with ID 3. The inner address starts tracking
					// when the outer entry already tracks changes.
					var datosEmpresaDireccion = this.Direcciones.OrderBy(x => x.tTipo).ThenBy(x => x.IDDireccion).First();
					if (datosEmpresaDireccion.ChangeTracker.ChangeTrackingEnabled)
						datosEmpresaDireccion.Direccion.StartTracking();
					return datosEmpresaDireccion.Direccion;
				}
				return null;
			}
		}

		public ObservableCollection<DatosEmpresaDireccion> Direcciones
		{
			get;
			set;
		}
			
		public CasoUso ParentWindow
		{
			get;
			set;
		}

		private void BtnAddDir_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper cursor = new WaitCursorHelper(this))
				{
					// The inner Direccion must exist, because the popup binds its address control
					// to Direccion.Direccion.
					DatosEmpresaDireccion newEntity = new DatosEmpresaDireccion { Direccion = new Direccion() };
					DatosEmpresaDireccionPopup popup = new DatosEmpresaDireccionPopup(ParentWindow.ContainerWindow, newEntity);

					// ShowWindowDialog gives a nullable result; == true treats both false and null
					// as cancel.
					if (popup.ShowWindowDialog(cursor) == true)
					{
						// This is the popup's edited clone, not newEntity.
						this.Direcciones.Add(popup.Direccion);
						this.ParentWindow.SetModified(this.LstDirecciones);
					}
				}
				UpdateProperties();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnDelDir_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DatosEmpresaDireccion selected = this.LstDirecciones.SelectedItem as DatosEmpresaDireccion;

				if (selected != null)
				{
					this.Direcciones.Remove(selected);
					this.ParentWindow.RaisePropertyChanged<DatosEmpresaEdit>(this, x => x.Direcciones);
					this.ParentWindow.SetModified(this.LstDirecciones);
				}
				UpdateProperties();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnChangeDir_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper cursor = new WaitCursorHelper(this))
				{
					DatosEmpresaDireccion selected = this.LstDirecciones.SelectedItem as DatosEmpresaDireccion;

					// Returning inside using still disposes the cursor, but it skips
					// UpdateProperties.
					if (selected == null)
						return;

					DatosEmpresaDireccionPopup popup = new DatosEmpresaDireccionPopup(ParentWindow.ContainerWindow, selected);

					if (popup.ShowWindowDialog(cursor) == true)
					{
						// Replacing by remove-then-add moves the edited entry to the end of the
						// list. Because the original object leaves the copy, UpdateSource later
						// removes it from the entity and adds the clone.
						this.Direcciones.Remove(selected);
						this.Direcciones.Add(popup.Direccion);
						this.ParentWindow.SetModified(this.LstDirecciones);
					}

				}
				UpdateProperties();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// The strings must match the property names exactly, or bindings to those properties are
		/// not refreshed.
		/// </summary>
		private void UpdateProperties()
		{
			this.RaisePropertyChanged("MultipleDirecciones");
			this.RaisePropertyChanged("FirstDireccion");
			this.RaisePropertyChanged("SinDireccion");
		}

		#endregion



	}
}
