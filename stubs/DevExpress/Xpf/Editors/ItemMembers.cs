// Stand-in for the DevExpress WPF suite: reads a member of a row or list item by name or dotted path.
using System.Collections;
using System.ComponentModel;

namespace DevExpress.Xpf.Editors
{
    internal static class ItemMembers
    {
        /// <summary>The value at <paramref name="path"/> ("Name" or "A.B") of <paramref name="item"/>; the item itself when the path is empty.</summary>
        public static object GetValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
                return item;
            object current = item;
            foreach (var part in path.Split('.'))
            {
                if (current == null)
                    return null;
                if (current is IDictionary dictionary && !(current is ICustomTypeDescriptor))
                {
                    current = dictionary.Contains(part) ? dictionary[part] : null;
                    continue;
                }
                var property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                    return null;
                current = property.GetValue(current);
            }
            return current;
        }

        /// <summary>Sets the value at <paramref name="path"/> of <paramref name="item"/>; false when there is no writable member.</summary>
        public static bool SetValue(object item, string path, object value)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return false;
            int dot = path.LastIndexOf('.');
            var owner = dot < 0 ? item : GetValue(item, path.Substring(0, dot));
            if (owner == null)
                return false;
            var property = TypeDescriptor.GetProperties(owner).Find(path.Substring(dot + 1), false);
            if (property == null || property.IsReadOnly)
                return false;
            var target = System.Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !target.IsInstanceOfType(value) && value is System.IConvertible)
                value = target.IsEnum ? System.Enum.ToObject(target, value) : System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
            property.SetValue(owner, value);
            return true;
        }

        public static IList ToList(object itemsSource)
        {
            if (itemsSource is IList list)
                return list;
            if (itemsSource is IListSource listSource)
                return listSource.GetList();
            var result = new ArrayList();
            if (itemsSource is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                    result.Add(item);
            }
            return result;
        }
    }
}
