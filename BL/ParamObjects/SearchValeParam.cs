using System;
using MileLio.Entities;

namespace MileLio.Common.BL.ParamObjects
{
    /// <summary>
    /// What a gift card search found: the card (null when it is another company's, of which only
    /// the state and expiry are told), its state and its expiry.
    /// </summary>
    public class SearchValeParam
    {
        public Vale Vale { get; set; }
        public EstadoVale EstadoVale { get; set; }
        public DateTime? FechaVencimiento { get; set; }
    }
}
