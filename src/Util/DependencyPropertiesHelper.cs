using System;
using System.Windows;

namespace MileLio.Commons.UI.Util
{
    public static class DependencyPropertiesHelper
    {
        /// <summary>
        /// Forces a DependencyProperty's changed callback to be called. Useful to run
        /// some code with the current value when an owner of that DependencyProperty
        /// is loaded.
        /// </summary>
        public static void InvokePropertyChangedCallback(this DependencyObject d, DependencyProperty property)
        {
            if (d == null)
                throw new ArgumentNullException("d");

            if (property == null)
                throw new ArgumentNullException("property");

            // Only the default metadata callback is invoked; callbacks registered through
            // type-specific metadata overrides are not.
            if (property.DefaultMetadata != null && property.DefaultMetadata.PropertyChangedCallback != null)
            {
                var value = d.GetValue(property);
                // Old and new values are both the current value, so callbacks that return early
                // when nothing changed will do nothing.
                property.DefaultMetadata.PropertyChangedCallback(d, new DependencyPropertyChangedEventArgs(property, value, value));
            }
        }
    }
}
