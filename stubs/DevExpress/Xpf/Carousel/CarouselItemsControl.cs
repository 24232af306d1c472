// Stand-in for the DevExpress WPF suite: the carousel, an items control with one active item.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Carousel
{
    /// <summary>Holds which of its owner's items is active: <see cref="ActiveItem"/> follows <see cref="ActiveItemIndex"/>.</summary>
    public class CarouselPanel : Panel
    {
        public static readonly DependencyProperty ActiveItemIndexProperty = DependencyProperty.Register(
            "ActiveItemIndex", typeof(int), typeof(CarouselPanel), new PropertyMetadata(-1, OnActiveItemIndexChanged));

        public static readonly DependencyProperty ActiveItemProperty = DependencyProperty.Register(
            "ActiveItem", typeof(object), typeof(CarouselPanel), new PropertyMetadata(null));

        private readonly ItemsControl _Owner;

        /// <summary>
        /// Unlike DevExpress's CarouselPanel, which arranges and moves the items along a path, this
        /// panel is built by its owner, holds and lays out no children, and only tracks which item
        /// is active.
        /// </summary>
        public CarouselPanel(ItemsControl owner)
        {
            _Owner = owner;
        }

        public int ActiveItemIndex
        {
            get { return (int)GetValue(ActiveItemIndexProperty); }
            set { SetValue(ActiveItemIndexProperty, value); }
        }

        public object ActiveItem
        {
            get { return GetValue(ActiveItemProperty); }
        }

        internal void UpdateActiveItem()
        {
            var items = _Owner.Items;
            int index = ActiveItemIndex;
            SetValue(ActiveItemProperty, index >= 0 && index < items.Count ? items[index] : null);
        }

        private static void OnActiveItemIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CarouselPanel)d).UpdateActiveItem();
        }
    }

    public class CarouselItemsControl : ItemsControl
    {
        public CarouselItemsControl()
        {
            Carousel = new CarouselPanel(this);
        }

        public CarouselPanel Carousel { get; }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            Carousel.UpdateActiveItem();
        }
    }
}
