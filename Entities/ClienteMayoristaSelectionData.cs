/*
 * The grid row for a wholesale customer, typed on Cliente. It carries a RazonSocial column, and
 * the category appears as the text ClasificacionClienteRetail rather than as an entity.
 */
using System;

namespace MileLio.Entities
{
    public class ClienteMayoristaSelectionData : EntitySelectionData<Cliente>
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Telefono1 { get; set; }
        public string Telefono2 { get; set; }
        public string Email { get; set; }
        public string RazonSocial { get; set; }
        public string NumeroRegistroImpositivo { get; set; }
        public bool Borrado { get; set; }
        public string ClasificacionClienteRetail { get; set; }
        public string DatosEnvio { get; set; }
        public DateTime FechaCreacion { get; set; }
        public string CondicionesFacturacion { get; set; }
    }
}
