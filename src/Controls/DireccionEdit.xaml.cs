using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>The fields of an address (Direccion), the control's DataContext.</summary>
    public partial class DireccionEdit : UserControl
    {
        public DireccionEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes into the address what the fields hold, the one still being typed in included
        /// (a field's edit otherwise reaches the address only when it loses the focus).
        /// </summary>
        public void SaveNewLocationData()
        {
            UIHelper.IterateFrameworkElementsInVisual(this, campo =>
            {
                BindingOperations.GetBindingExpression(campo, BaseEdit.EditValueProperty)?.UpdateSource();
                return false;
            });
        }
    }
}
