using System.Windows.Input;
using DevExpress.Xpf.Editors;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// A combo whose value may be left empty: Delete or Backspace clears it, and while it is empty
    /// it shows "(Todos)", since an empty filter value filters nothing out.
    /// </summary>
    public class NullComboBoxEditAdapter : ComboBoxEdit
    {
        public NullComboBoxEditAdapter()
        {
            NullText = "(Todos)";
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                EditValue = null;
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
