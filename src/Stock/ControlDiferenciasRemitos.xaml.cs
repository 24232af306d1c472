using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Shows the articles of a delivery note whose controlled units differ from the units to send
    /// and asks how the control ends: adjusting the note to what was controlled (lines controlled
    /// at 0 leave it; past a pending note the lines stay, since its delivery sends the units
    /// controlled, and nothing controlled at all is refused), or going on controlling (also on close).
    /// LineasReales holds the note's lines to keep once the control ends.
    /// </summary>
    public partial class ControlDiferenciasRemitos : CasoUso
    {
        private readonly IList<ArticuloRemito> _articulos;
        private readonly TrackableCollection<RemitoLinea> _lineas;
        private readonly bool _ajustaLineas;

        public List<ArticuloRemito> Diferencias { get; private set; }

        public bool continuarControl { get; private set; }

        public TrackableCollection<RemitoLinea> LineasReales { get; private set; }

        public ControlDiferenciasRemitos(IIPointApp app, IList<ArticuloRemito> articulos, TrackableCollection<RemitoLinea> lineas, bool ajustaLineas)
            : base(app)
        {
            IsModificationControlEnabled = false;
            _articulos = articulos;
            _lineas = lineas;
            _ajustaLineas = ajustaLineas;
            continuarControl = true;
            LineasReales = lineas;
            Diferencias = articulos.Where(x => x.CantidadEnviar != x.Control).ToList();
            InitializeComponent();
        }

        private void BtnAjustar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (!_ajustaLineas && _articulos.All(x => x.Control == 0))
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DebeIngresarAlgunArticulo, wait);
                        return;
                    }
                    var lineas = new TrackableCollection<RemitoLinea>();
                    foreach (RemitoLinea linea in _lineas)
                    {
                        ArticuloRemito articulo = _articulos.FirstOrDefault(x => x.Linea == linea);
                        if (articulo != null && _ajustaLineas)
                        {
                            if (articulo.Control == 0)
                            {
                                _articulos.Remove(articulo);
                                continue;
                            }
                            articulo.CantidadEnviar = articulo.Control;
                        }
                        lineas.Add(linea);
                    }
                    LineasReales = lineas;
                    continuarControl = false;
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
