using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Shows an enum value as its label. A subclass declares a public static array "Values" and
    /// the Labels in the same order; the label of Values[i] is Labels[i]. A value not listed is
    /// shown by its name.
    /// </summary>
    public abstract class EnumLabelConverter : IValueConverter
    {
        public abstract string[] Labels { get; }

        private Array ValoresDeclarados()
        {
            FieldInfo campo = GetType().GetField("Values", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return campo == null ? null : campo.GetValue(null) as Array;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            Array values = ValoresDeclarados();
            if (values != null)
            {
                int indice = Array.IndexOf(values, value);
                if (indice >= 0 && indice < Labels.Length)
                    return Labels[indice];
            }
            return value.ToString();
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            int indice = Array.IndexOf(Labels, value as string);
            Array values = ValoresDeclarados();
            if (indice < 0 || values == null || indice >= values.Length)
                return Binding.DoNothing;
            return values.GetValue(indice);
        }
    }
}
