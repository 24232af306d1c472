/*
 * Backs a selection window for Temporada entities. A search asks the facade for seasons with a
 * null filter and shows them as selection rows. A single entity becomes a row holding its Codigo
 * and Nombre.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Interaction logic for TemporadaSelection.xaml
    /// </summary>
    public partial class TemporadaSelection : SingletonEntitySelectionWindow<Temporada, TemporadaSelection>
    {
        public string Falla { get; set; }
        
        protected TemporadaSelection(IIPointApp app, SelectionType mode) : base(app, mode)
        { InitializeComponent(); }
        /// <summary>
        /// The parameterless constructor passes a null app and SelectionType.None, so
        /// InitializeComponent still runs through the main constructor.
        /// </summary>
        public TemporadaSelection() : this(null, SelectionType.None) { }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        { return Facade.GetTemporadasByFilters(null).Cast<EntitySelectionData>().ToList(); }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // Expects a Temporada; any other entity type leaves entit null, and the reads below
            // then throw.
            var entit = (entity as Temporada);
            return new TemporadaSelectionData()
            {
                Codigo = entit.Codigo,
                Nombre = entit.Nombre
            };
        }
    }
}
