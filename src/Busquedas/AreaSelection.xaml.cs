/*
 * Supplies an area-picking window that filters areas by code and name and turns each chosen Area
 * into selection data carrying those two values.
 */
using System.Collections.Generic;
using MileLio.Commons.UI.Interfaces;
using MileLio.Entities;
using System.Windows.Controls;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using System.Linq;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for AreaSelection.xaml
    /// </summary>
    public partial class AreaSelection : SingletonEntitySelectionWindow<Area, AreaSelection>
    {
        /// <summary>
        /// Filter text that is passed with Codigo to the facade query each time items are filtered.
        /// </summary>
        public string Nombre { get; set; }

        public string Codigo { get; set; }

        protected AreaSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Cast checks each element's type, so every returned item must be EntitySelectionData
            // or the call throws.
            return Facade.GetAreasByFilters(Codigo, Nombre).Cast<EntitySelectionData>().ToList();
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // The entity must be an Area, since the as cast yields null for any other type.
            Area a = entity as Area;
            return new AreaSelectionData() { Codigo = a.Codigo, Nombre = a.Nombre };
        }
    }
}
