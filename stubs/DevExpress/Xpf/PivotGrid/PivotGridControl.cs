// Stand-in for the DevExpress suite (DevExpress.Xpf.PivotGrid): written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.PivotGrid
{
    /// <summary>
    /// Keeps its fields and data source. It draws nothing; its printed form is one line per data
    /// row with the values of the visible row and data fields, unbound values coming from
    /// CustomUnboundFieldData.
    /// </summary>
    public class PivotGridControl : Control
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(PivotGridControl));

        /// <summary>The field properties a saved layout holds.</summary>
        private static readonly DependencyProperty[] LayoutProperties =
        {
            PivotGridField.FieldNameProperty, PivotGridField.CaptionProperty, PivotGridField.AreaProperty,
            PivotGridField.VisibleProperty, PivotGridField.UnboundTypeProperty, PivotGridField.UnboundExpressionProperty,
            PivotGridField.UnboundExpressionModeProperty, PivotGridField.GroupIntervalProperty
        };

        private int _updateLocks;

        public PivotGridControl()
        {
            Fields = new PivotGridFieldCollection();
        }

        public event PivotCustomFieldDataEventHandler CustomUnboundFieldData;

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public PivotGridFieldCollection Fields { get; }

        public bool PrintUnusedFilterFields { get; set; } = true;

        public CriteriaOperator PrefilterCriteria { get; set; }

        public FieldListAllowedLayouts FieldListAllowedLayouts { get; set; }

        public FieldListStyle FieldListStyle { get; set; }

        public bool IsUpdateLocked
        {
            get { return _updateLocks > 0; }
        }

        public void BeginUpdate()
        {
            _updateLocks++;
        }

        /// <summary>
        /// Only lowers the lock count, and an unmatched call is ignored; nothing is refreshed when
        /// the last lock goes, unlike the DevExpress control, which applies pending changes then.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateLocks > 0)
                _updateLocks--;
        }

        /// <summary>
        /// Writes the fields as XML, one element per field keyed by Name. Each property is offered
        /// first through DXSerializer.AllowPropertyEvent and left out when a handler refuses it.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var root = new XElement("PivotGridLayout");
            foreach (PivotGridField field in Fields)
            {
                var element = new XElement("Field", new XAttribute("Name", field.Name ?? string.Empty));
                foreach (DependencyProperty property in LayoutProperties)
                {
                    object value = field.GetValue(property);
                    if (value != null && DXSerializer.AllowProperty(this, property))
                        element.Add(new XAttribute(property.Name, value));
                }
                root.Add(element);
            }
            var writer = new StreamWriter(stream);
            writer.Write(root.ToString());
            writer.Flush();
        }

        /// <summary>
        /// Reads a layout written by SaveLayoutToStream: each field is matched by Name, and a new
        /// field is added for a name that is not there.
        /// </summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            var root = XElement.Parse(new StreamReader(stream).ReadToEnd());
            foreach (XElement element in root.Elements("Field"))
            {
                string name = (string)element.Attribute("Name");
                PivotGridField field = string.IsNullOrEmpty(name) ? null : Fields.FirstOrDefault(x => x.Name == name);
                if (field == null)
                {
                    field = new PivotGridField();
                    if (!string.IsNullOrEmpty(name))
                        field.Name = name;
                    Fields.Add(field);
                }

                foreach (DependencyProperty property in LayoutProperties)
                {
                    var attribute = element.Attribute(property.Name);
                    if (attribute == null || !DXSerializer.AllowProperty(this, property))
                        continue;
                    Type type = property.PropertyType;
                    object value = type.IsEnum ? Enum.Parse(type, attribute.Value) : Convert.ChangeType(attribute.Value, type);
                    field.SetValue(property, value);
                }
            }
        }

        /// <summary>Lets the user type the expression of an unbound field.</summary>
        public void ShowUnboundExpressionEditor(PivotGridField field)
        {
            // A plain text box dialog here; DevExpress opens its expression editor with field and
            // function lists. Closing without OK leaves the expression unchanged.
            var text = new TextBox { Text = field.UnboundExpression ?? string.Empty, AcceptsReturn = true, MinHeight = 60, Margin = new Thickness(8) };
            var ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(ok);
            var window = new Window
            {
                Title = field.Caption ?? field.FieldName,
                Content = panel,
                SizeToContent = SizeToContent.Height,
                Width = 400,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            ok.Click += (sender, e) => window.DialogResult = true;
            if (window.ShowDialog() == true)
                field.UnboundExpression = text.Text;
        }

        internal List<string> GetPrintLines()
        {
            var fields = Fields.Where(x => x.Visible && (x.Area != FieldArea.FilterArea || PrintUnusedFilterFields))
                .OrderBy(x => x.Area).ToList();
            var lines = new List<string> { string.Join("\t", fields.Select(x => x.Caption ?? x.FieldName)) };

            int index = 0;
            foreach (object row in ItemMembers.ToList(DataSource))
            {
                var values = new List<object>();
                foreach (PivotGridField field in fields)
                {
                    if (field.UnboundType == FieldUnboundColumnType.Bound)
                    {
                        values.Add(ItemMembers.GetValue(row, field.FieldName));
                    }
                    else
                    {
                        var args = new PivotCustomFieldDataEventArgs(field, index);
                        CustomUnboundFieldData?.Invoke(this, args);
                        values.Add(args.Value);
                    }
                }
                lines.Add(string.Join("\t", values));
                index++;
            }
            return lines;
        }
    }
}
