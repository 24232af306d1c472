/*
 * Searches price lists through the facade with the code text and the inactive flag, and builds a
 * selection row from an entity through ListaPrecioSelectionData.
 */
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Picks a price list by a part of its code or name; the inactive ones only when asked.
    /// </summary>
    public partial class ListaPrecioSelection : SingletonEntitySelectionWindow<ListaPrecio, ListaPrecioSelection>
    {
        public string Codigo { get; set; }

        public bool IncluirInactivas { get; set; }

        protected ListaPrecioSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Codigo is the only text passed; the second filter slot stays null.
            return Facade.GetListasPreciosByFilters(Codigo, null, IncluirInactivas, _QueryHelper).Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            Codigo = null;
            // Reset to false, so after a clear the next search hides the inactive lists again.
            IncluirInactivas = false;
            RaisePropertyChanged(nameof(Codigo));
            RaisePropertyChanged(nameof(IncluirInactivas));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return new ListaPrecioSelectionData().CreateSelectionDataFromEntity(entity);
        }
    }
}
