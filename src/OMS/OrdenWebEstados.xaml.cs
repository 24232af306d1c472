/*
 * Builds and shows a grid with one row per branch, each row describing where an order's delivery
 * notes stand relative to the pickup branch. The constructor that takes the app passes the notes'
 * states, keyed by branch ID, to GenerateEstadosList, then binds the resulting rows to
 * EstadosGrid. Branch names come from a single Facade query, and EstadoText turns each note state
 * into a Spanish message. Two flags can add extra rows for the pickup branch itself.
 */
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UIBase = MileLio.Commons.UI.BaseWindows;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for OrdenWebEstados.xaml
    /// </summary>
    public partial class OrdenWebEstados : UIBase.CasoUso
    {
        /// <summary>
        /// Row shape bound to the grid: branch name, pickup branch name and status message.
        /// </summary>
        private class SucursalEstadoData
        {
            public string Nombre { get; set; }
            public string SucursalRetiro { get; set; }
            public string Estado { get; set; }
        }
        /// <summary>
        /// Only loads the XAML, so EstadosGrid has no items.
        /// </summary>
        public OrdenWebEstados()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The rows are built once, here; later changes to the dictionary or flags are not
        /// reflected in the grid.
        /// </summary>
        public OrdenWebEstados(IIPointApp app, Dictionary<long, Tuple<EstadoRemito, long>> estadosRemito, bool faltaSucursalRetiro, bool paraRetirar, EntityID<Sucursal> sucursalRetiro)
            : base(app)
        {
            InitializeComponent();
            var items = GenerateEstadosList(estadosRemito, faltaSucursalRetiro, paraRetirar, sucursalRetiro);
            EstadosGrid.ItemsSource = items;
        }

        private List<SucursalEstadoData> GenerateEstadosList(Dictionary<long, Tuple<EstadoRemito, long>> estadosRemito, bool faltaSucursalRetiro, bool paraRetirar, EntityID<Sucursal> sucursalRetiro)
        {
            var items = new List<SucursalEstadoData>();
            // The branch query runs once, but because Where is lazy, each lookup below re-applies
            // this filter. Only branches that are dictionary keys or the pickup branch are kept.
            var depositos = Facade.GetSucursalesByFilters(null, null, null, true, null).Where(x => estadosRemito.ContainsKey(x.ID) || x.ID == sucursalRetiro.ID);
            var depositoRetiro = GetSucursalSelectionData(sucursalRetiro.ID, depositos);
            foreach(var dstId in estadosRemito.Keys)
            {
                var nombre = GetSucursalSelectionData(dstId,depositos).Nombre;
                // Branches are compared by name, so the pickup branch gets no delivery-note row.
                // For example, with keys {3, 7} and pickup branch 7, only branch 3 gets a row
                // here.
                if (nombre != depositoRetiro.Nombre)
                {
                    var estado = new SucursalEstadoData
                    {
                        Nombre = nombre,
                        Estado = EstadoText(estadosRemito.GetValue(dstId, null).Item1),
                        SucursalRetiro = depositoRetiro.Nombre
                    };
                    items.Add(estado);
                }
             }
            // The two flags are independent, so the pickup branch can end up with zero, one or two
            // rows.
            if (faltaSucursalRetiro)
            {
                var estado = new SucursalEstadoData
                {
                    Nombre = depositoRetiro.Nombre,
                    Estado = "Falta reservar artículos en la sucursal de retiro",
                    SucursalRetiro = depositoRetiro.Nombre
                };
                items.Add(estado);
            }
            if (paraRetirar)
            {
                var estado = new SucursalEstadoData
                {
                    Nombre = depositoRetiro.Nombre,
                    Estado = "La orden ya esta pronta para retirar en la sucursal",
                    SucursalRetiro = depositoRetiro.Nombre
                };
                items.Add(estado);
            }
            return items;
        }

        private SucursalSelectionData GetSucursalSelectionData(long id, IEnumerable<SucursalSelectionData> sucursales)
        {
           // Returns null when no branch in the filtered set has this ID.
           return sucursales.Where(x => x.ID == id).FirstOrDefault();
        }

        /// <summary>
        /// Maps each listed state to its message; any other value gives an empty string.
        /// </summary>
        private string EstadoText(EstadoRemito estado )
        {
            switch (estado)
            {
                case EstadoRemito.PRERREMITO:
                    return "El remito se encuentra en estado de pre-remito, debe ser confirmado y enviado por la sucursal";
                case EstadoRemito.CONFIRMADO:
                    return "El remito está confirmado pero debe ser enviado por la sucursal";
                case EstadoRemito.TRANSFERIDO_CON_DIFERENCIAS:
                    return "El remito fue recepcionado con diferencias en la sucursal enviada";
                case EstadoRemito.TRANSFERIDO:
                    return "El remito ya fue recepcionado completamente por la sucursal de retiro";
                case EstadoRemito.RESUELTO:
                    return "El remito fue resuelto por la sucursal";
                case EstadoRemito.DESPACHADO:
                    return "El remito fue enviado pero aún no ha sido recepcionado por la sucursal de retiro";
                case EstadoRemito.SURTIDO:
                    
                    return "El remito fue surtido, debe ser confirmado y enviado";
                default:
                    return "";
            }
        }
    }

}
