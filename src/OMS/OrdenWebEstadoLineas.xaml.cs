/*
 * Shows the line states of a single web order in a grid; the constructor that takes an order ID
 * fills it once from the facade, while the parameterless one leaves it empty.
 */
using DevExpress.Xpf.Core;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Windows.Controls;

namespace MileLio.Commons.UI.OMS
{
    public partial class OrdenWebEstadoLineas : CasoUso
    {
        public OrdenWebEstadoLineas()
        {
            InitializeComponent();
        }

        public OrdenWebEstadoLineas(IIPointApp app, EntityID<OrdenWeb> idOrdenWeb) : base(app)
        {
            InitializeComponent();
            EstadosGrid.ItemsSource = Facade.GetEstadoLineasOrdenWeb(idOrdenWeb);
        }
    }
}
