/*
 * Searches customers of the kind held in TipoCliente and turns each found row or entity into the
 * selection row of that kind. GetFilteredItems runs one facade query per searchable field with the
 * trimmed text, joins the results and drops repeated IDs. SetNombre* and SetTipoCliente let
 * callers preset the text and kind before a search. Changing the kind through TipoCliente empties
 * the listed rows, so rows of one kind never stay under another.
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
    /// Picks a customer of one kind: retail, wholesale or employee. The text filter matches any of
    /// the fields the kind is searched by (name, surname, document, code, company name, tax
    /// number); only active customers that are not blacklisted are found.
    /// </summary>
    public partial class ClienteSelection : SingletonEntitySelectionWindow<Cliente, ClienteSelection>
    {
        public enum TipoClienteFiltro
        {
            RETAIL,
            MAYORISTA,
            EMPLEADO
        }

        /// <summary>
        /// Starts as RETAIL, the first enum value, until a caller or the user changes it.
        /// </summary>
        private TipoClienteFiltro _tipoCliente;

        public TipoClienteFiltro TipoCliente
        {
            get { return _tipoCliente; }
            set
            {
                // Compared before the new value is stored: setting the same kind keeps the listed
                // rows, and a different one clears them.
                if (_tipoCliente != value)
                    ClearFilteredItems();
                _tipoCliente = value;
                RaisePropertyChanged(nameof(TipoCliente));
            }
        }

        /// <summary>
        /// The three kinds in declaration order (RETAIL, MAYORISTA, EMPLEADO), built once per
        /// window.
        /// </summary>
        public List<TipoClienteFiltro> TiposCliente { get; } = Enum.GetValues(typeof(TipoClienteFiltro)).Cast<TipoClienteFiltro>().ToList();

        /// <summary>
        /// True until SetTipoCliente passes false; ClearFilter leaves it as it is.
        /// </summary>
        public bool PermitirCambiarTipo { get; private set; } = true;

        public string Nombre { get; set; }

        protected ClienteSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
        }

        /// <summary>
        /// Rows of another kind are cleared when the kind changes. Without permitirCambio the user
        /// cannot choose another kind.
        /// </summary>
        public void SetTipoCliente(TipoClienteFiltro tipo, bool permitirCambio = true)
        {
            TipoCliente = tipo;
            PermitirCambiarTipo = permitirCambio;
            RaisePropertyChanged(nameof(PermitirCambiarTipo));
        }

        public void SetNombreRetail(string nombre)
        {
            SetNombre(TipoClienteFiltro.RETAIL, nombre);
        }

        public void SetNombreMayorista(string nombre)
        {
            SetNombre(TipoClienteFiltro.MAYORISTA, nombre);
        }

        public void SetNombreEmpleado(string nombre)
        {
            SetNombre(TipoClienteFiltro.EMPLEADO, nombre);
        }

        private void SetNombre(TipoClienteFiltro tipo, string nombre)
        {
            // Goes through the TipoCliente property, so a change of kind clears the rows before
            // the text is set.
            TipoCliente = tipo;
            Nombre = nombre;
            RaisePropertyChanged(nameof(Nombre));
        }

        /// <summary>
        /// Shows the rows given (found elsewhere) instead of searching.
        /// </summary>
        public void SetFilteredItems(List<EntitySelectionData> items)
        {
            SelectionControl.SetFilteredItems(items);
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Blank or whitespace text becomes null and runs the query without a text filter;
            // other text is trimmed, so " Lopez " searches "Lopez".
            string texto = StringUtils.IsNullOrWhiteSpace(Nombre) ? null : Nombre.Trim();
            IEnumerable<EntitySelectionData> filas;
            switch (TipoCliente)
            {
                case TipoClienteFiltro.MAYORISTA:
                    // For wholesale customers the text is tried as name, code, company, tax number
                    // and city, with one query each.
                    filas = texto == null
                        ? Facade.GetClientesMayoristasByFilters(qHelper: _QueryHelper)
                        : Facade.GetClientesMayoristasByFilters(nombre: texto, qHelper: _QueryHelper)
                            .Concat(Facade.GetClientesMayoristasByFilters(codigo: texto, qHelper: _QueryHelper))
                            .Concat(Facade.GetClientesMayoristasByFilters(empresa: texto, qHelper: _QueryHelper))
                            .Concat(Facade.GetClientesMayoristasByFilters(rucNumero: texto, qHelper: _QueryHelper))
                            .Concat(Facade.GetClientesMayoristasByFilters(ciudad: texto, qHelper: _QueryHelper));
                    break;

                case TipoClienteFiltro.EMPLEADO:
                    // The arguments are positional, in the order EmpleadoSelection passes them:
                    // document, name, surname, employee number. The text goes into those slots as
                    // document, then number, then name, then surname.
                    filas = texto == null
                        ? Facade.GetEmpleadosByFilter(null, null, null, null, null, null, null, null, false, true, _QueryHelper)
                        : Facade.GetEmpleadosByFilter(texto, null, null, null, null, null, null, null, false, true, _QueryHelper)
                            .Concat(Facade.GetEmpleadosByFilter(null, null, null, texto, null, null, null, null, false, true, _QueryHelper))
                            .Concat(Facade.GetEmpleadosByFilter(null, texto, null, null, null, null, null, null, false, true, _QueryHelper))
                            .Concat(Facade.GetEmpleadosByFilter(null, null, texto, null, null, null, null, null, false, true, _QueryHelper));
                    break;

                // RETAIL and any other value end up here; every retail query passes the active and
                // not-blacklisted conditions.
                default:
                    filas = texto == null
                        ? Facade.GetClientesRetailByFilters(isActive: true, isBlackListed: false, qHelper: _QueryHelper)
                        : Facade.GetClientesRetailByFilters(nombre: texto, isActive: true, isBlackListed: false, qHelper: _QueryHelper)
                            .Concat(Facade.GetClientesRetailByFilters(apellido: texto, isActive: true, isBlackListed: false, qHelper: _QueryHelper))
                            .Concat(Facade.GetClientesRetailByFilters(ci: texto, isActive: true, isBlackListed: false, qHelper: _QueryHelper))
                            .Concat(Facade.GetClientesRetailByFilters(razonSocial: texto, isActive: true, isBlackListed: false, qHelper: _QueryHelper));
                    break;
            }
            // A customer that matches several fields comes back once per match. Grouping by ID
            // keeps only the first row, so a retail customer named and surnamed "Lopez" is listed
            // once, as found by the name query. Rows keep the order in which each ID first
            // appeared.
            return filas.GroupBy(x => x.ID).Select(x => x.First()).ToList();
        }

        public override void ClearFilter()
        {
            // Only the text is cleared; the kind and whether it may change stay as they are.
            Nombre = null;
            RaisePropertyChanged(nameof(Nombre));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            Cliente c = entity as Cliente;
            // Wholesale is checked first, then employee, and any other customer becomes a retail
            // row; the employee row carries only the ID and the seller flag.
            if (c is ClienteMayorista)
                return new ClienteMayoristaSelectionData { ID = c.ID, Nombre = c.Nombre };
            if (c is Empleado)
                return new EmpleadoSelectionData { ID = c.ID, EsVendedorMayorista = ((Empleado)c).EsVendedorMayorista };
            return new ClienteFinalRetailSelectionData { ID = c.ID, Nombre = c.Nombre };
        }
    }
}
