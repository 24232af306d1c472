using System.Collections.Generic;
using System.Linq;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The rows of a query as objects of T: each column goes to the writable property of its name
    /// (alias), converted to the property's type; columns without such a property are skipped.
    /// </summary>
    internal static class LectorFilas
    {
        public static List<T> Leer<T>(Contexto ctx, string sql, object parametros = null) where T : new()
        {
            var filas = new List<T>();
            using (var cmd = ctx.Comando(sql, parametros))
            using (var r = cmd.ExecuteReader())
            {
                var propiedades = Enumerable.Range(0, r.FieldCount)
                    .Select(i => typeof(T).GetProperties().FirstOrDefault(p => p.CanWrite && p.Name == r.GetName(i)))
                    .ToArray();
                while (r.Read())
                {
                    var fila = new T();
                    for (int i = 0; i < propiedades.Length; i++)
                        if (propiedades[i] != null)
                            propiedades[i].SetValue(fila, ConversorValores.Leer(r.GetValue(i), propiedades[i].PropertyType));
                    filas.Add(fila);
                }
            }
            return filas;
        }

        /// <summary>Adds "campo holds texto" (letter case aside) to the filter, unless the text is empty.</summary>
        public static void YContiene(FiltroSql f, string campo, string texto)
        {
            if (!string.IsNullOrWhiteSpace(texto))
                f.Y($"{campo} LIKE {f.Contiene(texto)} ESCAPE '\\'");
        }
    }
}
