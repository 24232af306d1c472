/*
 * Modal window that edits a copy of one company address entry and reports acceptance through
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Utils;
using MileLio.Commons.UI.BaseWindows;

namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Interaction logic for DatosEmpresaDireccionPopup.xaml
	/// </summary>
	/// <remarks>This MyPopUp returns DialogResult=true if the user
	/// clicks 'Accept'</remarks>
	public partial class DatosEmpresaDireccionPopup : Window
	{
		public Entities.DatosEmpresaDireccion Direccion
		{
			get;
			set;
		}

		private DatosEmpresaDireccionPopup()
		{
			InitializeComponent();
		}

		public DatosEmpresaDireccionPopup(Window owner, Entities.DatosEmpresaDireccion dir)
			: this()
		{
			UIHelper.FocusFirstEnabledControl(this.Content as System.Windows.Media.Visual);
			try
			{
				// Any exception from assigning the owner is swallowed, so the popup still opens
				// without one.
				this.Owner = owner;
			}
			catch { }

			// Editing a clone leaves the caller's entry untouched on cancel; after a true result
			// the caller reads the edited copy from Direccion.
			Direccion = dir.Clone() as Entities.DatosEmpresaDireccion;
			this.DataContext = Direccion;
			this.UsrDireccion.DataContext = Direccion.Direccion;
		}

		private void BtnAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The address control saves first; if it throws, DialogResult stays unset and the
				// window remains open.
				this.UsrDireccion.SaveNewLocationData();
				DialogResult = true;
				this.Close();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
