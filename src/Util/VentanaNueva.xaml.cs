/*
 * CasoUso subclass that only loads its XAML-defined content and passes the app to the base
 * constructor.
 */
namespace MileLio.Commons.UI.Util
{
    using MileLio.Commons.UI.BaseWindows;
    using System.Windows;
    using System.Windows.Forms;

    public partial class VentanaNueva : CasoUso
    {
        public VentanaNueva(MileLio.Commons.UI.Interfaces.IIPointApp app) : base(app)
        {
            this.InitializeComponent();
        }

    }
}
