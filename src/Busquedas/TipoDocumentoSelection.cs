/*
 * Lists TipoDocumento records for selection, mapping each one into a TipoDocumentoSelectionData
 * row that exposes its flags in the grid. GetFilteredItems runs every record returned by Facade
 * through CreateDataFromEntity, so grid loading and single-entity conversion share one mapping.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;
using MileLio.Common.BL;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.UI.Properties;
using System.Windows;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.UI.Busquedas
{
    public partial class TipoDocumentoSelection : SingletonEntitySelectionWindow<TipoDocumento, TipoDocumentoSelection>
    {
        #region Properties
        public string Nombre { get; set; }
        public string Codigo { get; set; }
        #endregion

        #region Constructor
        protected TipoDocumentoSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            InitializeComponent();
        }
        #endregion

        #region EntityEditForm Overrides members
        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Every call returns the full list from GetTiposDocumento, not narrowed by any field
            // of this window.
            return Facade.GetTiposDocumento().Select(x => CreateDataFromEntity(x)).ToList();
        }

        /// <summary>
        /// Builds a flat row: most fields copy the entity as they are, while MueveCaja, Thumbnail
        /// and ContraDocumento are derived from other values and from related records.
        /// </summary>
        public override EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            TipoDocumento tipoDoc = entity as TipoDocumento;
            TipoDocumentoSelectionData SD = new TipoDocumentoSelectionData();
            SD.ID = tipoDoc.IDTipoDocumento;
            SD.Codigo = tipoDoc.Codigo;
            SD.Nombre = tipoDoc.Nombre;
            SD.InternoSistema = tipoDoc.InternoSistema;
            SD.AdmiteCancelacion = tipoDoc.AdmiteCancelacion;
            SD.CalculaImpuestos = tipoDoc.CalculaImpuestos;
            SD.EsContado = tipoDoc.EsContado;
            SD.EsDevolucion = tipoDoc.EsDevolucion;
            SD.GeneraAsiento = tipoDoc.GeneraAsiento;
            SD.Modo = tipoDoc.Modo;
            SD.MueveStock = tipoDoc.MueveStock;
            // For example, a document type with IDTipoMovimientoCaja = 3 gets MueveCaja true, and
            // one with no value there gets false.
            SD.MueveCaja = tipoDoc.IDTipoMovimientoCaja != null;
            SD.PreImpresoCorrelativo = tipoDoc.PreImpresoCorrelativo;
            SD.RequiereFactura = tipoDoc.RequiereFactura;
            SD.Tipo = tipoDoc.Tipo;
            SD.IDImagenMenu = tipoDoc.IDImagenMenu;
            // Thumbnail and ContraDocumento are null when the related ImagenMenu or
            // TipoDocContraDoc record is absent, so types without an image or a linked type still
            // produce a row.
            SD.Thumbnail = tipoDoc.ImagenMenu != null ? tipoDoc.ImagenMenu.Thumbnail : null;
            SD.ContraDocumento =(tipoDoc.TipoDocContraDoc != null) ? tipoDoc.TipoDocContraDoc.Nombre: null ;
            return SD;
        }

        #endregion

    }
}
