/*
 * Edits the dispatcher, observation and pickup branch of a web order and saves it through
 * Facade.SaveOrdenWeb. The constructor takes the invoice from the search row, loads the
 * non-deleted branches and the order's lines, and then selects the order by id. The base form then
 * calls RetrieveSelectedEntity followed by OnActualSetted, which copies the pickup branch into
 * IDSucursalRetiro. SaveEntity maps that id back to a branch entity before saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.OMS.OMSManual
{
    /// <summary>
    /// Edit form of a web order: its dispatcher, observation and pickup branch; the order's data,
    /// its invoice and its lines are shown as they are.
    /// </summary>
    public partial class OrdenWebEdit : EntityEditForm<OrdenWeb>
    {
        /// <summary>
        /// The pickup branch is edited as an id so the selector binds to it. It is turned back into
        /// a Sucursal only on save.
        /// </summary>
        private long? _IDSucursalRetiro;

        /// <summary>The row of the order search, with its invoice already attached.</summary>
        public OrdenWebEdit(IIPointApp app, OrdenWebSelectionData ordenWeb)
            : base(app)
        {
            // The invoice comes from the search row as given and is not read again.
            Factura = ordenWeb.Factura;
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper).Where(x => !x.Borrado).OrderBy(x => x.Nombre).ToList();
            Lineas = Facade.GetOrdenWebLineas(new EntityID<OrdenWeb>(ordenWeb.IDOrdenWeb), _QueryHelper);
            InitializeComponent();
            Titulo = "Orden Web " + ordenWeb.IDOrdenWeb;
            // Select must come after InitializeComponent, because loading the entity fills the
            // bound controls.
            Select<OrdenWeb>(ordenWeb.IDOrdenWeb, null);
        }

        public FacturaSelectionData Factura { get; }

        public List<Sucursal> Sucursales { get; }

        public List<OrdenWebLineaSelectionData> Lineas { get; }

        public long? IDSucursalRetiro
        {
            get { return _IDSucursalRetiro; }
            set
            {
                _IDSucursalRetiro = value;
                RaisePropertyChanged(nameof(IDSucursalRetiro));
            }
        }

        public override FrameworkElement ContentTitleElement { get { return ContentTitle; } }

        protected override OrdenWeb RetrieveSelectedEntity(long id)
        {
            return Facade.GetObjectByID<OrdenWeb>(id, _QueryHelper);
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            // Both a missing order and an order without a pickup branch leave the id null.
            IDSucursalRetiro = Actual?.PickupBranch?.ID;
            base.OnActualSetted(wait);
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // The id is resolved against Sucursales, which holds only non-deleted branches. An id
            // that is not found, like a null id, saves no pickup branch.
            Actual.PickupBranch = IDSucursalRetiro.HasValue ? Sucursales.FirstOrDefault(x => x.ID == IDSucursalRetiro.Value) : null;
            Facade.SaveOrdenWeb(Actual, _QueryHelper);
        }

        protected override Button DeleteButton
        {
            // Returning no button leaves the form without a delete action.
            get { return null; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            // The dispatcher box is the control given focus.
            get { return new List<FrameworkElement> { txtDespachante }; }
        }
    }
}
