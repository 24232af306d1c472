/*
 * Backs a selection window for FallaMercaderia entities. A search asks the facade for fallas
 * matching the Falla filter text and shows the results as selection rows. A single entity becomes
 * a row holding its Falla and its TipoFalla's name.
 */
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for FallaSelection.xaml
    /// </summary>
    public partial class FallaSelection : SingletonEntitySelectionWindow<FallaMercaderia, FallaSelection>
    {
        public string Falla { get; set; }
        
        protected FallaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        { InitializeComponent(); }
        /// <summary>
        /// The parameterless constructor passes a null app and SelectionType.None to the main
        /// constructor, so it still runs InitializeComponent.
        /// </summary>
        public FallaSelection() : this(null, SelectionType.None) { }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        { return Facade.GetFallasByFilters(Falla).Cast<EntitySelectionData>().ToList(); }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // Expects a FallaMercaderia with TipoFalla loaded. Any other entity type, or a null
            // TipoFalla, makes the property reads below throw.
            var entit = (entity as FallaMercaderia);
            return new FallaMercaderiaSelectionData()
            {
                Falla = entit.Falla,
                Tipo = entit.TipoFalla.Nombre
            };
        }
    }
}
