using System.Windows.Controls;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        /// <summary>
        /// Blocks and their Loaded-started storyboard are all declared in XAML.
        /// </summary>
        public LoadingAnimation()
        {
            this.InitializeComponent();
        }
    }
}
