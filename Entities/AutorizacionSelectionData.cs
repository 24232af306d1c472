/*
 * The grid row for an Autorizacion. Users and the branch appear as names and the POS as a nullable
 * number, while the audit state is an enum where the entity keeps an int.
 */
using System;

namespace MileLio.Entities
{
    public class AutorizacionSelectionData : EntitySelectionData<Autorizacion>
    {
        public string Entity { get; set; }
        public long EntityID { get; set; }
        public DateTime Fecha { get; set; }
        public string UsuarioAutorizaAccion { get; set; }
        public string UsuarioAutorizaSistema { get; set; }
        public string TextoAutorizacion { get; set; }
        public string TextoAutorizacionUsuario { get; set; }
        public string Sucursal { get; set; }
        public int? POSNumero { get; set; }
        public EstadoAuditoriaAutorizacion EstadoAuditoriaAutorizacion { get; set; }
        public string ComentariosAuditoria { get; set; }
        public string NombreUsuarioAuditoria { get; set; }
    }
}
