/*
 * Builds a read-only status view for a set of web orders: for each order it stacks a bold header
 * and a three-column list of branch rows into MainStackPanel. The rows come from the order's lines
 * grouped by origin branch, and each group shows the remittance state of its first line. Fixed
 * messages are added when the pickup branch still has unreserved items or the order is ready for
 * pickup. Branch names and the missing-reservation flag are fetched through Facade for each order,
 * so every order costs two Facade calls on top of building its grid.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;

using MileLio.Common.BL.Model;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Linq;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for EstadosTotalesDeOrden.xaml
    /// </summary>
    public partial class EstadosTotalesDeOrden : CasoUso
    {
        public EstadosTotalesDeOrden()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Row model for the grid. Its property names must match the Binding paths set in
        /// AddOrdenHeaderAndDetail, because the columns bind by name.
        /// </summary>
        private class SucursalEstadoData{
            public string Nombre { get; set; }
            public string SucursalRetiro { get; set; }
            public string Estado { get; set; }
        }

        /// <summary>
        /// Orders are rendered in ascending EstadoOrdenWeb order, so orders with the same state
        /// appear together. The panel is filled once, here, and is not refreshed afterwards.
        /// </summary>
        public EstadosTotalesDeOrden(IIPointApp app, List<OrdenWebEstadoDTO> estadosOrdenWeb) : base(app)
        {
            InitializeComponent();
            
            var ordenadosCreacion = estadosOrdenWeb.OrderBy(x=>x.EstadoOrdenWeb);
  
            foreach(var estadoOrdenWeb in ordenadosCreacion){
                AddOrdenHeaderAndDetail(estadoOrdenWeb);
            }

        }


        /// <summary>
        /// The header is added before the list, so each order's header sits directly above its own
        /// rows in the stack.
        /// </summary>
        private void AddOrdenHeaderAndDetail(OrdenWebEstadoDTO estadoOrdenWeb){

            var header = GenerateHeaderComponent(estadoOrdenWeb);
            MainStackPanel.Children.Add(header);

            var listView = new ListView();
            listView.FontStretch = System.Windows.FontStretches.UltraExpanded;

            var view = new GridView();
            view.AllowsColumnReorder = false;

            var columnNombre = new GridViewColumn();
            columnNombre.DisplayMemberBinding = new Binding("Nombre");
            columnNombre.Header = "Sucursal";
            columnNombre.Width = 500;
            view.Columns.Add(columnNombre);
            
            var columnEstado = new GridViewColumn();
            columnEstado.DisplayMemberBinding = new Binding("Estado");
            columnEstado.Header = "Estado";
            columnEstado.Width = 700;
            view.Columns.Add(columnEstado);
            
            var columnSucursalRetiro = new GridViewColumn();
            columnSucursalRetiro.DisplayMemberBinding = new Binding("SucursalRetiro");
            columnSucursalRetiro.Header = "Enviado a";
            columnSucursalRetiro.Width = 500;
            view.Columns.Add(columnSucursalRetiro);


            listView.View = view;

            var sucursalRetiro = new EntityID<Sucursal>(estadoOrdenWeb.IDSucursalRetiro);

            // Keyed by origin branch, and only the first line's remittance state is kept for a
            // branch with several lines. For example, lines from branches 3, 3 and 5 give two
            // entries, 3 and 5, where 3 holds the state of the first branch-3 line.
            var estadosRemito = estadoOrdenWeb
                                .LineasEstadoOrdenWeb
                                .GroupBy(x=>x.IDSucursalOrigen)
                                .ToDictionary(x=>x.Key, x=> Tuple.Create(
                                                                        x.First().EstadoRemito,
                                                                        x.First().IDRemito));

            // Queried with a one-order list, then indexed by that order's ID to read whether the
            // pickup branch still lacks reservations.
            var sucursalesFaltantes = Facade.SucursalDestinoLineasSinReservarOrdenWeb(new List<EntityID<OrdenWeb>>{new EntityID<OrdenWeb>(estadoOrdenWeb.IDOrdenWeb)});
            bool faltaSucursalRetiro = sucursalesFaltantes[estadoOrdenWeb.IDOrdenWeb];
            
            // paraRetirar is true only when tEstado equals ParaRetirar, and that adds the
            // ready-for-pickup row.
            var data = GenerateEstadosList(estadosRemito, faltaSucursalRetiro, estadoOrdenWeb.tEstado == (long)EstadoOrdenWeb.ParaRetirar, sucursalRetiro);

            listView.ItemsSource = data;
            
            MainStackPanel.Children.Add(listView);
        }


        private TextBlock GenerateHeaderComponent(OrdenWebEstadoDTO estadoOrdenWeb){
            TextBlock text = new TextBlock();
            // The header shows the order number and the EstadoOrdenWeb value in its default string
            // form.
            text.Text = string.Format("Orden: {0} Estado: {1}", estadoOrdenWeb.NroOrdenWeb, estadoOrdenWeb.EstadoOrdenWeb);
            text.FontWeight = System.Windows.FontWeights.Bold;
            text.Background = Brushes.DarkGray;
            text.Foreground = Brushes.White;
            text.FontSize = 30;
            return text;
        }

        /// <summary>
        /// Loads branches once and keeps only those that appear as origins or match the pickup
        /// branch. It then builds one row for each origin branch whose name differs from the pickup
        /// branch's name. The missing-reservation row comes before the ready-for-pickup row, and
        /// both can appear together. Every row's "Enviado a" column shows the pickup branch name.
        /// With origins 3 and 5 and pickup branch 5, the result is one row for branch 3 plus any of
        /// the two trailing rows that apply.
        /// </summary>
        private List<SucursalEstadoData> GenerateEstadosList(
            Dictionary<long, Tuple<EstadoRemito, long>> estadosRemito,
            bool faltaSucursalRetiro,
            bool paraRetirar,
            EntityID<Sucursal> sucursalRetiro){

            List<SucursalEstadoData> data = new List<SucursalEstadoData>();

            var sucursales = Facade.GetSucursalesByFilters(null, null,null, true, null)
                                .Where(x=> estadosRemito.ContainsKey(x.ID) || x.ID == sucursalRetiro.ID);

            var sucursalRetiroInfo = GetSucursalSelectionData(sucursalRetiro.ID, sucursales);

            foreach(var sucursalId in estadosRemito.Keys){
                var nombreSucursal = GetSucursalSelectionData(sucursalId, sucursales).Nombre;
                // Branches are matched by name, not by ID, so a different branch that shares the
                // pickup branch's name is also left out.
                if(nombreSucursal != sucursalRetiroInfo.Nombre){

                    SucursalEstadoData estado = new SucursalEstadoData{
                    Nombre = nombreSucursal,
                    Estado = EstadoText(estadosRemito.GetValue(sucursalId, null).Item1),
                    SucursalRetiro = sucursalRetiroInfo.Nombre
                    };

                    data.Add(estado);
                }

            }

            if (faltaSucursalRetiro){
                SucursalEstadoData estado = new SucursalEstadoData{
                    Nombre = sucursalRetiroInfo.Nombre,
                    Estado = "Falta reservar artículos en la sucursal de retiro",
                    SucursalRetiro = sucursalRetiroInfo.Nombre
                };

                data.Add(estado);
            }

            if(paraRetirar){
                SucursalEstadoData estado = new SucursalEstadoData{
                    Nombre = sucursalRetiroInfo.Nombre,
                    Estado = "La orden ya esta pronta para retirar en la sucursal",
                    SucursalRetiro = sucursalRetiroInfo.Nombre
                };

                data.Add(estado);
            }


            return data;
        }

        /// <summary>
        /// Returns null when no branch with that ID is in the filtered set.
        /// </summary>
        private SucursalSelectionData GetSucursalSelectionData(long id, IEnumerable<SucursalSelectionData> sucursales){
            return sucursales.Where(x=> x.ID == id).FirstOrDefault();
        }

        

        /// <summary>
        /// Maps each remittance state to a user-facing explanation. States not listed here leave
        /// the Estado cell blank.
        /// </summary>
        private string EstadoText(EstadoRemito estado){
            switch(estado){
                case EstadoRemito.PreRemito: return "El remito se encuentra en estado de pre-remito, debe ser confirmado y enviado por la sucursal";
                case EstadoRemito.Confirmada: return "El remito está confirmado pero debe ser enviado por la sucursal";
                case EstadoRemito.RecepcionConDiferencias: return "El remito fue recepcionado con diferencias en la sucursal enviada";
                case EstadoRemito.RecepcionCompleta: return "El remito ya fue recepcionado completamente por la sucursal de retiro";
                case EstadoRemito.Resuelta: return "El remito fue resuelto por la sucursal";
                case EstadoRemito.Enviada: return "El remito fue enviado pero aún no ha sido recepcionado por la sucursal de retiro";
                case EstadoRemito.Surtido: return "El remito fue surtido, debe ser confirmado y enviado";
                default: return "";
            }
        }
    }
}
