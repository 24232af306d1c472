/*
 * Purchase invoice picker filtered by supplier text and a date range. Built with a register
 * session, it keeps that session and searches at once in its constructor. Built through the
 * protected constructor, the session stays null and nothing is searched until asked.
 * GetFilteredItems passes the three filters and the session to the facade, and ClearFilter empties
 * the filters but keeps the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Compras
{
    /// <summary>
    /// Picks a purchase invoice by supplier and date. Built for a register session, it shows the
    /// purchases of that session (and searches them at once).
    /// </summary>
    public partial class FacturaCompraSelection : SingletonEntitySelectionWindow<Factura, FacturaCompraSelection>
    {
        /// <summary>
        /// readonly and set only by the public constructor, so every later search, with cleared
        /// filters or not, stays within the same session.
        /// </summary>
        private readonly EntityID<ArqueoCaja> _arqueo;

        public string Proveedor { get; set; }

        public DateTime? FechaDesde { get; set; }

        public DateTime? FechaHasta { get; set; }

        protected FacturaCompraSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public FacturaCompraSelection(IIPointApp app, SelectionType mode, EntityID<ArqueoCaja> arqueo)
            : this(app, mode)
        {
            _arqueo = arqueo;
            // Runs after _arqueo is set, so a search that reads it finds the session. The three
            // filters are still null at this point.
            ExecuteSearch(null, false);
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            return Facade.GetFacturasCompraByFilter(Proveedor, FechaDesde, FechaHasta, _arqueo, _QueryHelper).Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            Proveedor = null;
            FechaDesde = null;
            FechaHasta = null;
            RaisePropertyChanged(nameof(Proveedor));
            RaisePropertyChanged(nameof(FechaDesde));
            RaisePropertyChanged(nameof(FechaHasta));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return new FacturaCompraSelectionData { ID = entity.ID };
        }
    }
}
