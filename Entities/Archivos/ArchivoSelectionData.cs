/*
 * A search-grid row for a stored file, filled in one constructor call. It does not derive from
 * EntitySelectionData, so the file's key is kept in Ref and not in an ID.
 */
using System;

namespace MileLio.Entities.Archivos
{
    public class ArchivoSelectionData
    {
        public ArchivoSelectionData(long reference, long usuario, string nombre, string descripcion, DateTime fechaDeSubida)
        {
            Ref = reference;
            Usuario = usuario;
            NombreDelArchivo = nombre;
            Descripcion = descripcion;
            FechaDeSubida = fechaDeSubida;
        }

        public long Ref { get; set; }
        public long Usuario { get; set; }
        public string NombreDelArchivo { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaDeSubida { get; set; }
    }
}
