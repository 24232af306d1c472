using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
            foreach (BaseEdit campo in Campos(this))
                BindingOperations.GetBindingExpression(campo, BaseEdit.EditValueProperty)?.UpdateSource();
        }

        private static IEnumerable<BaseEdit> Campos(DependencyObject padre)
        {
            foreach (var hijo in LogicalTreeHelper.GetChildren(padre).OfType<DependencyObject>())
            {
                if (hijo is BaseEdit campo)
                    yield return campo;
                foreach (var nieto in Campos(hijo))
                    yield return nieto;
            }
        }
    }
}
