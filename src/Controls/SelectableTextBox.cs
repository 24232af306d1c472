/*
 * Attached property that makes a DevExpress TextEdit or a WPF TextBoxBase select its text on
 * focus. Setting it true adds the OnSelectAll handler to the control's GotFocus event, and setting
 * it false removes it. OnSelectAll then queues SelectAll on the dispatcher instead of calling it
 * directly. Exceptions in either method are passed to ExceptionHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	///	SelectableTextBox provides an attached WPF property that allows the text in a text editor to be selected 
	///	(highlighted) when the control receives the focus.
	/// </summary>
	public static class SelectableTextBox
	{
		public static bool GetSelectAllOnFocus(DependencyObject d)
		{
			return (bool)d.GetValue(SelectAllOnFocusProperty);
		}

		public static void SetSelectAllOnFocus(DependencyObject d, bool value)
		{
			d.SetValue(SelectAllOnFocusProperty, value);
		}

		// Using a DependencyProperty as the backing store for SelectAllOnFocus.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty SelectAllOnFocusProperty =
			DependencyProperty.RegisterAttached("SelectAllOnFocus",
			typeof(bool), typeof(SelectableTextBox),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnSelectAllOnFocusChanged));

		/// <summary>
		/// TextEdit is tested before TextBoxBase, and any other element type is ignored.
		/// RemoveHandler works with a new delegate because delegates to the same static method
		/// compare equal.
		/// </summary>
		private static void OnSelectAllOnFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (sender is TextEdit && (bool)e.NewValue)
				{
					((TextEdit)(sender as TextEdit)).AddHandler(TextEdit.GotFocusEvent, new RoutedEventHandler(OnSelectAll));
				}
				else if (sender is TextEdit && !(bool)e.NewValue)
				{
					((TextEdit)(sender as TextEdit)).RemoveHandler(TextEdit.GotFocusEvent, new RoutedEventHandler(OnSelectAll));
				}
				else if (sender is System.Windows.Controls.Primitives.TextBoxBase && (bool)e.NewValue)
				{
					((System.Windows.Controls.Primitives.TextBoxBase)(sender as System.Windows.Controls.Primitives.TextBoxBase)).AddHandler(System.Windows.Controls.Primitives.TextBoxBase.GotFocusEvent, new RoutedEventHandler(OnSelectAll));
				}
				else if (sender is System.Windows.Controls.Primitives.TextBoxBase && !(bool)e.NewValue)
				{
					((System.Windows.Controls.Primitives.TextBoxBase)(sender as System.Windows.Controls.Primitives.TextBoxBase)).RemoveHandler(System.Windows.Controls.Primitives.TextBoxBase.GotFocusEvent, new RoutedEventHandler(OnSelectAll));
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, sender);
			}
		}

		private static void OnSelectAll(object sender, RoutedEventArgs e)
		{
			try
			{
				var textBoxBase = sender as System.Windows.Controls.Primitives.TextBoxBase;
				if (textBoxBase != null)
				{
					// Queued so the selection runs after the focus event finishes. Handled stops
					// later handlers on the route that do not ask for handled events.
					textBoxBase.Dispatcher.BeginInvoke(new SimpleDelegate(textBoxBase.SelectAll));
					e.Handled = true;
					return;
				}

				// Any sender that is not a TextBoxBase is cast to TextEdit. If it is neither, the
				// cast throws and the catch reports it.
				var cTxtBox = (TextEdit)sender;

				// The editor's own SelectAllOnGotFocus option must also be on.
				if (!cTxtBox.SelectAllOnGotFocus)
					return;

				// Skips re-selecting when all the text is already selected, e.g. five characters
				// with SelectionLength 5.
				if (!StringUtils.IsNullOrEmpty(cTxtBox.Text) && cTxtBox.SelectionLength == cTxtBox.Text.Length)
					return;

				cTxtBox.Dispatcher.BeginInvoke(new SimpleDelegate(cTxtBox.SelectAll));

				e.Handled = true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, sender as DependencyObject);
			}
		}

		private delegate void SimpleDelegate();
	}
}
