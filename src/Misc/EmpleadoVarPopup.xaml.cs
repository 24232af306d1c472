/*
 * A popup that fills a SucursalEmpleadosVar with an employee, an employee type and a validity
 * range made of a start date and hour plus an optional end date and hour. The employee comes from
 * a code search, from the shared selection window, or from SetEmpleado, which also locks the
 * selector. Each of these paths reloads the Empleado through the popup's QueryHelper with its
 * fixed assignments and their TipoEmpleado included. Accepting joins each date with its hour,
 * rejects a start later than the end, and closes with CasoResult set to true.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Commons.Properties;
using MileLio.Entities;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;

using Messages = MileLio.Commons.Properties.Messages;
using System.Linq.Expressions;
using MileLio.Commons.UI.Busquedas;




namespace MileLio.Commons.UI.Misc
{
	/// <summary>
	/// Interaction logic for EmpleadoVarPopup.xaml
	/// </summary>
	public partial class EmpleadoVarPopup : CasoUso
	{
		#region Propiedades
		/// <summary>
		/// Record being built; Accept writes the validity range into it, while SetEmpleado and
		/// SetTipoEmpleado fill the employee and type.
		/// </summary>
		public SucursalEmpleadosVar EmpleadoVar { get; set; }
		/// <summary>
		/// Accept adds only the Hour and Minute of VigenciaDesdeHora to this value, so it should
		/// carry a midnight time, as DateTime.Today does.
		/// </summary>
		private DateTime _VigenciaDesdeFecha;
		public DateTime VigenciaDesdeFecha
		{
			get { return this._VigenciaDesdeFecha; }
			set
			{
				this._VigenciaDesdeFecha = value;
				this.RaisePropertyChanged(this, x => x.VigenciaDesdeFecha);
			}
		}
		private DateTime _VigenciaDesdeHora;
		public DateTime VigenciaDesdeHora
		{
			get { return this._VigenciaDesdeHora; }
			set
			{
				this._VigenciaDesdeHora = value;
				this.RaisePropertyChanged(this, x => x.VigenciaDesdeHora);
			}
		}

		/// <summary>
		/// Both end parts are optional; the end of the range is written only when both have a
		/// value.
		/// </summary>
		private DateTime? _VigenciaHastaFecha;
		public DateTime? VigenciaHastaFecha
		{
			get { return this._VigenciaHastaFecha; }
			set
			{
				this._VigenciaHastaFecha = value;
				this.RaisePropertyChanged(this, x => x.VigenciaHastaFecha);
			}
		}
		private DateTime? _VigenciaHastaHora;
		public DateTime? VigenciaHastaHora
		{
			get { return this._VigenciaHastaHora; }
			set
			{
				this._VigenciaHastaHora = value;
				this.RaisePropertyChanged(this, x => x.VigenciaHastaHora);
			}
		}


		#endregion

		public EmpleadoVarPopup(IIPointApp app, QueryHelper qHelper = null) : base(app)
		{
			this.EmpleadoVar = new SucursalEmpleadosVar();
			this.VigenciaDesdeFecha = DateTime.Today;
			this.VigenciaDesdeHora = DateTime.Now;

			this._QueryHelper = qHelper;
			// The popup disposes its context on close only when it was not handed a QueryHelper to
			// share.
			this.DisposeContextOnClosed = (qHelper == null);

			// The lookup resource is read after InitializeComponent because it is declared in the
			// XAML.
			this.InitializeComponent();
			UIHelper.FocusFirstEnabledControl(this.Content as Visual);


			(this.Resources["tipoEmpleadoLookup"] as CollectionViewSource).Source =
				this.Facade.GetAllTipoEmpleadosHabilitadosParaControlHorario(_QueryHelper);
		}

		

		protected override Visual ModificationControlContainer
		{
			get { return null; }
		}
		public override FrameworkElement ContentTitleElement
		{
			get { return null; }
		}

		private void BtnAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = this.WaitCursor())
				{
					// Example: a midnight date plus an hour value of 14:37:52 gives 14:37 on that
					// date, so seconds are dropped.
					this.EmpleadoVar.VigenciaDesde =
						this.VigenciaDesdeFecha.AddHours(this.VigenciaDesdeHora.Hour).AddMinutes(this.VigenciaDesdeHora.Minute);

					// If either end part is null, VigenciaHasta is left as it was.
					if (this.VigenciaHastaFecha != null && this.VigenciaHastaHora != null)
						this.EmpleadoVar.VigenciaHasta =
							this.VigenciaHastaFecha.Value.AddHours(this.VigenciaHastaHora.Value.Hour).AddMinutes(this.VigenciaHastaHora.Value.Minute);

					// On an inverted range the error is shown and the popup stays open; otherwise
					// CasoResult is set before Close so the result is in place when the popup
					// closes.
					if (this.EmpleadoVar.VigenciaDesde > this.EmpleadoVar.VigenciaHasta)
						MessageHandler.ShowErrorMessage(this.ContainerWindow, Messages.RangoVigencia_Invalido, wait);
					else
					{
						this.CasoResult = true;
						this.Close(wait);
					}				
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		#region Selector Empleado

		/// <summary>
		/// The label is cleared first, so a cleared selection or an employee with no fixed post at
		/// the session branch leaves it empty.
		/// </summary>
		private void BtnSelectEmpleado_EntityChanged(object sender, EntityChangeEventArgs e)
		{
			try
			{
				using (this.WaitCursor())
				{
					this.LblPuestoFijo.Text = "";
					Empleado emp = e.NewValue as Empleado;
					if (emp != null && this.App.SessionManager.Sucursal != null)
					{
						// Shows the type of the first fixed assignment whose branch ID matches the
						// session branch.
						SucursalEmpleadosFijos empFijo = emp.EmpleadosFijos.Where(x => x.IDSucursal == this.App.SessionManager.Sucursal.ID).FirstOrDefault();
						if (empFijo != null)
							this.LblPuestoFijo.Text = empFijo.TipoEmpleado.Nombre;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Takes the first filter match for the code and returns null when none is found, then
		/// reloads the full employee by ID.
		/// </summary>
		private object SearchEmpleadoByCode(string code, WaitCursorHelper wait)
		{
			EmpleadoSelectionData emp = Facade.GetEmpleadosByFilter(code, null, null, null, null, null, null, null, false,
				true)
				.FirstOrDefault();

			if (emp == null)
				return null;

			return Facade.GetObjectByID<Empleado>(emp.ID, _QueryHelper, true, x => x.EmpleadosFijos.First().TipoEmpleado);
		}

		/// <summary>
		/// Returns null when the selection window is cancelled or nothing is selected.
		/// </summary>
		public object SearchEmpleadoClick(WaitCursorHelper wait)
		{
			EmpleadoSelection popup = SingletonEntitySelectionWindow<Cliente,EmpleadoSelection>.GetSingle(this.App, wait, false);

			if (!popup.ShowPopup(this.ContainerWindow, wait))
				return null;

			var selectedItem = popup.SelectedItem;
			if (selectedItem == null)
				return null;

			return Facade.GetObjectByID<Empleado>(selectedItem.ID, _QueryHelper, true, x => x.EmpleadosFijos.First().TipoEmpleado);
		}
		#endregion


		/// <summary>
		/// A null employee is ignored; otherwise it is reloaded by ID through this popup's
		/// QueryHelper, with fixed assignments and types included.
		/// </summary>
		public void SetEmpleado(Empleado empleado)
		{
			if (empleado == null)
				return;

			empleado = this.Facade.GetObjectByID<Empleado>(empleado.ID, _QueryHelper, true, x => x.EmpleadosFijos.First().TipoEmpleado);
			this.EmpleadoVar.Empleado = empleado;
			// Raised on EmpleadoVar so bindings that go through it are re-evaluated after the
			// inner employee changes.
			this.RaisePropertyChanged(this, x => x.EmpleadoVar);

			// The employee is fixed from now on, so focus moves on to the type.
			this.BtnSelectEmpleado.IsEnabled = false;
			this.CmbTipoEmpleado.Focus();
		}


		public void SetHoraVigenciaDesde(DateTime hora)
		{
			// Example: an hour of 09:15:40 becomes 09:15 on the current start date; Accept reads
			// only its Hour and Minute.
			this.VigenciaDesdeHora = this.VigenciaDesdeFecha.AddHours(hora.Hour).AddMinutes(hora.Minute);
		}

		public void SetTipoEmpleado(TipoEmpleado selectedTipoEmpleado)
		{
			// Sets the type directly; no change notification is raised here.
			this.EmpleadoVar.TipoEmpleado = selectedTipoEmpleado;
		}
	}

	
}
