/*
 * A selection window for import folders that filters, lists, edits and deletes them, and can send
 * a folder back to pending accounting. The constructor refuses to open on a branch database, seeds
 * the state filter, binds the window to itself and only then loads its markup. GetFilteredItems
 * passes the three filter properties to the facade and turns each returned folder into a grid row
 * through CreateDataFromEntity. DeleteEntity and the toolbar handler act on the selected row
 * through the facade and report results through the message or exception handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using DevExpress.Xpf.Bars;
using MileLio.Commons.Exceptions;
using MileLio.Common.BL;

namespace MileLio.Commons.UI.CarpetaDeImportacion
{
    public partial class CarpetaDeImportacionSelection : SingletonEntitySelectionWindow<CarpetaImportacion, CarpetaDeImportacionSelection>   
    {
        private string _numeroCarpeta;
        /// <summary>
        /// Filter text that the setter announces through change notification, so values set in code
        /// also reach the bound controls.
        /// </summary>
        public string NumeroCarpeta
        {
            get { return _numeroCarpeta; }
            set { _numeroCarpeta = value; RaisePropertyChanged("NumeroCarpeta"); }
        }

        private string _descripcion;
        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; RaisePropertyChanged("Descripcion"); }
        }

        private EstadoCarpetaImportacion _estadoSeleccionado;
        public EstadoCarpetaImportacion EstadoSeleccionado
        {
            get { return _estadoSeleccionado; }
            set { _estadoSeleccionado = value; RaisePropertyChanged("EstadoSeleccionado"); }
        }

        public List<EstadoCarpetaImportacion> Estados { get; set; }

        protected CarpetaDeImportacionSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // This check runs before any other setup, so on a branch database no window is built
            // and the caller gets a Warning-type business exception.
            if (CommonFacade.EsSucursalDB()) throw new BusinessException("El módulo de Carpetas de Importación está disponible únicamente cuando se está conectado al servidor central", ExceptionType.Warning);

            Estados = new List<EstadoCarpetaImportacion>()
            {
                new EstadoCarpetaImportacion() { Nombre = "Todos", Valor = null},
                new EstadoCarpetaImportacion() { Nombre = "Abierta", Valor = "Abierta"},
                new EstadoCarpetaImportacion() { Nombre = "Cerrada", Valor = "Cerrada"},
            };

            // Starting on the first entry keeps EstadoSeleccionado non-null, which
            // GetFilteredItems needs because it reads .Valor directly.
            EstadoSeleccionado = Estados[0];

            // Set before InitializeComponent so the markup's bindings resolve against this
            // window's properties as soon as they are created.
            DataContext = this;

            ShowRemoveButton = true;
            AllowEdit = true;

            InitializeComponent();
        }

        public override EntityEditForm NewEditForm()
        {
            return App.NewEditForm<CarpetaImportacion>();
        }
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            List<CarpetaImportacion> carpetasDeImportacion = Facade.GetCarpetasDeImportacionByFilter(NumeroCarpeta, Descripcion, EstadoSeleccionado.Valor, null);

            return carpetasDeImportacion.Select(c => CreateDataFromEntity(c)).ToList();
        }
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            // Callers must pass a CarpetaImportacion; any other type gives null here, and the
            // property reads below then fail.
            CarpetaImportacion carpeta = entity as CarpetaImportacion;
            // ID and IDCarpetaImportacion receive the same key value.
            return new CarpetaImportacionSelectionData()
            {
                ID = carpeta.IDCarpetaImportacion,
                IDCarpetaImportacion = carpeta.IDCarpetaImportacion,
                NumeroCarpeta = carpeta.NumeroCarpeta,
                DUA = carpeta.DUA,
                Descripcion = carpeta.Descripcion,
                FechaApertura = carpeta.FechaApertura,
                FechaCierre = carpeta.FechaCierre,
                Estado = carpeta.Estado,
                RatioNacionalizacion = carpeta.RatioNacionalizacion,
                FechaPasajeContabilidad = carpeta.FechaPasajeContabilidad,
                Cotizacion = carpeta.Cotizacion,
                FechaConocimientoEmbarque = carpeta.FechaConocimientoEmbarque,
                LOG = carpeta.LOG
            };
        }

        public override bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            // With no row, it returns false and never calls the facade.
            if (entity == null) return false;

            try
            {
                Facade.EliminarCarpetaImportacion(((CarpetaImportacionSelectionData)entity).IDCarpetaImportacion, null);
                MessageHandler.ShowInformationMessage(ContainerWindow, "La carpeta de importación fue eliminada correctamente.");
                return true;
            }
            catch (BusinessException ex)
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
                return false;
            }
        }

        private void btnMarcarPendienteGeneracion_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    CarpetaImportacionSelectionData carpetaSeleccionada = SelectedItem as CarpetaImportacionSelectionData;
                    // It does nothing when there is no selection or the selection is not a folder
                    // row.
                    if (carpetaSeleccionada == null) return;

                    // Only folders whose accounting pass date is set are marked; for example, a
                    // folder with a null date is left unchanged.
                    if(!carpetaSeleccionada.FechaPasajeContabilidad.HasValue) return;

                    Facade.MarcarAsientoPendienteGeneracionCarpetaImportacion(carpetaSeleccionada.GetSelectionEntityID());
                    // The local row's date is cleared to match the marked state before the grid is
                    // refreshed.
                    carpetaSeleccionada.FechaPasajeContabilidad = null;
                    RefreshGridData();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// One entry in the state filter: Nombre is the label shown, and Valor is the value sent to
        /// the facade.
        /// </summary>
        public class EstadoCarpetaImportacion
        {
            public string Nombre { get; set; }
            public string Valor { get; set; }
        }
    }
}
