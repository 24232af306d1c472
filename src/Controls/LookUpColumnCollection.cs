/*
 * A plain list of grid columns that the lookup editor adds to its dropdown grid.
 */
namespace MileLio.Commons.UI.Controls
{
    using System.Collections.Generic;
    using DevExpress.Xpf.Grid;

    public class LookUpColumnCollection: List<GridColumn>
    {
        public LookUpColumnCollection() : base()
        {}
    }
}
