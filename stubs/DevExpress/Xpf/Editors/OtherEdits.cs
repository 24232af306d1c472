// Stand-in for the DevExpress WPF suite: check, toggle, list box and progress editors.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    /// <summary>The editor side that edit settings are applied to.</summary>
    public interface IBaseEdit
    {
        object EditValue { get; set; }
    }

    /// <summary>A check box: <see cref="IsChecked"/> and <see cref="BaseEdit.EditValue"/> hold the same value.</summary>
    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool?), typeof(CheckEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(CheckEdit), new PropertyMetadata(null));

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckEdit));

        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckEdit));

        public CheckEdit()
        {
            EditValue = false;
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsThreeState { get; set; }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        protected override void UpdateDisplay()
        {
            var value = EditValue as bool?;
            if (EditValue == null && !IsThreeState)
                value = false;
            if (IsChecked != value)
                IsChecked = value;
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (CheckEdit)d;
            var value = (bool?)e.NewValue;
            if (!Equals(edit.EditValue, value))
                edit.EditValue = value;
            if (value == true)
                edit.RaiseEvent(new RoutedEventArgs(CheckedEvent, edit));
            else if (value == false)
                edit.RaiseEvent(new RoutedEventArgs(UncheckedEvent, edit));
        }
    }

    public class ToggleSwitch : CheckEdit
    {
    }

    /// <summary>A list box; <see cref="DisplayMember"/> names the shown member of each item.</summary>
    public class ListBoxEdit : ListBox
    {
        /// <summary>
        /// ListBoxEdit derives from the WPF ListBox in this stub, not from BaseEdit as in
        /// DevExpress. It therefore has no EditValue, no validation and no edit value events.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(ListBoxEdit), new PropertyMetadata(null, OnDisplayMemberChanged));

        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(
            "StyleSettings", typeof(BaseEditStyleSettings), typeof(ListBoxEdit), new PropertyMetadata(null));

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public BaseEditStyleSettings StyleSettings
        {
            get { return (BaseEditStyleSettings)GetValue(StyleSettingsProperty); }
            set { SetValue(StyleSettingsProperty, value); }
        }

        private static void OnDisplayMemberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ListBoxEdit)d).DisplayMemberPath = (string)e.NewValue;
        }
    }

    /// <summary>A progress bar; <see cref="Value"/> and <see cref="BaseEdit.EditValue"/> hold the same number.</summary>
    public class ProgressBarEdit : BaseEdit
    {
        /// <summary>
        /// Minimum and Maximum are plain properties here, unlike the dependency properties of
        /// DevExpress. Value clamps only when it is set, not when the range changes.
        /// </summary>
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 100d;

        public double Value
        {
            get { return EditValue == null ? Minimum : System.Convert.ToDouble(EditValue); }
            set { EditValue = System.Math.Max(Minimum, System.Math.Min(Maximum, value)); }
        }
    }
}
