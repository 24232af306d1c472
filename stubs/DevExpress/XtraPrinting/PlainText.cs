// Stand-in for the DevExpress suite: plain-text output shared by the report and link stand-ins.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace DevExpress.XtraPrinting
{
    internal static class PlainText
    {
        /// <summary>The items of a data source: its elements if it is a list, else the object itself.</summary>
        internal static IEnumerable Rows(object dataSource)
        {
            if (dataSource is IEnumerable && !(dataSource is string))
                return (IEnumerable)dataSource;
            return dataSource != null ? new[] { dataSource } : new object[0];
        }

        /// <summary>"Name: value; ..." for the simple public properties of the row.</summary>
        internal static string RowText(object row)
        {
            if (row == null)
                return string.Empty;

            Type type = row.GetType();
            if (IsSimple(type))
                return row.ToString();

            var values = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType))
                .Select(p => p.Name + ": " + p.GetValue(row, null));
            return string.Join("; ", values);
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid);
        }
    }
}
