namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Clase que contiene los datos que se envían en el preview y en el committed de el control ExtendedAutocomplete
	/// </summary>
	public class SelectedItemChangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// Objeto seleccionado antes del cambio
		/// </summary>
		public object OldValue { get; set; }

		/// <summary>
		/// Objeto seleccionado después del cambio
		/// </summary>
		public object NewValue { get; set; }

		public SelectedItemChangeEventArgs(object oldValue, object newValue)
		{
			this.OldValue = oldValue;
			// Tree nodes are unwrapped to their Source, so handlers see the business objects, not
			// the wrappers.
			if (this.OldValue != null && this.OldValue is IComboBoxItreeItem) this.OldValue = ((IComboBoxItreeItem)this.OldValue).Source;
			this.NewValue = newValue;
			if (this.NewValue != null && this.NewValue is IComboBoxItreeItem) this.NewValue = ((IComboBoxItreeItem)this.NewValue).Source;
		}
	}
}
