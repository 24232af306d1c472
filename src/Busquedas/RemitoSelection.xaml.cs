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
    /// Picks a delivery note sent from (Enviados) or received at (Recibidos) the session's branch,
    /// by number and date. Without a branch in session every note is found.
    /// </summary>
    public partial class RemitoSelection : SingletonEntitySelectionWindow<Remito, RemitoSelection>
    {
        private TipoFiltroRemito _tipoFiltro;

        public TipoFiltroRemito TipoFiltro
        {
            get { return _tipoFiltro; }
            set
            {
                _tipoFiltro = value;
                RaisePropertyChanged(nameof(TipoFiltro));
            }
        }

        public List<TipoFiltroRemito> TiposFiltro { get; } = Enum.GetValues(typeof(TipoFiltroRemito)).Cast<TipoFiltroRemito>().ToList();

        public long? Numero { get; set; }

        public DateTime? FechaDesde { get; set; }

        public DateTime? FechaHasta { get; set; }

        protected RemitoSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
            AllowEdit = false;
            ShowEditEntityControl = mode == SelectionType.None;
        }

        /// <summary>
        /// Opens the note through the application; a web order's note is opened with the main
        /// server's connection flag, as RemitoEdit requires.
        /// </summary>
        protected override void ShowEditForm(long? id, WaitCursorHelper wait)
        {
            Remito remito = Facade.GetEmptyObjectByID<Remito>(id.Value, _QueryHelper, true, x => x.TipoDocumento);
            App.OpenRemito(remito, AccionRemito.Editar, ContainerWindow, true, wait, remito.IDOrdenWeb != null);
        }

        /// <summary>
        /// The picker of the notes sent from the session's branch, whose lines a new note copies.
        /// </summary>
        public static RemitoSelection GetSelectionForEnvio(IIPointApp app)
        {
            RemitoSelection selection = GetSingle(app, null);
            selection.TipoFiltro = TipoFiltroRemito.Enviados;
            return selection;
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            EntityID<Sucursal> sucursal = App.SessionManager != null && App.SessionManager.Sucursal != null ? App.SessionManager.Sucursal.GetEntityID() : null;
            return Facade.GetRemitosByFilter(null,
                    sucursalOrigen: TipoFiltro == TipoFiltroRemito.Enviados ? sucursal : null,
                    sucursalDestino: TipoFiltro == TipoFiltroRemito.Recibidos ? sucursal : null,
                    fechaDesde: FechaDesde,
                    fechaHasta: FechaHasta.GetDateCeilingOrNull(),
                    numero: Numero,
                    queryHelper: _QueryHelper)
                .Cast<EntitySelectionData>().ToList();
        }

        public override void ClearFilter()
        {
            Numero = null;
            FechaDesde = null;
            FechaHasta = null;
            RaisePropertyChanged(nameof(Numero));
            RaisePropertyChanged(nameof(FechaDesde));
            RaisePropertyChanged(nameof(FechaHasta));
        }

        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            return Facade.GetRemitosByFilter(new EntityID<Remito>(entity.ID), queryHelper: _QueryHelper).FirstOrDefault();
        }
    }
}
