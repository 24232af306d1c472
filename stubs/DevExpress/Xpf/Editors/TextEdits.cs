// Stand-in for the DevExpress WPF suite: the text editors (text, button, popup, date, spin, auto-suggest).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// Editors that keep their value in EditValue and show it as Text, converting between the two.
    /// Unlike the DevExpress editors, this stub draws no editor and opens no popup window.
    /// ButtonEdit and AutoSuggestEdit add nothing to the classes they derive from.
    /// </summary>
    public enum MaskType
    {
        None,
        RegEx,
        Numeric,
        DateTime,
    }

    /// <summary>
    /// An editor over a text: <see cref="Text"/> follows <see cref="BaseEdit.EditValue"/> (formatted), and text
    /// set on it becomes the value, converted to <see cref="EditValueType"/> (or the type of the value it replaces).
    /// </summary>
    public class TextEditBase : BaseEdit
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextEditBase),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        private bool _SyncingText;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Type EditValueType { get; set; }

        protected override void UpdateDisplay()
        {
            _SyncingText = true;
            try
            {
                Text = EditValue == null ? string.Empty : FormatEditText(EditValue);
            }
            finally
            {
                _SyncingText = false;
            }
        }

        /// <summary>The text that stands for <paramref name="value"/> in the box.</summary>
        protected virtual string FormatEditText(object value)
        {
            return FormatValue(value);
        }

        /// <summary>The value that <paramref name="text"/> stands for.</summary>
        protected virtual object ParseText(string text)
        {
            var type = EditValueType ?? (EditValue != null && !(EditValue is string) ? EditValue.GetType() : null);
            if (type == null)
                return text;
            if (string.IsNullOrEmpty(text))
                return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                return target.IsEnum ? Enum.Parse(target, text) : Convert.ChangeType(text, target, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return text;
            }
            catch (OverflowException)
            {
                return text;
            }
            catch (ArgumentException)
            {
                return text;
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEditBase)d;
            if (!edit._SyncingText)
                edit.EditValue = edit.ParseText((string)e.NewValue);
        }
    }

    public class TextEdit : TextEditBase
    {
        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(TextEdit), new PropertyMetadata(MaskType.None, OnMaskChanged));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(TextEdit), new PropertyMetadata(null, OnMaskChanged));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(TextEdit), new PropertyMetadata(false, OnMaskChanged));

        /// <summary>Raised by a spin (up/down) gesture on the editor.</summary>
        public static readonly RoutedEvent SpinEvent = EventManager.RegisterRoutedEvent(
            "Spin", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextEdit));

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public bool MaskUseAsDisplayFormat
        {
            get { return (bool)GetValue(MaskUseAsDisplayFormatProperty); }
            set { SetValue(MaskUseAsDisplayFormatProperty, value); }
        }

        public bool AcceptsReturn { get; set; }

        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;

        public bool SelectAllOnGotFocus { get; set; } = true;

        /// <summary>The length of the selected part of <see cref="TextEditBase.Text"/>.</summary>
        public int SelectionLength { get; set; }

        /// <summary>Selects the whole text.</summary>
        public void SelectAll()
        {
            SelectionLength = (Text ?? string.Empty).Length;
        }

        /// <summary>Selects length characters of the text from start.</summary>
        public void Select(int start, int length)
        {
            // The start argument is ignored and only the length is kept, unlike DevExpress, which
            // begins the selection at start.
            SelectionLength = length;
        }

        /// <summary>
        /// A mask never limits what can be typed here, unlike DevExpress, which rejects input that
        /// breaks the mask. The mask only shapes formatting and parsing when MaskType is Numeric or
        /// DateTime.
        /// </summary>
        protected override string FormatValue(object value)
        {
            if (MaskUseAsDisplayFormat && !string.IsNullOrEmpty(Mask) && value is IFormattable formattable
                && (MaskType == MaskType.Numeric || MaskType == MaskType.DateTime))
                return formattable.ToString(Mask, CultureInfo.CurrentCulture);
            return base.FormatValue(value);
        }

        protected override object ParseText(string text)
        {
            if (EditValueType == null && !string.IsNullOrEmpty(text))
            {
                if (MaskType == MaskType.Numeric && decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var number)
                    && (EditValue == null || EditValue is string))
                    return number;
                if (MaskType == MaskType.DateTime && DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date)
                    && (EditValue == null || EditValue is string))
                    return date;
            }
            return base.ParseText(text);
        }

        private static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextEdit)d).UpdateDisplay();
        }
    }

    public class ButtonEdit : TextEdit
    {
    }

    /// <summary>
    /// Adds nothing to TextEdit, unlike the DevExpress SpinEdit, which holds a decimal value. Typed
    /// text stays a string unless EditValueType or a non-string EditValue gives a type.
    /// </summary>
    public class SpinEdit : TextEdit
    {
    }

    /// <summary>
    /// An editor with a drop-down; <see cref="IsPopupOpen"/> says whether it is open. The stand-in builds no popup
    /// window, so <see cref="Popup"/> stays null and <see cref="PopupContentTemplate"/> is only kept.
    /// </summary>
    public class PopupBaseEdit : ButtonEdit
    {
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            "IsPopupOpen", typeof(bool), typeof(PopupBaseEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPopupOpenChanged));

        public static readonly DependencyProperty PopupContentTemplateProperty = DependencyProperty.Register(
            "PopupContentTemplate", typeof(ControlTemplate), typeof(PopupBaseEdit), new PropertyMetadata(null));

        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        public ControlTemplate PopupContentTemplate
        {
            get { return (ControlTemplate)GetValue(PopupContentTemplateProperty); }
            set { SetValue(PopupContentTemplateProperty, value); }
        }

        protected Popup Popup
        {
            get { return null; }
        }

        public void ShowPopup()
        {
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            ClosePopup(PopupCloseMode.Normal);
        }

        /// <summary>
        /// closeMode is ignored, so CancelPopup closes the popup exactly as ClosePopup does. In
        /// DevExpress, cancelling discards the changes made in the popup.
        /// </summary>
        public void ClosePopup(PopupCloseMode closeMode)
        {
            IsPopupOpen = false;
        }

        public void CancelPopup()
        {
            ClosePopup(PopupCloseMode.Cancel);
        }

        protected virtual void OnPopupOpened()
        {
        }

        /// <summary>Sees each key before the editor handles it; setting <see cref="RoutedEventArgs.Handled"/> stops it.</summary>
        protected virtual void BeforePreviewKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            BeforePreviewKeyDown(e);
            if (!e.Handled)
                base.OnPreviewKeyDown(e);
        }

        private static void OnIsPopupOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ((PopupBaseEdit)d).OnPopupOpened();
        }
    }

    public class DateEdit : PopupBaseEdit
    {
        public DateEdit()
        {
            EditValueType = typeof(DateTime);
        }
    }

    public class AutoSuggestEdit : PopupBaseEdit
    {
    }
}
