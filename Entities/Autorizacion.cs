/*
 * An authorization tied to any entity by its type name in Entidad and its IDEntidad. It records
 * who authorized the action and the system, the texts, the POS and the audit state and comments.
 * GetEntityDisplayName turns a stored type name into words for showing.
 */
using System;
using System.Text;

namespace MileLio.Entities
{
    public class Autorizacion : STEntity
    {
        public long IDAutorizacion { get => ID; set => ID = value; }

        public string Entidad { get; set; }
        public long IDEntidad { get; set; }
        public DateTime Fecha { get; set; }
        public Usuario UsuarioAutorizaAccion { get; set; }
        public Usuario UsuarioAutorizaSistema { get; set; }
        public string TextoAutorizacion { get; set; }
        public string TextoAutorizacionUsuario { get; set; }
        public POS POS { get; set; }
        public int EstadoAuditoria { get; set; }
        public string ComentariosAuditoria { get; set; }
        public Usuario UsuarioAuditoria { get; set; }

        /// <summary>
        /// The name of an entity type as a user reads it: "FacturaLinea" gives "Factura Linea".
        /// </summary>
        public static string GetEntityDisplayName(string entityType)
        {
            // Null and empty input come back unchanged.
            if (string.IsNullOrEmpty(entityType))
                return entityType;

            var nombre = new StringBuilder();
            for (int i = 0; i < entityType.Length; i++)
            {
                char c = entityType[i];
                // A space goes only where a lowercase letter is followed by an uppercase one, so a
                // run of capitals stays together: "NotaPOS" gives "Nota POS".
                if (i > 0 && char.IsUpper(c) && char.IsLower(entityType[i - 1]))
                    nombre.Append(' ');
                // Underscores become spaces, and since '_' is not lowercase no second space is
                // added: "Factura_Linea" gives "Factura Linea".
                nombre.Append(c == '_' ? ' ' : c);
            }
            return nombre.ToString();
        }
    }
}
