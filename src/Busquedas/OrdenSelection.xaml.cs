/*
 * Searches purchase orders by a number range and the open-only flag. It builds the row for a
 * single entity by running the same search narrowed to that entity.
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
    /// Picks a purchase order by its number (between two), only the open ones (with units still
    /// to receive) when asked.
    /// </summary>
    public partial class OrdenSelection : SingletonEntitySelectionWindow<Orden, OrdenSelection>
    {
        public long? OrdenDesde { get; set; }

        public long? OrdenHasta { get; set; }

        public bool MostrarAbiertas { get; set; }

        protected OrdenSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Both bounds go to the facade as they are, whether set or null.
            return Facade.GetOrdenesByFilter(OrdenDesde, OrdenHasta, null, MostrarAbiertas, _QueryHelper).Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            OrdenDesde = null;
            OrdenHasta = null;
            MostrarAbiertas = false;
            RaisePropertyChanged(nameof(OrdenDesde));
            RaisePropertyChanged(nameof(OrdenHasta));
            RaisePropertyChanged(nameof(MostrarAbiertas));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // The entity's ID is passed as both bounds with the open-only flag off, so an order
            // that is fully received is still found; when nothing matches, FirstOrDefault gives
            // null.
            return Facade.GetOrdenesByFilter(entity.ID, entity.ID, null, false, _QueryHelper).FirstOrDefault();
        }
    }
}
