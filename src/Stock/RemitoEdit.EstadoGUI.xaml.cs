/*
 * Part of the RemitoEdit form: it looks up a list row's SKUEmpresa, runs UpdateEstado when the
 * form loads, adds addresses to DireccionLookup, and declares EstadoGUI, a holder of permission
 * flags and Visibility values for the form.
 */
using System.Windows;
using MileLio.Entities;
using MileLio.Commons.UI.BaseWindows;

namespace MileLio.Commons.UI.Stock
{
    public partial class RemitoEdit : EntityEditForm<Remito>
    {
        /// <summary>
        /// Goes through the row's Linea, so a row whose Linea is null throws here instead of
        /// returning null.
        /// </summary>
        private SKUEmpresa GetSKUEmpresaAt(int idx) => ListArticulos[idx].Linea.SKUEmpresa;
        #region Estado
        /// <summary>
        /// The signature fits a routed event handler; the flag is set before UpdateEstado runs, so
        /// that call sees it as true.
        /// </summary>
        private void OnLoadedUpdateEstado(object a,RoutedEventArgs b)
        {
            firstUpdateEstadoRun = true;
            UpdateEstado();
        }
        /// <summary>
        /// Adds only the wrapped Direccion, not the DatosEmpresaDireccion itself.
        /// </summary>
        private void AddDatosEmpresaDireccion(DatosEmpresaDireccion x) => DireccionLookup.Add(x.Direccion);
        /// <summary>
        /// Same body as the next two: each adds the given Direccion to DireccionLookup unchanged.
        /// </summary>
        private void AddDireccionFirst(Direccion x) => DireccionLookup.Add(x);
        private void AddDireccionSecond(Direccion x) => DireccionLookup.Add(x);
        private void AddDireccionThird(Direccion x) => DireccionLookup.Add(x);

        /// <summary>
        /// Holds values with no logic: each bool starts false and each Visibility starts as
        /// Visible, the enum's zero value, until set.
        /// </summary>
        public class EstadoGUI
        {
            private bool _CanModify;
            public bool CanModify { get => _CanModify; set { _CanModify = value; } }
            public bool CanModifyArticulos { get; set; }
            public bool CanModifyCantAdd { get; set; }
            public bool CanModifyAdicionales { get; set; }
            public bool CanAddUnidadesPendietes { get; set; }
            public bool CanEnviar { get; set; }
            public bool CanPrint { get; set; }
            public bool Remitiendo { get; set; }
            public bool IsNew { get; set; }
            public bool CanModifySerieNumero { get; set; }
            public bool CanControlar { get; set; }
            public Visibility FechaDocumentoVisibility { get; set; }
            public Visibility ConfirmVisibility { get; set; }
            public Visibility ResolverVisibility { get; set; }
            public Visibility DeleteVisibility { get; set; }
            public Visibility RemitirVisibility { get; set; }
            public Visibility EntregarVisibility { get; set; }
            public Visibility EnviarVisibility { get; set; }
            public Visibility RecepcionarVisibility { get; set; }			
            public Visibility UbicacionVisibility { get; set; }
            public Visibility RecepcionVisibility { get; set; }
            public Visibility PrintVisibility { get; set; }            
            public Visibility FechaImpresionVisibility { get; set; }
            public Visibility ConfirmEntregarVisibility { get; set; }            
        }
        #endregion
    }
}
