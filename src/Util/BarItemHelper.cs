/*
 * Attached properties that let XAML enable, disable, show or hide a DevExpress BarItem, together
 * with each of its Links, based on the logged-in user's LoggedAs type or on whether the machine is
 * a development or testing PC. Each property has a static getter, a setter and a change callback.
 * The callback casts the item's DataContext to IPrincipal, compares its LoggedAs with the
 * requested value, and writes IsEnabled or IsVisible on the item and on every link. Callbacks run
 * only when a value changes, so the principal must already be in the DataContext by then. Failures
 * go to ExceptionHandler.
 */
namespace MileLio.Commons.UI.Util
{
    using DevExpress.Xpf.Bars;
    using MileLio.Commons.UI.Interfaces;
    using MileLio.Commons.Utils;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    public static class BarItemHelper
    {
        #region EnabledIf
        /// <summary>
        /// The default is Any. Since the callback fires only on a change, an item that never sets
        /// this keeps whatever enabled state it already had.
        /// </summary>
        public static readonly DependencyProperty EnabledIfProperty =
            DependencyProperty.RegisterAttached("EnabledIf", typeof(LoggedAsType), typeof(BarItem), new FrameworkPropertyMetadata(LoggedAsType.Any, OnEnabledIfChanged));
        public static LoggedAsType GetEnabledIf(DependencyObject d)
        {
            return (LoggedAsType)d.GetValue(BarItemHelper.EnabledIfProperty);
        }
        /// <summary>
        /// Takes any object so that XAML can pass either a string or the enum. Null and empty-text
        /// values are ignored. Any other text must exactly match a LoggedAsType name, or Enum.Parse
        /// throws.
        /// </summary>
        public static void SetEnabledIf(DependencyObject d, object value)
        {
            if ((value != null) && !String.IsNullOrEmpty(value.ToString()))
            {
                object enumValue = Enum.Parse(typeof(LoggedAsType), value.ToString());
                d.SetValue(BarItemHelper.EnabledIfProperty, enumValue);
            }
        }
        private static void OnEnabledIfChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In the designer there is no principal to read, so the rule is skipped entirely.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {
                LoggedAsType value = (LoggedAsType)e.NewValue;
                BarItem barItem = d as BarItem;
                // If the DataContext is null or is not an IPrincipal, the next line throws, and
                // the error ends up in the catch block below.
                IPrincipal principal = barItem.DataContext as IPrincipal;
                LoggedAsType loggedAs = principal.LoggedAs;
                // Resets the item and its links to enabled first, so that the final assignment
                // below always starts from a known state.
                barItem.IsEnabled = true;
                // ToList makes a copy of the links so the lambda can set IsEnabled on each link a
                // user clicks, not only on the item itself.
                barItem.Links.ToList().ForEach(x => x.IsEnabled = true);
                bool enabledValue = true;
                switch (value)
                {
                    case LoggedAsType.Any:
                        enabledValue = true;
                        break;
                    case LoggedAsType.GrupoComercial:
                        enabledValue = (loggedAs == LoggedAsType.GrupoComercial);
                        break;
                    // Empresa also admits Sucursal logins. For example, a user logged as Sucursal
                    // gets true here, while a user logged as GrupoComercial gets false.
                    case LoggedAsType.Empresa:
                        enabledValue = (loggedAs == LoggedAsType.Empresa || loggedAs == LoggedAsType.Sucursal);
                        break;
                    case LoggedAsType.Sucursal:
                        enabledValue = (loggedAs == LoggedAsType.Sucursal);
                        break;
                    // A value without a case keeps enabledValue true, so the item stays enabled.
                    default:
                        break;
                }
                barItem.IsEnabled = enabledValue;
                barItem.Links.ToList().ForEach(x => x.IsEnabled = enabledValue);
            }
            catch (Exception ex)
            {
                // The item is passed along with the exception as context.
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion

        #region EnabledIfNot
        /// <summary>
        /// NotApplies is the default, and it is also the value that makes the callback below do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty EnabledIfNotProperty =
            DependencyProperty.RegisterAttached("EnabledIfNot", typeof(LoggedAsNotType), typeof(BarItem), new FrameworkPropertyMetadata(LoggedAsNotType.NotApplies, OnEnabledIfNotChanged));
        public static LoggedAsNotType GetEnabledIfNot(DependencyObject d)
        {
            return (LoggedAsNotType)d.GetValue(BarItemHelper.EnabledIfNotProperty);
        }
        public static void SetEnabledIfNot(DependencyObject d, object value)
        {
            if ((value != null) && !String.IsNullOrEmpty(value.ToString()))
            {
                object enumValue = Enum.Parse(typeof(LoggedAsNotType), value.ToString());
                d.SetValue(BarItemHelper.EnabledIfNotProperty, enumValue);
            }
        }
        private static void OnEnabledIfNotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {

                LoggedAsNotType value = (LoggedAsNotType)e.NewValue;
                // Returning here leaves IsEnabled exactly as it was; it is not reset to true.
                if (value == LoggedAsNotType.NotApplies) return;
                BarItem barItem = d as BarItem;
                IPrincipal principal = barItem.DataContext as IPrincipal;
                LoggedAsType loggedAs = principal.LoggedAs;
                barItem.IsEnabled = true;
                barItem.Links.ToList().ForEach(x => x.IsEnabled = true);
                bool enabledValue = true;
                // Each case enables the item only for the login types other than the named one.
                // For example, Sucursal gives true for Empresa or GrupoComercial and false for
                // Sucursal. Any other LoggedAs value leaves the item disabled in these cases.
                switch (value)
                {
                    case LoggedAsNotType.GrupoComercial:
                        enabledValue = (loggedAs == LoggedAsType.Empresa || loggedAs == LoggedAsType.Sucursal);
                        break;
                    case LoggedAsNotType.Empresa:
                        enabledValue = (loggedAs == LoggedAsType.GrupoComercial);
                        break;
                    case LoggedAsNotType.Sucursal:
                        enabledValue = (loggedAs == LoggedAsType.Empresa || loggedAs == LoggedAsType.GrupoComercial);
                        break;
                    default:
                        break;
                }
                barItem.IsEnabled = enabledValue;
                barItem.Links.ToList().ForEach(x => x.IsEnabled = enabledValue);
            }
            catch (Exception ex)
            {
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion

        #region HiddenIf
        /// <summary>
        /// Uses the same enum and the same NotApplies default as EnabledIfNot, but drives IsVisible
        /// instead of IsEnabled.
        /// </summary>
        public static readonly DependencyProperty HiddenIfProperty =
            DependencyProperty.RegisterAttached("HiddenIf", typeof(LoggedAsNotType), typeof(BarItem), new FrameworkPropertyMetadata(LoggedAsNotType.NotApplies, OnHiddenIfChanged));
        public static LoggedAsNotType GetHiddenIf(DependencyObject d)
        {
            return (LoggedAsNotType)d.GetValue(BarItemHelper.HiddenIfProperty);
        }
        public static void SetHiddenIf(DependencyObject d, object value)
        {
            if ((value != null) && !String.IsNullOrEmpty(value.ToString()))
            {
                object enumValue = Enum.Parse(typeof(LoggedAsNotType), value.ToString());
                d.SetValue(BarItemHelper.HiddenIfProperty, enumValue);
            }
        }
        private static void OnHiddenIfChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {
                LoggedAsNotType value = (LoggedAsNotType)e.NewValue;
                if (value == LoggedAsNotType.NotApplies) return;
                BarItem barItem = d as BarItem;
                IPrincipal principal = barItem.DataContext as IPrincipal;
                LoggedAsType loggedAs = principal.LoggedAs;
                // Visibility is reset to true before the rule is applied, just as the enable
                // callbacks reset IsEnabled.
                barItem.IsVisible = true;
                barItem.Links.ToList().ForEach(x => x.IsVisible = true);
                bool visibleValue = true;
                // Hides the item only for an exact match. For example, HiddenIf=Empresa hides it
                // from an Empresa login but keeps it shown for a Sucursal login.
                switch (value)
                {
                    case LoggedAsNotType.GrupoComercial:
                        visibleValue = !(loggedAs == LoggedAsType.GrupoComercial);
                        break;
                    case LoggedAsNotType.Empresa:
                        visibleValue = !(loggedAs == LoggedAsType.Empresa);
                        break;
                    case LoggedAsNotType.Sucursal:
                        visibleValue = !(loggedAs == LoggedAsType.Sucursal);
                        break;
                    default:
                        break;
                }
                barItem.IsVisible = visibleValue;
                barItem.Links.ToList().ForEach(x => x.IsVisible = visibleValue);
            }
            catch (Exception ex)
            {
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion

        #region HiddenIfNot
        /// <summary>
        /// With this property, the item is shown only for the named login type, mirroring the
        /// mapping that EnabledIf uses for enabling.
        /// </summary>
        public static readonly DependencyProperty HiddenIfNotProperty =
            DependencyProperty.RegisterAttached("HiddenIfNot", typeof(LoggedAsNotType), typeof(BarItem), new FrameworkPropertyMetadata(LoggedAsNotType.NotApplies, OnHiddenIfNotChanged));
        public static LoggedAsNotType GetHiddenIfNot(DependencyObject d)
        {
            return (LoggedAsNotType)d.GetValue(BarItemHelper.HiddenIfNotProperty);
        }
        public static void SetHiddenIfNot(DependencyObject d, object value)
        {
            if ((value != null) && !String.IsNullOrEmpty(value.ToString()))
            {
                object enumValue = Enum.Parse(typeof(LoggedAsNotType), value.ToString());
                d.SetValue(BarItemHelper.HiddenIfNotProperty, enumValue);
            }
        }
        private static void OnHiddenIfNotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {
                LoggedAsNotType value = (LoggedAsNotType)e.NewValue;
                if (value == LoggedAsNotType.NotApplies) return;
                BarItem barItem = d as BarItem;
                IPrincipal principal = barItem.DataContext as IPrincipal;
                LoggedAsType loggedAs = principal.LoggedAs;
                barItem.IsVisible = true;
                barItem.Links.ToList().ForEach(x => x.IsVisible = true);
                bool visibleValue = true;
                // Empresa shows the item to Empresa and Sucursal logins. GrupoComercial and
                // Sucursal each show it only to that exact type. For example, HiddenIfNot=Sucursal
                // hides the item from an Empresa login.
                switch (value)
                {
                    case LoggedAsNotType.GrupoComercial:
                        visibleValue = (loggedAs == LoggedAsType.GrupoComercial);
                        break;

                    case LoggedAsNotType.Empresa:
                        visibleValue = (loggedAs == LoggedAsType.Empresa || loggedAs == LoggedAsType.Sucursal);
                        break;
                        
                    case LoggedAsNotType.Sucursal:
                        visibleValue = (loggedAs == LoggedAsType.Sucursal);
                        break;
                    
                    default:
                        break;
                }
                barItem.IsVisible = visibleValue;
                barItem.Links.ToList().ForEach(x => x.IsVisible = visibleValue);
            }
            catch (Exception ex)
            {
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion

        #region OnlyForTesting
        /// <summary>
        /// A plain bool with a typed setter, so unlike the enum properties no string parsing takes
        /// place.
        /// </summary>
        public static readonly DependencyProperty OnlyForTestingProperty =
            DependencyProperty.RegisterAttached("OnlyForTesting", typeof(Boolean), typeof(BarItem), new FrameworkPropertyMetadata(false, OnOnlyForTestingChanged));
        public static bool GetOnlyForTesting(DependencyObject d)
        {
            return (bool)d.GetValue(BarItemHelper.OnlyForTestingProperty);
        }
        public static void SetOnlyForTesting(DependencyObject d, bool value)
        {
            d.SetValue(BarItemHelper.OnlyForTestingProperty, value);
        }
        private static void OnOnlyForTestingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {
                // No DataContext is needed here; only the machine checks in ApplicationHelper are
                // consulted.
                bool value = (bool)e.NewValue;
                BarItem barItem = d as BarItem;
                // The item is visible when the flag is false, or when the PC is a development or
                // testing PC. For example, true on an ordinary PC gives (false || false) || false,
                // so the item is hidden.
                bool visibleValue = (!value || ApplicationHelper.EsPCDesarrollo()) || ApplicationHelper.EsPCTesting();
                barItem.IsVisible = visibleValue;
                barItem.Links.ToList().ForEach(x => x.IsVisible = visibleValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, d);
            }
        }
        #endregion

        /// <summary>
        /// Holds a string with an empty-string default and is registered the same way as the other
        /// properties.
        /// </summary>
        public static readonly DependencyProperty PermisosRequeridosProperty =
            DependencyProperty.RegisterAttached("PermisosRequeridos", typeof(string), typeof(BarItem), new FrameworkPropertyMetadata("", OnPermisosRequeridosChanged));
        public static string GetPermisosRequeridos(DependencyObject d)
        {
            return (string)d.GetValue(BarItemHelper.PermisosRequeridosProperty);
        }
        public static void SetPermisosRequeridos(DependencyObject d, string value)
        {
            d.SetValue(BarItemHelper.PermisosRequeridosProperty, value);
        }
        private static void OnPermisosRequeridosChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            try
            {
                string value = (string)e.NewValue;
                BarItem barItem = d as BarItem;
            }
            catch (Exception ex)
            {
                MileLio.Commons.Utils.ExceptionHandler.HandleException(ex, d);
            }
        }
    }
}
