/*
 * Dialog window for picking a color. The caller's starting color is kept unchanged in
 * OriginalColor, and the Color dependency property holds the current choice. Accept closes the
 * window with DialogResult true, and Cancel closes it with false.
 */
using System;
using System.Windows;
using System.Windows.Media;

using MileLio.Commons.Utils;


namespace MileLio.Commons.UI.Controls
{
	/// <summary>
	/// Interaction logic for ColorChooser.xaml
	/// </summary>
	public partial class ColorChooser : Window
	{
		public ColorChooser(Color color)
		{
			this.OriginalColor = color;
			InitializeComponent();
			// This is set after InitializeComponent, so the passed color replaces the black
			// default on the built window.
			this.Color = color;
		}

		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
																								typeof(Color),
																								typeof(ColorChooser),
																								new FrameworkPropertyMetadata(Color.FromRgb(0, 0, 0),
																															 OnColorChanged));
		public Color Color
		{
			get { return (Color)this.GetValue(ColorProperty); }
			set { this.SetValue(ColorProperty, value); }
		}

		private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }

		public Color OriginalColor { get; set; }

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Setting DialogResult closes a window opened with ShowDialog; otherwise WPF
				// throws, and the catch passes the error to ExceptionHandler.
				this.DialogResult = true;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this, null);
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DialogResult = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this, null);
			}
		}
	}
}
