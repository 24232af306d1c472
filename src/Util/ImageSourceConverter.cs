/*
 * Picks an image value out of one of six known entity types for a WPF binding, and can be used
 * inline in XAML as its own markup extension. Convert matches the value's exact runtime type,
 * holds it as dynamic, then reads Thumbnail, Img, ImageURL or Imagen by late binding according to
 * the string parameter. Null input, an unmatched type, or any exception returns the input
 * unchanged.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util
{
    public class ImageSourceConverter : MarkupExtension, IValueConverter

    {

        #region IValueConverter Members
        public ImageSourceConverter()
        {           
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
               
                dynamic data = null;

                if (value == null)
                {
                    return value;
                }

                Type type = value.GetType();

                    // Exact type equality is used, so a subclass of these types leaves data null
                    // and the value is returned as is.
                    if (type == typeof(Entities.PresentationModelDefinitions.QuickFindProductosResult))
                    {
                            data = value as Entities.PresentationModelDefinitions.QuickFindProductosResult;
                    }
                    else if (type == typeof(Entities.ProductoEmpresaSelectionData))
                    {
                            data = value as Entities.ProductoEmpresaSelectionData;
                    }
                    else if (type == typeof(Entities.ImagenSelectionData))
                    {
                            data = value as Entities.ImagenSelectionData;
                    }
                    else if (type == typeof(Entities.ProductoSelectionData))
                    {
                            data = value as Entities.ProductoSelectionData;
                    }
                    else if (type == typeof(Entities.SKUEmpresaSelectionData))
                    {
                            data = value as Entities.SKUEmpresaSelectionData;
                    }
                    else if (type == typeof(Entities.Imagen))
                    {
                            data = value as Entities.Imagen;
                    }
                




                if (data == null)
                {
                    return value;
                }

                // A non-string or null parameter makes option null, so the Equals call below
                // throws and the catch returns the value.
                String option = parameter as string;


                // A thumbnail of ten or fewer elements falls through to the later branches.
                if (option.Equals("thumbnail") && data.Thumbnail != null && data.Thumbnail.Length > 10)

                {

                    return data.Thumbnail;

                }
                else if (option.Equals("image") && type != typeof(Entities.PresentationModelDefinitions.QuickFindProductosResult) && data.Img != null && data.Img.Length > 4)
                {
                    return data.Img;

                }
                else if (data.ImageURL != null)
                {

                    return data.ImageURL;
                }
                else if (option.Equals("image") && data.Imagen != null && data.Imagen.Length > 4)
                {

                    return data.Imagen;
                }
                return value;


            }
            catch (Exception)
            {

                // A member missing on the dynamic type fails at run time and also ends here.
                return value;

            }

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Returning this instance lets XAML use the converter inline, without declaring it as a
        /// resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
        #endregion

    }
}
