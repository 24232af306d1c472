// Stand-in for the DevExpress WPF suite: the look-up editor whose drop-down holds a grid.
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEdit : LookUpEditBase
    {
    }
}
