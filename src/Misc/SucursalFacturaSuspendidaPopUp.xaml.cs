/*
 * Lets the user assign a branch and a POS to a suspended invoice, then saves both through
 * Facade.AsignarSucursalPOSFactura. The constructor's flags decide which choices are offered: a
 * choice that is not offered gets a one-item lookup holding the invoice's origin value and a
 * collapsed combo. Picking another branch reloads the POS lookup for that branch, and can switch
 * the POS choice off when that branch has none. Accept stops without saving while an offered
 * choice is empty, and any error goes to ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for SucursalFacturaSuspendidaPopUp.xaml
    /// </summary>
    public partial class SucursalFacturaSuspendidaPopUp : CasoUso
    {
        public List<Sucursal> SucursalLookup
        {
            get;
            set;
        }
        public List<POS> POSLookup
        {
            get;
            set;
        }
        public Sucursal Sucursal
        {
            get;
            set;
        }
        public POS Pos
        {
            get;
            set;
        }
        /// <summary>
        /// Keeps the caller's POS flag, because ElegirPOS is recomputed on each branch change and
        /// could not turn the choice back on by itself after a branch with no POS.
        /// </summary>
        private bool paramOriginalElegirPOSFacturaSuspendida;
        public long IdFacturaSusp
        {
            get;
            set;
        }
        public bool ElegirSucursal
        {
            get;
            set;
        }
        public bool ElegirPOS
        {
            get;
            set;
        }
        public Sucursal SucursalOrigenFactura
        {
            get;
            set;
        }
        public string ObservacionesFact
        {
            get;
            set;
        }
        public string ClienteString
        {
            get;
            set;
        }

        public SucursalFacturaSuspendidaPopUp(IIPointApp app, long idFacturaSusp, bool ElegirSucursalFacturaSuspendida, bool ElegirPOSFacturaSuspendida, Sucursal SucursalOrigen, string Cliente, string Observaciones, POS PosOrigen) : base(app)
        {
            paramOriginalElegirPOSFacturaSuspendida = ElegirPOSFacturaSuspendida;
            IdFacturaSusp = idFacturaSusp;
            ElegirPOS = ElegirPOSFacturaSuspendida;
            ElegirSucursal = ElegirSucursalFacturaSuspendida;
            SucursalOrigenFactura = SucursalOrigen;
            IsModificationControlEnabled = false;
            ClienteString = Cliente;
            ObservacionesFact = Observaciones;
            // When branches can be chosen, all branches are loaded along with expressions for
            // their address and for the first deposit's address and default location.
            SucursalLookup = !ElegirSucursal ? new List<Sucursal>() { SucursalOrigen } : this.Facade.GetAllEmptyObject<Sucursal>(this._QueryHelper, true, x => x.Depositos[0].Direccion, x => x.Direccion, x => x.Depositos[0].UbicacionDefault);
            Sucursal = SucursalOrigen;
            // The POS list starts filtered to the invoice's origin branch, which matches the
            // preselected Sucursal.
            POSLookup = !ElegirPOS ? new List<POS>() { PosOrigen } : Facade.GetAllEmptyObject<POS>(this._QueryHelper, true).Where(x => x.IDSucursal == SucursalOrigenFactura.ID).ToList();
            Pos = PosOrigen;
            InitializeComponent();

            this.CmbSucursal.Visibility = ElegirSucursal ? Visibility.Visible : Visibility.Collapsed;
            this.CmbPos.Visibility = ElegirPOS ? Visibility.Visible : Visibility.Collapsed;
        }
        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            this.Close(null);
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A choice that is offered but not yet made ends the click silently and leaves the
                // popup open.
                if (this.ElegirSucursal && this.Sucursal == null)
                    return;
                if (this.ElegirPOS && this.Pos == null)
                    return;
                // A choice that is not offered is sent as null rather than as the origin value
                // held in Sucursal or Pos.
                this.Facade.AsignarSucursalPOSFactura(new EntityID<Factura>(IdFacturaSusp), this.ElegirSucursal ? this.Sucursal.GetEntityID() : null, this.ElegirPOS ? this.Pos.GetEntityID() : null, ObservacionesFact);
                this.Close(null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CmbSucursal_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var posLookup = this.Facade.GetAllEmptyObject<POS>(null, true).Where(x => x.IDSucursal == this.Sucursal.ID).ToList();
                // When the new branch has no POS, the previous lookup and Pos stay unchanged;
                // otherwise the first POS of the new branch is preselected.
                if (posLookup.Any())
                {
                    this.POSLookup = posLookup;
                    this.Pos = this.POSLookup.FirstOrDefault();
                }
                // For example, a caller flag of true with an empty lookup gives false, so Accept
                // then sends a null POS.
                ElegirPOS = this.paramOriginalElegirPOSFacturaSuspendida && posLookup.Any();
                this.RaisePropertyChanged(this, x => x.ElegirPOS);
                this.RaisePropertyChanged(this, x => x.ElegirPOS);
                this.RaisePropertyChanged(this, x => x.POSLookup);
                this.RaisePropertyChanged(this, x => x.Pos);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
