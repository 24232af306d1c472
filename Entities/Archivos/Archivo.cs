using System;

namespace MileLio.Entities.Archivos
{
    public class Archivo : STEntity
    {
        public long IDArchivo { get => ID; set => ID = value; }

        public long UsrCreacion { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaCreacion { get; set; }
        public bool Borrado { get; set; }
    }
}
