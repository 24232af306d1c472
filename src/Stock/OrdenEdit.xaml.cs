/*
 * Shows one purchase order without editing it. The order is loaded by id with the data its lines
 * read, and OnActualSetted turns each of its SKUs into an OrdenLinea that the view binds through
 * Lineas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Shows a purchase order: its supplier, receiving branch and date, and each line with its
    /// units, price, the units already delivered and those pending. Nothing is edited here.
    /// </summary>
    public partial class OrdenEdit : EntityEditForm<Orden>
    {
        public List<OrdenLinea> Lineas { get; private set; }

        public OrdenEdit(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            Titulo = Labels.OrdenEdit_Title;
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override Orden RetrieveSelectedEntity(long id)
        {
            // Each expression names, by path, related data the lines read: the SKUs' internal code
            // and SKU, and the SKUs of each partial delivery.
            return Facade.GetObjectByID<Orden>(id, _QueryHelper, false,
                x => x.SKUs[0].SKUEmpresa.CodigoInterno,
                x => x.SKUs[0].SKUEmpresa.SKU,
                x => x.EntregasParciales[0].SKUs);
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            // With no order or no SKU collection, Lineas becomes an empty list rather than null,
            // so the binding always gets a list.
            Lineas = Actual == null || Actual.SKUs == null
                ? new List<OrdenLinea>()
                : Actual.SKUs.Select(x => new OrdenLinea(x, Actual, true, false)).ToList();
            // Lineas is an auto-property with no change notice of its own, so the view is told
            // here after every rebuild.
            RaisePropertyChanged(nameof(Lineas));
            // The base step runs only when there is an order.
            if (Actual != null)
                base.OnActualSetted(wait);
        }

        protected override Button DeleteButton
        {
            get { return null; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return null; }
        }
    }
}
