/*
 * Adds two attached properties for DevExpress editors that subscribe or remove routed-event
 * handlers when their value changes. Both default to true, so nothing is attached until a property
 * is set to false. Setting it back to true removes the same handler. Exceptions from the callbacks
 * and handlers are passed to ExceptionHandler with the sender rather than rethrown.
 */
using System.Windows;
using MileLio.Commons.Utils;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace MileLio.Commons.UI.Controls
{
    public static class TextEditHelper
    {
        /// <summary>
        /// WPF runs OnAllowSpinChanged only when the value really changes, so setting false twice
        /// does not add the handler twice.
        /// </summary>
        public static readonly DependencyProperty AllowSpinProperty = DependencyProperty.RegisterAttached("AllowSpin", typeof(bool), typeof(TextEditHelper), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None, OnAllowSpinChanged));
        public static bool GetAllowSpin(DependencyObject d)
        {
            return ((bool)(d.GetValue(AllowSpinProperty)));
        }
        public static void SetAllowSpin(DependencyObject d, bool value)
        {
            d.SetValue(AllowSpinProperty, value);
        }
        private static void OnAllowSpinChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Senders that are SpinEdit are left out of both branches, so setting the property
                // on a SpinEdit does nothing.
                if (sender is TextEdit && (sender as SpinEdit) == null)
                {
                    // Removing with a new delegate still works, because delegates to the same
                    // static method compare equal.
                    if ((bool)e.NewValue == false)
                        ((TextEdit)sender).AddHandler(TextEdit.SpinEvent, new RoutedEventHandler(OnSpin));
                    else
                        ((TextEdit)sender).RemoveHandler(TextEdit.SpinEvent, new RoutedEventHandler(OnSpin));
                }
                else if (sender is ComboBoxEdit && (sender as SpinEdit) == null)
                {
                    if ((bool)e.NewValue == false)
                        ((ComboBoxEdit)sender).AddHandler(TextEdit.SpinEvent, new RoutedEventHandler(OnSpin));
                    else
                        ((ComboBoxEdit)sender).RemoveHandler(TextEdit.SpinEvent, new RoutedEventHandler(OnSpin));
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, sender);
            }
        }
        private static void OnSpin(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, sender as DependencyObject);
            }
        }
        /// <summary>
        /// With the default of true, nothing is attached, so spaces are typed as usual until the
        /// value is set to false.
        /// </summary>
        public static readonly DependencyProperty AllowWhiteSpaceProperty = DependencyProperty.RegisterAttached("AllowWhiteSpace", typeof(bool), typeof(TextEditHelper), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None, OnAllowWhiteSpaceChanged));
        public static bool GetAllowWhiteSpace(DependencyObject d)
        {
            return ((bool)(d.GetValue(AllowWhiteSpaceProperty)));
        }
        public static void SetAllowWhiteSpace(DependencyObject d, bool value)
        {
            d.SetValue(AllowWhiteSpaceProperty, value);
        }
        private static void OnAllowWhiteSpaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only TextEdit senders are handled; on any other element the value is stored but
                // has no effect.
                if (sender is TextEdit)
                {
                    if ((bool)e.NewValue == false)
                    {
                        ((TextEdit)sender).AddHandler(TextEdit.PreviewKeyDownEvent, new RoutedEventHandler(OnKeyDown));
                    }
                    else
                    {
                        ((TextEdit)sender).RemoveHandler(TextEdit.PreviewKeyDownEvent, new RoutedEventHandler(OnKeyDown));
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, sender);
            }
        }
        /// <summary>
        /// The handler is subscribed on PreviewKeyDown, which tunnels, so marking a Space press
        /// handled stops it before the editor inserts the character. Tab, Enter and pasted text are
        /// not checked here.
        /// </summary>
        private static void OnKeyDown(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextEdit && e is KeyEventArgs)
                {
                    if ((e as KeyEventArgs).Key == Key.Space)
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, sender as DependencyObject);
            }
        }
    }
}
