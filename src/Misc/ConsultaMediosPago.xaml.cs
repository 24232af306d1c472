using System.Collections.Generic;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// The payments taken by the sales of a register session (given by its opening count): the
    /// sale, the means of payment, currency and amount, and the cheque's data.
    /// </summary>
    public partial class ConsultaMediosPago : CasoUso
    {
        public List<MedioPagoCaja> MediosPago { get; private set; }

        public ConsultaMediosPago(IIPointApp app, EntityID<ArqueoCaja> apertura)
            : base(app)
        {
            IsModificationControlEnabled = false;
            Titulo = Labels.ConsultaMediosPago_Title;
            MediosPago = Facade.GetMediosPagoArqueo(apertura, _QueryHelper);
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }
    }
}
