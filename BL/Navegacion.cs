using System;
using System.Reflection;

namespace MileLio.Common.BL
{
    /// <summary>
    /// A property of an entity that holds another entity (a reference) or a list of them, and the
    /// columns that link them (see <see cref="Mapeo"/>).
    /// </summary>
    internal class Navegacion
    {
        public PropertyInfo Propiedad { get; set; }
        public Type TipoDestino { get; set; }
        public bool EsLista { get; set; }

        /// <summary>Reference: the column of the owner's table that holds the target's key.</summary>
        public string ColumnaFK { get; set; }

        /// <summary>Reference: the property that holds <see cref="ColumnaFK"/>; null when the class has none.</summary>
        public PropertyInfo PropiedadFK { get; set; }

        /// <summary>List of owned rows: the column of the child's table that holds the owner's key.</summary>
        public string ColumnaFKHijo { get; set; }

        /// <summary>
        /// List of owned rows, whose column is ID&lt;owner table&gt; or cannot be NULL: removing a
        /// row from the list, or deleting the owner, deletes it. Other lists (found through a
        /// reference of the child named otherwise, whose column may be NULL) only set the
        /// child's column to NULL.
        /// </summary>
        public bool Propia { get; set; }

        /// <summary>List through pairs: the table of pairs (its owner column is ID&lt;owner table&gt;).</summary>
        public string TablaIntermedia { get; set; }

        public string ColumnaHijoIntermedia { get; set; }

        /// <summary>Why this property cannot be loaded over the schema; null when it can.</summary>
        public string Error { get; set; }
    }
}
