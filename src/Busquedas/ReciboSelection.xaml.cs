/*
 * Searches receipts of the kind set by SetTipoCompraVenta, filtered by register session, dates and
 * the voided flag. SetArqueo stores a session and searches at once. ClearFilter drops the session
 * and the dates but keeps the kind, which only SetTipoCompraVenta changes.
 */
using System;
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
    /// The receipts of sales or, with RECIBOSCOMPRA, of purchases, by date; those of a register
    /// session when one is set (SetArqueo, which shows them at once).
    /// </summary>
    public partial class ReciboSelection : SingletonEntitySelectionWindow<Recibo, ReciboSelection>
    {
        /// <summary>
        /// Sales until SetTipoCompraVenta passes another kind.
        /// </summary>
        private TipoCompraVenta _tipoCompraVenta = TipoCompraVenta.RECIBOSVENTA;

        /// <summary>
        /// Set only through SetArqueo and cleared by ClearFilter; when it is null, no session is
        /// passed to the query.
        /// </summary>
        public EntityID<ArqueoCaja> Arqueo { get; private set; }

        public DateTime? FechaDesde { get; set; }

        public DateTime? FechaHasta { get; set; }

        public bool IncluirAnulados { get; set; }

        protected ReciboSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        /// <summary>
        /// Rows of the other kind are cleared when the kind changes.
        /// </summary>
        public void SetTipoCompraVenta(TipoCompraVenta tipo)
        {
            if (_tipoCompraVenta != tipo)
                ClearFilteredItems();
            _tipoCompraVenta = tipo;
        }

        public void SetArqueo(EntityID<ArqueoCaja> arqueo)
        {
            // Stored before the search, since GetFilteredItems reads it.
            Arqueo = arqueo;
            ExecuteSearch(null, false);
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Only RECIBOSCOMPRA searches purchases; RECIBOSVENTA and any other value search
            // sales.
            return Facade.GetRecibosByFilter(_tipoCompraVenta == TipoCompraVenta.RECIBOSCOMPRA, Arqueo, FechaDesde, FechaHasta, IncluirAnulados, _QueryHelper)
                .Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            Arqueo = null;
            FechaDesde = null;
            FechaHasta = null;
            IncluirAnulados = false;
            RaisePropertyChanged(nameof(FechaDesde));
            RaisePropertyChanged(nameof(FechaHasta));
            RaisePropertyChanged(nameof(IncluirAnulados));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // The row is built from the ID alone, without a query.
            return new ReciboSelectionData { ID = entity.ID };
        }
    }
}
