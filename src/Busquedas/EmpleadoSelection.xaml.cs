/*
 * Searches employees by passing the four text fields straight to the facade query. When
 * SelectOnlyVendedorMayorista is set, the results are then narrowed to wholesale sellers in
 * memory. ClearFilter resets all five filter values, and CreateDataFromEntity copies an employee
 * into an EmpleadoSelectionData row.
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
    /// Picks an employee (active, not blacklisted) by number, document, name and surname.
    /// </summary>
    public partial class EmpleadoSelection : SingletonEntitySelectionWindow<Cliente, EmpleadoSelection>
    {
        public string NumeroEmpleado { get; set; }

        public string Documento { get; set; }

        public string Nombre { get; set; }

        public string Apellido { get; set; }

        /// <summary>
        /// Only wholesale sellers are found. Cleared with the filter, so each caller sets it after
        /// getting the window.
        /// </summary>
        public bool SelectOnlyVendedorMayorista { get; set; }

        protected EmpleadoSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // The seller condition is applied after the query. With the flag false every row
            // passes; with it true a row passes only if EsVendedorMayorista, so out of three
            // employees of whom one is a seller, only that one is listed.
            return Facade.GetEmpleadosByFilter(Documento, Nombre, Apellido, NumeroEmpleado, null, null, null, null, false, true, _QueryHelper)
                .Where(x => !SelectOnlyVendedorMayorista || x.EsVendedorMayorista)
                .Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            NumeroEmpleado = null;
            Documento = null;
            Nombre = null;
            Apellido = null;
            SelectOnlyVendedorMayorista = false;
            RaisePropertyChanged(nameof(NumeroEmpleado));
            RaisePropertyChanged(nameof(Documento));
            RaisePropertyChanged(nameof(Nombre));
            RaisePropertyChanged(nameof(Apellido));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // The entity is read as an Empleado; the row takes the four searched fields plus the
            // seller flag.
            Empleado e = entity as Empleado;
            return new EmpleadoSelectionData
            {
                ID = e.ID,
                Nombre = e.Nombre,
                Apellido = e.Apellido,
                DocumentoIdentidad = e.DocumentoIdentidad,
                NumeroEmpleado = e.NumeroEmpleado,
                EsVendedorMayorista = e.EsVendedorMayorista
            };
        }
    }
}
