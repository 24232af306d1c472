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

        /// <summary>Where the file is kept in the file store.</summary>
        public string Ruta { get; set; }

        /// <summary>For a file not stored yet, the ticks that match it with its pending stream.</summary>
        public string Dato5 { get; set; }
    }
}
