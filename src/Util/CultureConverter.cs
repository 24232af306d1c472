/*
 * Formats a bound value with a composite format string under one process-wide culture. That
 * culture is read once from the running application's settings and kept in a static property. The
 * other format converters here build a new instance for each call, so they all share this cached
 * culture.
 */
using MileLio.Commons.Utils;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MileLio.Commons.UI.Util {
    /// <summary>
    /// Convertidor para la cultura.
    /// </summary>
    public class CultureConverter : MarkupExtension, IValueConverter {

        public CultureConverter() {
        }

        #region Propiedades

        /// <summary>
        /// <see cref="System.Globalization.CultureInfo"/> a utilizar en formatear los valores.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is null || DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                return null;
            }
            // Without a parameter, the culture's short date pattern is used.
            if (parameter is null) {
                parameter = "{0:d}";
            }

            // The culture is resolved lazily on the first conversion and then stays cached.
            // Setting Culture beforehand skips the configuration lookup.
            if (Culture is null) {
                try {
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationSectionGroup sectionGroup = configuration.SectionGroups["applicationSettings"];
                    string propertyName = "MileLio_Manager.Properties.Settings";
                    // The settings section that is read depends on the running application: Sales
                    // settings for ApplicationID.SALES, Manager settings otherwise.
                    if (ApplicationHelper.GetCurrentApplication() == ApplicationID.SALES) {
                        propertyName = "MileLio_Sales.Properties.Settings";
                    }
                    ClientSettingsSection section = sectionGroup.Sections[propertyName] as ClientSettingsSection;

                    SettingElement settingElement = section.Settings.Get("Culture");
                    Culture = new CultureInfo(settingElement.Value.ValueXml.InnerText);
                }
                catch (Exception e) {
                    LogHelper.LogUnhandledException(e, null);
                    Culture = new CultureInfo("es-UY");
                }
            }

            // The binding's culture argument is ignored. For example, 1234.5 with "{0:N2}" under
            // es-UY gives "1.234,50".
            return string.Format(Culture, parameter.ToString(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
