/*
 * Turns a bound Base64 string into a BitmapImage for WPF display, and works in one direction only.
 */
using System;
using System.Windows.Data;
using System.IO;
using System.Windows.Media.Imaging;

namespace MileLio.Commons.UI.OMS
{
    public class Base64ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Non-string values, null included, give no image.
                if (!(value is string)) return null;

                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(System.Convert.FromBase64String(value as string));
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                // Invalid Base64 or image data that cannot be decoded falls back to returning the
                // input unchanged.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throwing here limits the converter to source-to-target bindings.
            throw new NotSupportedException();
        }
    }
}
