using System;
using DevExpress.Xpf.Bars;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// An extra bar or row menu item that a screen adds to its EntitySelection, shown only in the
    /// application ShowInApp names (in every one when null) and, with ShowOnlyForDevelopers, only
    /// on a developer's PC.
    /// </summary>
    public class CustomBarItem
    {
        private BarItemLink _link;

        public BarItem Item { get; set; }

        public ApplicationID? ShowInApp { get; set; }

        public bool ShowOnlyForDevelopers { get; set; }

        public bool HasSeparatorBeforeItem { get; set; }

        public bool HasSeparatorAfterItem { get; set; }

        /// <summary>
        /// A bar link to Item; a bar manager joins links to items by name, so an unnamed item gets
        /// one.
        /// </summary>
        public BarItemLink Link
        {
            get
            {
                if (_link == null && Item != null)
                {
                    if (string.IsNullOrEmpty(Item.Name))
                        Item.Name = "CustomBarItem" + Guid.NewGuid().ToString("N");
                    _link = new BarButtonItemLink() { BarItemName = Item.Name };
                }
                return _link;
            }
        }
    }
}
