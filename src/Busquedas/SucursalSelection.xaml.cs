/*
 * Branch picker built on the generic selection window. GetFilteredItems queries the facade with
 * the Codigo and Nombre filters, ClearFilter empties both and tells the view, and
 * CreateDataFromEntity turns a branch into a row with its ID and name.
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
    /// Picks a branch (not deleted) by code and name.
    /// </summary>
    public partial class SucursalSelection : SingletonEntitySelectionWindow<Sucursal, SucursalSelection>
    {
        public string Codigo { get; set; }

        public string Nombre { get; set; }

        protected SucursalSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Cast<EntitySelectionData> needs every item the facade returns to derive from
            // EntitySelectionData, or it throws InvalidCastException.
            return Facade.GetSucursalesByFilters(Codigo, Nombre, null, false, _QueryHelper).Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            Codigo = null;
            Nombre = null;
            // Auto-properties raise no change notice of their own, so without these calls the
            // bound filter fields would keep showing the old text.
            RaisePropertyChanged(nameof(Codigo));
            RaisePropertyChanged(nameof(Nombre));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // entity must be a Sucursal: `as` yields null otherwise, and reading s.ID would then
            // throw.
            Sucursal s = entity as Sucursal;
            return new SucursalSelectionData { ID = s.ID, Nombre = s.Nombre };
        }
    }
}
