// Stand-in for the DevExpress WPF suite: the editor settings a grid column keeps for its cells.
using System.Windows;

namespace DevExpress.Xpf.Editors.Settings
{
    public enum EditSettingsHorizontalAlignment
    {
        Default,
        Left,
        Right,
        Center,
        Stretch,
    }

    /// <summary>
    /// What a column's cell editors are made with. The stand-in builds no cell editors; the settings are kept
    /// for the callers that read them back.
    /// </summary>
    public class BaseEditSettings : FrameworkElement
    {
        public static readonly DependencyProperty DisplayFormatProperty = DependencyProperty.Register(
            "DisplayFormat", typeof(string), typeof(BaseEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
            "HorizontalContentAlignment", typeof(EditSettingsHorizontalAlignment), typeof(BaseEditSettings),
            new PropertyMetadata(EditSettingsHorizontalAlignment.Default));

        public string DisplayFormat
        {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }

        public EditSettingsHorizontalAlignment HorizontalContentAlignment
        {
            get { return (EditSettingsHorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>Applies the settings to a cell editor made from them; the stand-in makes no cell editors.</summary>
        protected virtual void AssignToEditCore(IBaseEdit edit)
        {
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(TextEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(TextEditSettings), new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            "MaskUseAsDisplayFormat", typeof(bool), typeof(TextEditSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty AllowNullInputProperty = DependencyProperty.Register(
            "AllowNullInput", typeof(bool), typeof(TextEditSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty NullValueProperty = DependencyProperty.Register(
            "NullValue", typeof(object), typeof(TextEditSettings), new PropertyMetadata(null));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        public bool MaskUseAsDisplayFormat
        {
            get { return (bool)GetValue(MaskUseAsDisplayFormatProperty); }
            set { SetValue(MaskUseAsDisplayFormatProperty, value); }
        }

        public bool AllowNullInput
        {
            get { return (bool)GetValue(AllowNullInputProperty); }
            set { SetValue(AllowNullInputProperty, value); }
        }

        public object NullValue
        {
            get { return GetValue(NullValueProperty); }
            set { SetValue(NullValueProperty, value); }
        }

    }

    public class DateEditSettings : TextEditSettings
    {
    }

    public class ComboBoxEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

    }

    public class CheckEditSettings : BaseEditSettings
    {
    }

    public class ImageEditSettings : BaseEditSettings
    {
    }
}
