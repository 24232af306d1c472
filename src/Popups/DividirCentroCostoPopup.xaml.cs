/*
 * Splits one line's discounted pre-VAT amount into several parts, each to be assigned to a cost
 * center chosen from the given branches. Changing CantidadDividirEn resizes Splits and spreads the
 * amount evenly, with the last part absorbing rounding. Grid edits recompute PendienteAsignar and
 * PuedeConfirmar. Confirming succeeds only when the parts add up within 0.01, every part has a
 * cost center and every amount is positive. It then sets CasoResult and closes, and the caller
 * reads the parts through GetResultado.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Popups
{
    public partial class DividirCentroCostoPopup : CasoUso
    {
        ObservableCollection<SplitCentroCosto> _splits;
        public ObservableCollection<SplitCentroCosto> Splits
        {
            get { return _splits; }
            set { _splits = value; RaisePropertyChanged(nameof(Splits)); }
        }

        List<Sucursal> _sucursales;
        public List<Sucursal> Sucursales
        {
            get { return _sucursales; }
            set { _sucursales = value; RaisePropertyChanged(nameof(Sucursales)); }
        }

        decimal _importeLineaConDescuentosSinIva;
        public decimal ImporteLineaConDescuentosSinIva
        {
            get { return _importeLineaConDescuentosSinIva; }
            set
            {
                _importeLineaConDescuentosSinIva = value;
                RaisePropertyChanged(nameof(ImporteLineaConDescuentosSinIva));
                // Keeps PendienteAsignar in step with the total; when this runs before Splits
                // exists, UpdatePendiente treats the whole amount as pending.
                UpdatePendiente();
            }
        }

        /// <summary>
        /// Copied into each newly created split as its unit prices; existing splits keep theirs.
        /// </summary>
        decimal _precioUnitario;
        decimal _precioUnitarioConIva;

        int _cantidadDividirEn;
        public int CantidadDividirEn
        {
            get { return _cantidadDividirEn; }
            set
            {
                // Counts below 1 are clamped to 1, so 0 or -2 both become 1.
                var nuevaCantidad = value < 1 ? 1 : value;
                // Only a real change rebuilds the parts, so setting the same count keeps the
                // user's edits.
                if (_cantidadDividirEn != nuevaCantidad)
                {
                    _cantidadDividirEn = nuevaCantidad;
                    RaisePropertyChanged(nameof(CantidadDividirEn));
                    ActualizarSplits();
                }
            }
        }

        decimal _pendienteAsignar;
        public decimal PendienteAsignar
        {
            get { return _pendienteAsignar; }
            set { _pendienteAsignar = value; RaisePropertyChanged(nameof(PendienteAsignar)); }
        }

        string _identificadorLinea;
        public string IdentificadorLinea
        {
            get { return _identificadorLinea; }
            set { _identificadorLinea = value; RaisePropertyChanged(nameof(IdentificadorLinea)); }
        }

        bool _puedeConfirmar;
        public bool PuedeConfirmar
        {
            get { return _puedeConfirmar; }
            set { _puedeConfirmar = value; RaisePropertyChanged(nameof(PuedeConfirmar)); }
        }

        public DividirCentroCostoPopup(IIPointApp app,
            List<Sucursal> sucursales,
            string identificadorLinea,
            int cantidadDividir,
            decimal precioUnitario,
            decimal precioUnitarioConIva,
            decimal importeLineaConDescuentosSinIva) : base(app)
        {
            InitializeComponent();

            // The XAML binds directly to this window's own properties.
            DataContext = this;
            IsModificationControlEnabled = false;

            // Created before the amount and count are set, because both setters end up reading
            // Splits.
            Splits = new ObservableCollection<SplitCentroCosto>();
            Sucursales = sucursales;
            _precioUnitario = precioUnitario;
            _precioUnitarioConIva = precioUnitarioConIva;
            ImporteLineaConDescuentosSinIva = importeLineaConDescuentosSinIva;
            // The field starts at 0 and the value is clamped to at least 1, so this assignment
            // always triggers ActualizarSplits.
            CantidadDividirEn = cantidadDividir;
            IdentificadorLinea = identificadorLinea;

            // Rebuilds once more with every property set; the count is unchanged, so the same
            // amounts are recomputed.
            ActualizarSplits();
        }

        /// <summary>
        /// Trims or appends parts to match the count, keeping the cost centers already chosen on
        /// surviving parts but overwriting every amount.
        /// </summary>
        void ActualizarSplits()
        {
            while (Splits.Count > CantidadDividirEn)
                Splits.RemoveAt(Splits.Count - 1);

            while (Splits.Count < CantidadDividirEn)
            {
                var nuevoSplit = new SplitCentroCosto
                {
                    Nro = Splits.Count + 1,
                    CantidadSplit = 1,
                    PrecioUnitarioSplit = _precioUnitario,
                    PrecioUnitarioConIvaSplit = _precioUnitarioConIva
                };
                Splits.Add(nuevoSplit);
            }

            // Example: 100.00 split in 3 gives 33.33 per part. Math.Round on decimal rounds
            // midpoints to even, so 0.125 becomes 0.12.
            var importePorSplit = CantidadDividirEn > 0
                ? Math.Round(ImporteLineaConDescuentosSinIva / CantidadDividirEn, 2)
                : 0m;

            decimal acumulado = 0;
            // Fills every part except the last with the even share, summing what was handed out.
            for (int i = 0; i < Splits.Count - 1; i++)
            {
                Splits[i].NuevoImporteLineaConDescuentosSinIvaSplit = importePorSplit;
                acumulado += importePorSplit;
            }

            // The last part takes the remainder so the total is exact. With 100.00 in 3, it gets
            // 100.00 - 66.66 = 33.34 and the pending amount is 0.
            if (Splits.Count > 0)
                Splits[Splits.Count - 1].NuevoImporteLineaConDescuentosSinIvaSplit =
                    Math.Round(ImporteLineaConDescuentosSinIva - acumulado, 2);

            // SplitCentroCosto raises no change notifications, so the grid is refreshed after
            // amounts are rewritten in code.
            gridSplits.RefreshData();
            UpdatePendiente();
            ValidarConfirmar();
        }

        void UpdatePendiente()
        {
            if (Splits == null) { PendienteAsignar = ImporteLineaConDescuentosSinIva; return; }
            var totalAsignado = Splits.Sum(s => s.NuevoImporteLineaConDescuentosSinIvaSplit);
            // Positive means under-assigned and negative means over-assigned; ValidarConfirmar
            // accepts a remainder of up to 0.01 either way.
            PendienteAsignar = ImporteLineaConDescuentosSinIva - totalAsignado;
        }

        public List<SplitCentroCosto> GetResultado()
        {
            return Splits.ToList();
        }

        private void btnConfirmar_Click(object sender, RoutedEventArgs e)
        {
            using (var w = WaitCursor())
            {
                // Re-checks at click time rather than relying only on PuedeConfirmar.
                if (ValidarConfirmar())
                {
                    CasoResult = true;
                    Close(w);
                }
            }
        }

        /// <summary>
        /// All three checks are always evaluated so that PuedeConfirmar reflects the current state.
        /// Any single failure blocks confirmation.
        /// </summary>
        bool ValidarConfirmar()
        {
            bool puede = true;
            if (Math.Abs(PendienteAsignar) > 0.01m) puede = false;
            if (Splits.Any(s => !s.SucursalCostoCentro.HasValue)) puede = false;
            if (Splits.Any(s => s.NuevoImporteLineaConDescuentosSinIvaSplit <= 0)) puede = false;
            PuedeConfirmar = puede;
            return puede;
        }

        /// <summary>
        /// After any cell edit, such as a changed amount or cost center, the pending total and the
        /// confirm flag are recomputed.
        /// </summary>
        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            UpdatePendiente();
            ValidarConfirmar();
        }

        private void colSucursalCostoCentro_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                var split = e.Row as SplitCentroCosto;
                if (split != null)
                {
                    // Treats null, empty and whitespace-only cell values as missing and flags them
                    // as critical.
                    if (StringUtils.IsNullOrWhiteSpace(StringUtils.ToStringOrEmpty(e.Value)))
                    {
                        e.SetError("Ingrese un Centro de Costos", DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors during validation go to the shared handler instead of escaping into the
                // grid.
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }

    /// <summary>
    /// One part of the split line: its position, chosen cost center, amount, unit prices and
    /// quantity.
    /// </summary>
    public class SplitCentroCosto
    {
        public int Nro { get; set; }
        long? _sucursalCostoCentro;
        public long? SucursalCostoCentro { get { return _sucursalCostoCentro; } set { _sucursalCostoCentro = value; } }
        decimal _nuevoImporteLineaConDescuentosSinIvaSplit;
        public decimal NuevoImporteLineaConDescuentosSinIvaSplit { get { return _nuevoImporteLineaConDescuentosSinIvaSplit; } set { _nuevoImporteLineaConDescuentosSinIvaSplit = value; } }
        decimal _precioUnitarioSplit;
        public decimal PrecioUnitarioSplit { get { return _precioUnitarioSplit; } set { _precioUnitarioSplit = value; } }

        decimal _precioUnitarioConIvaSplit;
        public decimal PrecioUnitarioConIvaSplit { get { return _precioUnitarioConIvaSplit; } set { _precioUnitarioConIvaSplit = value; } }

        double _cantidadSplit = 1;
        public double CantidadSplit { get { return _cantidadSplit; } set { _cantidadSplit = value; } }
    }
}
