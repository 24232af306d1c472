using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Gives the footer detail of an EntitySelection its template while it shows a row, and none
    /// while it is empty.
    /// </summary>
    public class RowDetailTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _template;

        public RowDetailTemplateSelector(DataTemplate template)
        {
            _template = template;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item != null ? _template : null;
        }
    }
}
