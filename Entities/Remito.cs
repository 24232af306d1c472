using System;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class Remito : Documento
    {
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        public string Descripcion { get; set; }
        public long IDTipoDocumento { get; set; }
        public TipoDocumento TipoDocumento { get; set; }
        public EstadoRemito EstadoRemito { get; set; }
        public Empresa Empresa { get; set; }
        public Sucursal Sucursal { get; set; }
        public long? IDCliente { get; set; }
        public Cliente Cliente { get; set; }
        public long IDDepositoOrigen { get; set; }
        public Deposito DepositoOrigen { get; set; }
        public Deposito DepositoDestino { get; set; }
        public long? IDDireccionDestino { get; set; }
        public Direccion DireccionDestino { get; set; }
        public long? IDOrdenWeb { get; set; }
        public Pedido Pedido { get; set; }
        public DateTime FechaDocumento { get; set; }
        public DateTime? FechaEnviar { get; set; }
        public DateTime? FechaEstimadaArribo { get; set; }
        public DateTime? FechaImpresion { get; set; }
        public int? Bultos { get; set; }
        public Usuario UsuarioConfirmacion { get; set; }
        public TrackableCollection<RemitoLinea> Lineas { get; set; }
    }
}
