/*
 * A DevExpress ComboBoxEdit that formats both its dropdown items and its edit text through one
 * value converter.
 */
using DevExpress.Xpf.Editors;
using MileLio.Commons.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Interaction logic for ComboBoxEditEnum.xaml
    /// </summary>
    public partial class ComboBoxEditEnum : ComboBoxEdit
    {
        public ComboBoxEditEnum()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Read only in the Loaded handler, so it must be set before that handler runs; later
        /// changes are not picked up.
        /// </summary>
        public IValueConverter DisplayConverter { get; set; }

        private void ComboBoxEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Builds the item template in code: a TextBlock whose Text binds to the item
                // itself (path ".") through DisplayConverter.
                Binding b = new Binding();
                b.Path = new PropertyPath(".");
                b.Converter = DisplayConverter;

                FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
                textBlock.SetBinding(TextBlock.TextProperty, b);

                DataTemplate dt = new DataTemplate();
                dt.VisualTree = textBlock;

                this.ItemTemplate = dt;
                // Uses the same converter for the edit box text, so the selected value reads the
                // same as its entry in the list.
                this.DisplayTextConverter = DisplayConverter;
            }
            catch (Exception ex)
            {
                // Errors go to ExceptionHandler rather than propagating out of the event handler.
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
