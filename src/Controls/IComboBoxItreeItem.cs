/*
 * Contract for an item holding an untyped source object, display text, a settable list of
 * ComboBoxTreeSubItem children, and enabled and visible flags.
 */
using System.Collections.Generic;

namespace MileLio.Commons.UI.Controls
{
    public interface IComboBoxItreeItem
    {
        object Source { get; set; }

        string Display { get; set; }

        List<ComboBoxTreeSubItem> Items { get; set; }

        bool IsEnabled { get; set; }

        bool Visible { get; set; }
    }
}
