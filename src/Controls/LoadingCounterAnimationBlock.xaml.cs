/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Interaction logic for LoadingAnimationBlock.xaml
    /// </summary>
    public partial class LoadingAnimationBlock : UserControl
    {
        public LoadingAnimationBlock()
        {
            this.InitializeComponent();
        }
    }
}
