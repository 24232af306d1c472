/*
 * A borderless image viewer that shows a product picture with an optional name and price and loads
 * the picture from bytes or, failing that, from an absolute link. A left click renders the
 * displayed image into a bitmap of the stored pixel size and puts it on the clipboard. A mouse-up
 * or losing activation closes it. Closing is cancelled: the window is only hidden and its image
 * released, so the window object outlives each close.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MileLio.Commons.UI.Misc
{
	/// <summary>
	/// Lógica de interacción para ImageViewerWindow.xaml
	/// </summary>
	public partial class ImageViewer : Window
	{
		public string NombreProducto { get; set; }
		public string PrecioStr { get; set; }
		private BitmapImage _imgActual { get; set; }
		public BitmapImage imgActual
		{
			get
			{
				return _imgActual;
			}
			set { this._imgActual = value; }
		}
		private string ImgURL { get; set; }
		private byte[] ImgBytes { get; set; }
		public int ImageWidth { get; set; }
		public int ImageHeight { get; set; }

		public ImageViewer(byte[] image, string nombreProducto = null,string preciostr=null, string imageUrl = null)
		{
			// Stored before SetImage runs, because SetImage falls back to this link.
			ImgURL = imageUrl;

			InitializeComponent();

			SetImage(image);
			txtProductoNombre.Text = nombreProducto;
			txtPrecio.Text = preciostr;

			// Each text is made visible only when it is non-blank; otherwise its visibility is
			// left untouched.
			if(!string.IsNullOrWhiteSpace(nombreProducto))
				txtProductoNombre.Visibility = Visibility.Visible;
			if (!string.IsNullOrWhiteSpace(preciostr))
				txtPrecio.Visibility = Visibility.Visible;
		}

		public void SetImage(byte[] image)
		{
			// Bytes are used when at least 10 bytes arrived; shorter or missing bytes fall back to
			// the link, and with no link either the viewer shows no image.
			if (image != null && image.Length >= 10)
			{
				BitmapImage bitmapImage = new BitmapImage();

				bitmapImage.BeginInit();
				bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
				bitmapImage.UriSource = null;
				// The stream is not disposed here; OnClosing disposes it when the window hides.
				bitmapImage.StreamSource = new MemoryStream(image);
				bitmapImage.EndInit();

				this.ImgImagen.Source = bitmapImage;
				this.ImageWidth = bitmapImage.PixelWidth;
				this.ImageHeight = bitmapImage.PixelHeight;
			}
			else if (this.ImgURL != null)
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(ImgURL, UriKind.Absolute);
				bitmapImage.EndInit();
				this.ImgImagen.Source = bitmapImage;
				// For a download in progress these sizes may not be final, so the handler below
				// refreshes them when it completes.
				this.ImageWidth = bitmapImage.PixelWidth;
				this.ImageHeight = bitmapImage.PixelHeight;
				if (bitmapImage.IsDownloading)
				{
					bitmapImage.DownloadCompleted += (s, ev) =>
					{
						// Updates only if this bitmap is still shown, so a late download cannot
						// overwrite the size of a newer image.
						if (this.ImgImagen.Source == bitmapImage)
						{
							this.ImageWidth = bitmapImage.PixelWidth;
							this.ImageHeight = bitmapImage.PixelHeight;
						}
					};
				}
			}
		}

		/// <summary>
		/// Instead of closing, the window hides, disposes the byte stream, drops the image, forces
		/// a collection and cancels the close.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Visibility = Visibility.Hidden;
			var aux = this.ImgImagen.Source as BitmapImage;
			if (aux != null && aux.StreamSource != null)
			{
				aux.StreamSource.Dispose();
			}
			this.ImgImagen.Source = null;
			aux = null;

			GC.Collect();
			e.Cancel = true;
		}

		protected override void OnDeactivated(EventArgs e)
		{
			base.OnDeactivated(e);
			// Close goes through OnClosing, so losing focus only hides the window.
			this.Close();
		}


		private void Image_MouseUp(object sender, MouseButtonEventArgs e)
		{
			this.Close();
		}

		private void ImgImagen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			CopyToClipBoard();
		}

		private void CopyToClipBoard()
		{
			// The copy uses the stored pixel size rather than the on-screen size, drawing the
			// Image control through a VisualBrush into a 96-DPI bitmap.
			double width = this.ImageWidth;
			double height = this.ImageHeight;
			RenderTargetBitmap bmp = new RenderTargetBitmap((int)Math.Round(width), (int)Math.Round(height), 96, 96, PixelFormats.Default);

			DrawingVisual dv = new DrawingVisual();
			using (DrawingContext dc = dv.RenderOpen())
			{
				VisualBrush vb = new VisualBrush(this.ImgImagen);
				dc.DrawRectangle(vb, null, new Rect(new Point(), new Size(width, height)));
			}

			bmp.Render(dv);
			Clipboard.SetImage(bmp);
			bmp.Clear();
			txtInfoCopy.Visibility = Visibility.Visible;
			txtInfoCopy.Text += " ";
		}

		private void ImgImagen_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
