/*
 * A delivery note, as a kind of Documento, with its internal numbering, document type, state,
 * parties, origin and destination depots, destination address, order, dates and lines. Several
 * references are held as an ID alongside an object. Only TipoDocumento keeps its pair in step,
 * through its setter; every other ID is set independently of its object. CopyTo fills another note
 * with these values, sharing the referenced objects but building a fresh collection of lines.
 */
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
        /// <summary>
        /// Backing field for TipoDocumento. Assigning null clears it but leaves IDTipoDocumento at
        /// its last value.
        /// </summary>
        private TipoDocumento tipoDocumento;

        /// <summary>The note's document type; setting one gives the note its IDTipoDocumento.</summary>
        public TipoDocumento TipoDocumento
        {
            get => tipoDocumento;
            set
            {
                tipoDocumento = value;
                // A null assignment leaves the ID unchanged, so a note keeps its type ID even when
                // the type object is not loaded.
                if (value != null)
                    IDTipoDocumento = value.ID;
            }
        }
        public EstadoRemito EstadoRemito { get; set; }
        public Empresa Empresa { get; set; }
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// Nullable because a note may have no customer, whereas IDDepositoOrigen is a plain long
        /// that reads 0 until it is set.
        /// </summary>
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

        /// <summary>
        /// Copies the note's values into destino, with its lines as new lines (ID 0) that do not
        /// yet supply any order line.
        /// </summary>
        public void CopyTo(Remito destino)
        {
            // The ID is copied as well, so Equals treats destino and this note as one entity when
            // both have the same type and a non-zero ID.
            destino.ID = ID;
            destino.Moneda = Moneda;
            destino.SerieInterna = SerieInterna;
            destino.NumeroInterno = NumeroInterno;
            destino.Descripcion = Descripcion;
            // IDTipoDocumento is copied before TipoDocumento. The setter then overwrites it with
            // TipoDocumento.ID whenever the type is not null, so the object's ID wins if the two
            // disagree, for example 7 against a type whose ID is 9 leaves 9.
            destino.IDTipoDocumento = IDTipoDocumento;
            destino.TipoDocumento = TipoDocumento;
            destino.EstadoRemito = EstadoRemito;
            // References are assigned, not cloned, so destino shares Empresa, Cliente, the depots,
            // Pedido and the other objects with this note.
            destino.Empresa = Empresa;
            destino.Sucursal = Sucursal;
            destino.IDCliente = IDCliente;
            destino.Cliente = Cliente;
            destino.IDDepositoOrigen = IDDepositoOrigen;
            destino.DepositoOrigen = DepositoOrigen;
            destino.DepositoDestino = DepositoDestino;
            destino.IDDireccionDestino = IDDireccionDestino;
            destino.DireccionDestino = DireccionDestino;
            destino.IDOrdenWeb = IDOrdenWeb;
            destino.Pedido = Pedido;
            destino.FechaDocumento = FechaDocumento;
            destino.FechaEnviar = FechaEnviar;
            destino.FechaEstimadaArribo = FechaEstimadaArribo;
            destino.FechaImpresion = FechaImpresion;
            destino.Bultos = Bultos;
            destino.UsuarioConfirmacion = UsuarioConfirmacion;
            // Always a new collection, so adding lines to or removing lines from destino never
            // changes this note's Lineas.
            destino.Lineas = new TrackableCollection<RemitoLinea>();
            // A null Lineas counts as empty, which leaves destino with an empty collection rather
            // than null.
            foreach (var linea in Lineas ?? new TrackableCollection<RemitoLinea>())
            {
                // Each copy carries only the SKU, price, quantities and lot text. The SKUEmpresa
                // object is shared with the source line.
                destino.Lineas.Add(new RemitoLinea
                {
                    IDSKUEmpresa = linea.IDSKUEmpresa,
                    SKUEmpresa = linea.SKUEmpresa,
                    PrecioUnitario = linea.PrecioUnitario,
                    CantidadEnviar = linea.CantidadEnviar,
                    CantidadEnviada = linea.CantidadEnviada,
                    CantidadRecibida = linea.CantidadRecibida,
                    TextoLote = linea.TextoLote
                });
            }
        }
    }
}
