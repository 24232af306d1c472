/*
 * Button that opens a popup list of ListBoxItem entries. A click opens the popup, and a mouse-up
 * over the list closes it and raises SelectedItemChanged with the current SelectedItem. Leaving
 * the control closes the popup without raising anything. SelectedItem binds two-way by default,
 * and ButtonContent is copied onto the inner button when it loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Interaction logic for DropDownButton.xaml
	/// </summary>
	public partial class DropDownButton
	{
		public DropDownButton()
		{
			// Items starts empty, so SetSelectedIndex fails until callers add entries.
			this.Items = new List<System.Windows.Controls.ListBoxItem>();
			InitializeComponent();
		}

		public object ButtonContent { get; set; }

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
		typeof(System.Windows.Controls.ListBoxItem),
		typeof(DropDownButton),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEntityChanged));

		/// <summary>
		/// Lista de elementos que existen en la lista de selección del control
		/// </summary>
		public List<System.Windows.Controls.ListBoxItem> Items { get; set; }

		public System.Windows.Controls.ListBoxItem SelectedItem
		{
			get { return (System.Windows.Controls.ListBoxItem)this.GetValue(SelectedItemProperty); }
			set { this.SetValue(SelectedItemProperty, value); }
		}

		private static void OnEntityChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) { }

		/// <summary>
		/// Evento que notifica que ha cambiado el elemento seleccionado
		/// </summary>
		public event EventHandler<DropDownButtonChangeArgs> SelectedItemChanged;

		/// <summary>
		/// Negative indexes and a null or empty list are rejected here; an index at or past
		/// Items.Count reaches the list indexer, which throws ArgumentOutOfRangeException.
		/// Selecting this way does not raise SelectedItemChanged.
		/// </summary>
		public void SetSelectedIndex(int index)
		{
			if (index < 0) throw new ArgumentOutOfRangeException("index");
			if (Items == null || Items.Count == 0) throw new ArgumentOutOfRangeException("Items");
			this.SelectedItem = this.Items[index];
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				this.Popup.IsOpen = true;
			}
			catch (Exception ex)
			{
				MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, this, null);
			}
		}


		private void ItemsList_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				this.Popup.IsOpen = false;
				// The event is raised on every mouse-up, even when the same item is clicked again,
				// and carries SelectedItem as it stands at that moment.
				if (SelectedItemChanged != null) SelectedItemChanged(this,new DropDownButtonChangeArgs(SelectedItem));
			}
			catch (Exception ex)
			{
				MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, this, null);
			}
		}

		private void DropdownButtonControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			try
			{
				this.Popup.IsOpen = false;
			}
			catch (Exception ex)
			{
				MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, this, null);
			}
		}


		public class DropDownButtonChangeArgs : EventArgs
		{
			public System.Windows.Controls.ListBoxItem SelectedItem { get; set; }
			public DropDownButtonChangeArgs(System.Windows.Controls.ListBoxItem selected)
			{
				this.SelectedItem = selected;
			}
		}

		private void Button_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// ButtonContent is a plain property, so it is copied only here; later changes to
				// it are not shown.
				Button.Content = ButtonContent;
			}
			catch (Exception ex)
			{
				MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, this, null);
			}
		}
	}
}
