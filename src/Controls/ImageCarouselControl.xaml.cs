/*
 * Shows a caller's list in a DevExpress carousel and raises ActiveItemChanged with indexes that
 * refer to the caller's list. SetDataSource pads short lists with placeholder objects on both
 * sides and stores the padding count in RealItemsOffset. OnActiveItemChanged subtracts that offset
 * and SetActiveItem adds it, converting between carousel and caller indexes. When the control
 * loads, it binds a newly registered attached property to the carousel's ActiveItem so that
 * changes reach OnActiveItemChanged. SetActiveItem sets lockNotify around its own change so
 * programmatic selection raises no event.
 */
#region Using Directives
using DevExpress.Xpf.Carousel;
using MileLio.Commons.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
#endregion

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Interaction logic for ImageCarouselControl.xaml
    /// </summary>
    public partial class ImageCarouselControl : UserControl
    {
        /// <summary>
        /// Shared by all instances and incremented on each registration so every attached property
        /// name is unique; RegisterAttached rejects a repeated name for the same owner type.
        /// </summary>
        private static int COUNT;

        /// <summary>
        /// Carousel that already has the change listener and mouse handler attached.
        /// </summary>
        private object notifiedCarousel;

        public ImageCarouselControl()
        {
            InitializeComponent();
            this.Loaded += FileCarouselControl_Loaded;
        }

        #region Event Handling

        private void FileCarouselControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once, for example after the control is moved in the
                // tree; comparing with notifiedCarousel keeps the listener and mouse handler from
                // being attached twice to the same carousel.
                if (carouselItemsControl.Carousel != null && !ReferenceEquals(carouselItemsControl.Carousel, notifiedCarousel))
                {
                    notifiedCarousel = this.carouselItemsControl.Carousel;
                    RegisterForNotification("ActiveItem", this.carouselItemsControl.Carousel, OnActiveItemChanged);
                    this.carouselItemsControl.Carousel.PreviewMouseDown += new MouseButtonEventHandler(Carousel_PreviewMouseDown);                    
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void Carousel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
       

        private void OnActiveItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Subtracting RealItemsOffset maps the carousel index back to the caller's list; a
                // placeholder item gives a negative index or one at or past the list's count.
                if (!lockNotify)
                    NotifyActiveItemChanged(new ActiveItemChangedEventArgs(this.carouselItemsControl.Carousel.ActiveItemIndex - RealItemsOffset, e.NewValue, e.OldValue));
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        #endregion

        #region Public methods

        public void SetDataSource(IList newSource)
        {
            if (newSource.Count < 11)
            {
                // Example: 3 items gives (11 - 3) / 2 + 2 = 6 placeholders before and 6 after, 15
                // items in all, and RealItemsOffset 6; integer division rounds down, so 4 items
                // also get 5 per side.
                int neededCount = (11 - newSource.Count) / 2 + 2;
                List<object> newList = new List<object>();
                for (int i = 0; i < neededCount; i++)
                    newList.Add(new object());

                RealItemsOffset = neededCount;
                foreach (var item in newSource)
                    newList.Add(item);

                for (int i = 0; i < neededCount; i++)
                    newList.Add(new object());

                this.carouselItemsControl.ItemsSource = newList;
            }
            else
            {
                this.carouselItemsControl.ItemsSource = newSource;
                RealItemsOffset = 0;
            }
        }

        public void RegisterForNotification(string propertyName, FrameworkElement element, PropertyChangedCallback callback)
        {
            try
            {
                // The binding copies the element's property into a fresh attached property, so the
                // callback in that property's metadata runs on every change of the watched
                // property.
                var bind = new Binding(propertyName)
                {
                    Source = element
                };
                var prop = DependencyProperty.RegisterAttached("ListenAttached" + propertyName + (COUNT++).ToString(), typeof(object),
                typeof(UserControl), new PropertyMetadata(callback));
                element.SetBinding(prop, bind);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }
        public int RealItemsOffset
        {
            get; set;
        }

        protected bool lockNotify = false;

        public delegate void ActiveItemChangedHandler(object sender, ActiveItemChangedEventArgs e);
        public event ActiveItemChangedHandler ActiveItemChanged;
        protected virtual void NotifyActiveItemChanged(ActiveItemChangedEventArgs e)
        {
            try
            {
                if (ActiveItemChanged != null)
                    ActiveItemChanged(this, e);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        public void SetActiveItem(int index)
        {
            try
            {
                // Set before the index changes so OnActiveItemChanged skips the event; the finally
                // block resets it even if setting the index throws.
                lockNotify = true;
                this.carouselItemsControl.Carousel.ActiveItemIndex = index + RealItemsOffset;
            }
            finally
            {
                lockNotify = false;
            }
        }

        #endregion

    }
}
