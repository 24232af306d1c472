// Stand-in for the DevExpress WPF suite: the editor base class, its events and the validation service.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public delegate void ValidateEventHandler(object sender, ValidationEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(RoutedEvent routedEvent, object oldValue, object newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public class EditValueChangingEventArgs : EditValueChangedEventArgs
    {
        public EditValueChangingEventArgs(RoutedEvent routedEvent, object oldValue, object newValue) : base(routedEvent, oldValue, newValue)
        {
        }

        /// <summary>Set by a handler to keep the old value.</summary>
        public bool IsCancel { get; set; }
    }

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(RoutedEvent routedEvent, object source, object value, CultureInfo culture) : base(routedEvent, source)
        {
            Value = value;
            Culture = culture;
            IsValid = true;
        }

        public object Value { get; }

        public CultureInfo Culture { get; }

        public bool IsValid { get; set; }

        public object ErrorContent { get; set; }

        public ErrorType ErrorType { get; set; }

        public void SetError(object errorContent)
        {
            SetError(errorContent, ErrorType.Critical);
        }

        public void SetError(object errorContent, ErrorType errorType)
        {
            IsValid = false;
            ErrorContent = errorContent;
            ErrorType = errorType;
        }
    }

    /// <summary>
    /// Base of the editors: the value lives in <see cref="EditValue"/>; every change raises
    /// <see cref="EditValueChanging"/> (which may cancel it), then <see cref="Validate"/> and
    /// <see cref="EditValueChanged"/>.
    /// </summary>
    public class BaseEdit : Control, IBaseEdit
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged, CoerceEditValue));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(BaseEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register(
            "HasValidationError", typeof(bool), typeof(BaseEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty DisplayTextConverterProperty = DependencyProperty.Register(
            "DisplayTextConverter", typeof(IValueConverter), typeof(BaseEdit), new PropertyMetadata(null, OnDisplayTextConverterChanged));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(BaseEdit));

        public static readonly RoutedEvent EditValueChangingEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanging", RoutingStrategy.Direct, typeof(EditValueChangingEventHandler), typeof(BaseEdit));

        public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent(
            "Validate", RoutingStrategy.Direct, typeof(ValidateEventHandler), typeof(BaseEdit));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// NullText and ShowBorder are plain properties in this stub, so bindings, styles and
        /// triggers cannot set them, unlike DevExpress, where they are dependency properties.
        /// </summary>
        public string NullText { get; set; }

        public bool HasValidationError
        {
            get { return (bool)GetValue(HasValidationErrorProperty); }
            private set { SetValue(HasValidationErrorProperty, value); }
        }

        /// <summary>Turns the value into the text shown for it.</summary>
        public IValueConverter DisplayTextConverter
        {
            get { return (IValueConverter)GetValue(DisplayTextConverterProperty); }
            set { SetValue(DisplayTextConverterProperty, value); }
        }

        public bool ShowBorder { get; set; } = true;

        public bool ValidateOnTextInput { get; set; } = true;

        /// <summary>The value as shown, or <see cref="NullText"/> when empty.</summary>
        public virtual string DisplayText
        {
            get
            {
                var value = EditValue;
                return value == null || (value is string s && s.Length == 0) ? NullText ?? string.Empty : FormatValue(value);
            }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public event EditValueChangingEventHandler EditValueChanging
        {
            add { AddHandler(EditValueChangingEvent, value); }
            remove { RemoveHandler(EditValueChangingEvent, value); }
        }

        public event ValidateEventHandler Validate
        {
            add { AddHandler(ValidateEvent, value); }
            remove { RemoveHandler(ValidateEvent, value); }
        }

        /// <summary>Runs the <see cref="Validate"/> handlers on the current value; true when it passes.</summary>
        public bool DoValidate()
        {
            var args = new ValidationEventArgs(ValidateEvent, this, EditValue, CultureInfo.CurrentCulture);
            RaiseEvent(args);
            HasValidationError = !args.IsValid;
            return args.IsValid;
        }

        public void ClearError()
        {
            HasValidationError = false;
        }

        /// <summary>Empties the editor.</summary>
        public void Clear()
        {
            EditValue = null;
        }

        protected virtual string FormatValue(object value)
        {
            if (DisplayTextConverter != null)
                value = DisplayTextConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Called after <see cref="EditValue"/> changed, before the event is raised.</summary>
        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            UpdateDisplay();
        }

        /// <summary>Brings what the editor shows in line with <see cref="EditValue"/>.</summary>
        protected virtual void UpdateDisplay()
        {
        }

        private static void OnDisplayTextConverterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseEdit)d).UpdateDisplay();
        }

        private static object CoerceEditValue(DependencyObject d, object baseValue)
        {
            var edit = (BaseEdit)d;
            var old = edit.EditValue;
            if (Equals(old, baseValue))
                return baseValue;
            var args = new EditValueChangingEventArgs(EditValueChangingEvent, old, baseValue);
            edit.RaiseEvent(args);
            return args.IsCancel ? old : baseValue;
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (BaseEdit)d;
            edit.OnEditValueChanged(e.OldValue, e.NewValue);
            edit.DoValidate();
            edit.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent, e.OldValue, e.NewValue));
        }
    }

    /// <summary>Marks a container whose editors' validation errors are gathered, and tells whether any has one.</summary>
    public static class ValidationService
    {
        public static readonly DependencyProperty IsValidationContainerProperty = DependencyProperty.RegisterAttached(
            "IsValidationContainer", typeof(bool), typeof(ValidationService), new PropertyMetadata(false));

        public static void SetIsValidationContainer(DependencyObject element, bool value)
        {
            element.SetValue(IsValidationContainerProperty, value);
        }

        /// <summary>True when an editor or a bound element inside <paramref name="element"/> holds a validation error.</summary>
        public static bool GetHasValidationError(DependencyObject element)
        {
            // This stub registers no HasValidationError attached property and reads no
            // IsValidationContainer flag, so nothing can bind to the result. Each call walks the
            // logical and then the visual children of any element it is given. DevExpress instead
            // keeps HasValidationError as an attached property on containers marked with
            // IsValidationContainer.
            if (element == null)
                return false;
            if (element is BaseEdit edit && edit.HasValidationError)
                return true;
            if (Validation.GetHasError(element))
                return true;
            foreach (var child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject d && GetHasValidationError(d))
                    return true;
            }
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                int count = VisualTreeHelper.GetChildrenCount(element);
                for (int i = 0; i < count; i++)
                {
                    if (GetHasValidationError(VisualTreeHelper.GetChild(element, i)))
                        return true;
                }
            }
            return false;
        }
    }
}
