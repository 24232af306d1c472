/*
 * One return fetched by its ID: date, customer data, warranty flag, origin branch, product,
 * presentation, fault note, quantity, quote, state and spare parts.
 */
using System;
using System.Collections.Generic;

namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class RmaById
    {
        public long IdRma { get; set; }
        public DateTime FechaRma { get; set; }
        /// <summary>
        /// IdCliente and EsGarantia are nullable, so a return may have no customer ID and no known
        /// warranty status.
        /// </summary>
        public long? IdCliente { get; set; }
        public bool? EsGarantia { get; set; }
        public string ClienteCedula { get; set; }
        public string ClienteNombre { get; set; }
        public string ClienteTelefono { get; set; }
        public string ClienteCelular { get; set; }
        public string SucursalOrigen { get; set; }
        public string SucursalOrigenCodigo { get; set; }
        public string SucursalTelefono { get; set; }
        public string ProdutoNombre { get; set; }
        public string ProductoCodigo { get; set; }
        public string Presentacion { get; set; }
        public string NotaFalla { get; set; }
        public int Cantidad { get; set; }
        /// <summary>
        /// Nullable, so a return may carry no quote amount.
        /// </summary>
        public decimal? PresupuestoImporte { get; set; }
        public string PresupuestoMonedaSimbolo { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public List<RmaSkuRepuesto> RmaSkuRepuesto { get; set; }
    }
}
