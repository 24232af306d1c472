/*
 * A wholesale customer that extends Cliente with a code, contacts, tax data, category, shipping
 * and billing terms and company data. It also adds a credit currency, a stock display limit, a
 * password, a seller employee and a price list. FullNombre stays the plain Nombre. GetDireccion is
 * not overridden, so it returns null even when DatosEmpresa holds addresses.
 */
using System;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    public class ClienteMayorista : Cliente
    {
        public string Codigo { get; set; }
        public string Telefono1 { get; set; }
        public string Telefono2 { get; set; }
        public string Email { get; set; }
        public string EmpresaCliente { get; set; }
        public string NumeroRegistroImpositivo { get; set; }
        public bool Borrado { get; set; }
        public CategoriaClienteRetail CategoriaCliente { get; set; }
        public string DatosEnvio { get; set; }
        public DateTime FechaCreacion { get; set; }
        public string CondicionesFacturacion { get; set; }
        public DatosEmpresa DatosEmpresa { get; set; }
        public CondicionIVA CondicionIVA { get; set; }
        public long IDEmpresa { get; set; }
        public string NroClienteContabilidad { get; set; }
        public Moneda CreditoMoneda { get; set; }
        /// <summary>
        /// This and CantMaxMostrarStockStr are separate properties, and setting one does not change
        /// the other.
        /// </summary>
        public double? CantMaxMostrarStock { get; set; }
        public string CantMaxMostrarStockStr { get; set; }
        public string Password { get; set; }
        public Empleado Vendedor { get; set; }
        public ListaPrecio ListaPrecio { get; set; }
    }
}
