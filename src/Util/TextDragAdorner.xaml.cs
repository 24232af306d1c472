/*
 * Drag adorner that shows a line of text. The constructor sets font defaults. The Loaded handler
 * copies those defaults onto the content element and then either binds its text to TextContentPath
 * or assigns TextContent as literal text. StateChangedHandler changes the border stroke and the
 * indicator icon, taken from application resources, to match the new DropState.
 */
using System;
using System.Windows;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Interaction logic for TextDragAdorner.xaml
    /// </summary>
    public partial class TextDragAdorner : DragDropAdornerBase
    {
        #region ctor
        public TextDragAdorner()
        {
            // These font settings are plain CLR properties, not dependency properties, and are
            // copied to the content element only in DragDropAdornerBase_Loaded.
            this.ContentFontFamily = new System.Windows.Media.FontFamily("Myriad Pro");
            this.ContentFontSize = 12.0;
            this.ContentFontStyle = System.Windows.FontStyles.Normal;
            this.ContentFontWeight = System.Windows.FontWeights.Normal;
            this.ContentForeground = System.Windows.Media.Brushes.White;

            // The defaults are assigned before InitializeComponent, so any of these properties set
            // in the markup overrides them.
            InitializeComponent();
        }
        #endregion

        public override void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                TextDragAdorner _this = (TextDragAdorner)d;

                // Only CanDrop and CannotDrop change the visuals; any other state leaves the
                // previous stroke and icon in place.
                switch ((DropState)e.NewValue)
                {
                    case DropState.CanDrop:
                        // A missing resource key, or a resource of another type, gives null here
                        // and leaves the border with no stroke.
                        _this.back.Stroke = Application.Current.Resources["canDropBrush"] as System.Windows.Media.SolidColorBrush;
                        _this.indicator.Source = Application.Current.Resources["dropIcon"] as System.Windows.Media.DrawingImage;
                        break;
                    case DropState.CannotDrop:
                        _this.back.Stroke = Application.Current.Resources["solidRed"] as System.Windows.Media.SolidColorBrush;
                        _this.indicator.Source = Application.Current.Resources["noDropIcon"] as System.Windows.Media.DrawingImage;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, d);
            }
        }

        #region DependenceProperty

        #region TextContentPath
        /// <summary>
        /// When this is not blank, it is used as a binding path for the content text against the
        /// content's data context, and it takes precedence over TextContent.
        /// </summary>
        public static readonly DependencyProperty TextContentPathProperty =
            DependencyProperty.Register("TextContentPath", typeof(string), typeof(DragDropAdornerBase),
            new FrameworkPropertyMetadata(string.Empty, OnTextContentPathChanged));

        public string TextContentPath
        {
            get { return (string)GetValue(TextContentPathProperty); }
            set { SetValue(TextContentPathProperty, value); }
        }

        private static void OnTextContentPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        #endregion

        #region TextContent
        /// <summary>
        /// Literal text that is shown only when TextContentPath is null or whitespace.
        /// </summary>
        public static readonly DependencyProperty TextContentProperty =
            DependencyProperty.Register("TextContent", typeof(string), typeof(DragDropAdornerBase),
            new FrameworkPropertyMetadata(string.Empty, OnTextContentChanged));

        public string TextContent
        {
            get { return (string)GetValue(TextContentProperty); }
            set { SetValue(TextContentProperty, value); }
        }

        private static void OnTextContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        #endregion

        #region ContentFontFamily
        public System.Windows.Media.FontFamily ContentFontFamily
        {
            set; get;
        }
        #endregion

        #region ContentFontStyle
        public System.Windows.FontStyle ContentFontStyle
        {
            set; get;
        }
        #endregion

        #region ContentFontWeight
        public System.Windows.FontWeight ContentFontWeight
        {
            set; get;
        }
        #endregion

        #region ContentForeground
        public System.Windows.Media.Brush ContentForeground
        {
            set; get;
        }
        #endregion

        #region ContentFontSize
        public double ContentFontSize
        {
            set; get;
        }
        #endregion

        #endregion

        private void DragDropAdornerBase_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                content.FontFamily = this.ContentFontFamily;
                content.FontStyle = this.ContentFontStyle;
                content.FontWeight = this.ContentFontWeight;
                content.Foreground = this.ContentForeground;
                content.FontSize = this.ContentFontSize;
                // For example, a TextContentPath of "Name" binds Text to the Name property of the
                // content's DataContext and ignores TextContent, while "" or " " falls back to the
                // literal text.
                if (!StringUtils.IsNullOrWhiteSpace(this.TextContentPath))
                    content.SetBinding(System.Windows.Controls.TextBlock.TextProperty, this.TextContentPath);
                else
                    content.Text = this.TextContent;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
