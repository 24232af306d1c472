/*
 * User picker built on the generic selection window. GetFilteredItems queries the facade with the
 * NombreUsuario and Nombre filters, ClearFilter empties both and tells the view, and
 * CreateDataFromEntity turns a user into a row with its ID and user name.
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
    /// Picks a user (only active ones) by user name and name.
    /// </summary>
    public partial class UsuarioSelection : SingletonEntitySelectionWindow<Usuario, UsuarioSelection>
    {
        public string NombreUsuario { get; set; }

        public string Nombre { get; set; }

        protected UsuarioSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Nombre is passed before NombreUsuario here, the reverse of the order the properties
            // are declared in, so a change to the facade signature must keep the two apart.
            return Facade.GetUsuariosByFilters(Nombre, NombreUsuario, null, null, true, _QueryHelper).Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            NombreUsuario = null;
            Nombre = null;
            // Auto-properties raise no change notice themselves; these calls make the bound fields
            // show the emptied filters.
            RaisePropertyChanged(nameof(NombreUsuario));
            RaisePropertyChanged(nameof(Nombre));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // entity must be a Usuario: `as` gives null otherwise, and u.ID would then throw.
            Usuario u = entity as Usuario;
            return new UsuarioSelectionData { ID = u.ID, NombreUsuario = u.NombreUsuario };
        }
    }
}
