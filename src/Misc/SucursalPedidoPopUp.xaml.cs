/*
 * Lets the user pick a destination branch and warehouse, and reports the choice through Sucursal,
 * Deposito and CasoResult. The constructor loads every non-deleted branch with its warehouses and
 * may preselect one. Setting Sucursal rebuilds the warehouse list and picks a default warehouse.
 * Accept only closes with a positive result when both values are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Asks for the branch and warehouse that orders are reassigned to. When the orders share one
    /// destination branch it comes chosen, with its sales warehouse (or its first one).
    /// </summary>
    public partial class SucursalPedidoPopUp : CasoUso
    {
        private Sucursal _sucursal;

        public List<Sucursal> SucursalLookup { get; private set; }

        public List<Deposito> DepositoLookup { get; private set; }

        public Sucursal Sucursal
        {
            get { return _sucursal; }
            set
            {
                _sucursal = value;
                // A null branch or one without warehouses gives an empty list, so Deposito becomes
                // null. Deleted warehouses are never offered.
                DepositoLookup = _sucursal == null || _sucursal.Depositos == null
                    ? new List<Deposito>()
                    : _sucursal.Depositos.Where(x => !x.Borrado).ToList();
                // The branch's sales warehouse is preferred. If it is deleted or absent, the first
                // remaining warehouse is used. When the list is empty, the lambda never runs, so a
                // null _sucursal is not read.
                Deposito = DepositoLookup.FirstOrDefault(x => _sucursal.IDDepositoVentas == x.ID) ?? DepositoLookup.FirstOrDefault();
                RaisePropertyChanged(nameof(Sucursal));
                RaisePropertyChanged(nameof(DepositoLookup));
                RaisePropertyChanged(nameof(Deposito));
            }
        }

        public Deposito Deposito { get; set; }

        public SucursalPedidoPopUp(IIPointApp app, List<long> idsSucursalesActuales)
            : base(app)
        {
            IsModificationControlEnabled = false;
            // Warehouses are loaded together with the branches because the Sucursal setter reads
            // Depositos to build DepositoLookup.
            SucursalLookup = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, x => x.Depositos)
                .Where(x => !x.Borrado)
                .OrderBy(x => x.Nombre)
                .ToList();
            // Duplicates are removed before counting. For example, ids [5, 5] count as one branch
            // and preselect branch 5, while [5, 7] leave nothing chosen. An id that is not in the
            // lookup, such as a deleted branch, also yields null.
            var actuales = (idsSucursalesActuales ?? new List<long>()).Distinct().ToList();
            Sucursal = actuales.Count == 1 ? SucursalLookup.FirstOrDefault(x => x.ID == actuales[0]) : null;
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Without a branch there is also no warehouse, so one message covers both
                    // cases.
                    if (Sucursal == null || Deposito == null)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, "Debe seleccionar la sucursal y el depósito.", wait);
                        return;
                    }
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
