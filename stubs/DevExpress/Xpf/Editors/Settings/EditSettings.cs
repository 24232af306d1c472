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
        public string DisplayFormat { get; set; }

        public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; } = EditSettingsHorizontalAlignment.Default;

        /// <summary>Applies the settings to a cell editor made from them; the stand-in makes no cell editors.</summary>
        protected virtual void AssignToEditCore(IBaseEdit edit)
        {
        }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public string Mask { get; set; }

        public MaskType MaskType { get; set; } = MaskType.None;

        public bool MaskUseAsDisplayFormat { get; set; }

        public bool AllowNullInput { get; set; }

        public object NullValue { get; set; }
    }

    public class DateEditSettings : TextEditSettings
    {
    }

    public class ComboBoxEditSettings : TextEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }
    }

    public class CheckEditSettings : BaseEditSettings
    {
    }

    public class ImageEditSettings : BaseEditSettings
    {
    }
}
