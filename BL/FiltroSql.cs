using System.Collections.Generic;
using System.Linq;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The conditions of a filter query, joined with AND, and the parameters that carry their
    /// values (@f0, @f1, ...).
    /// </summary>
    internal class FiltroSql
    {
        private readonly List<string> _Condiciones = new List<string>();

        public Dictionary<string, object> Parametros { get; } = new Dictionary<string, object>();

        /// <summary>A new parameter holding the value; its name, to write in the SQL.</summary>
        public string Param(object valor)
        {
            var nombre = "@f" + Parametros.Count;
            Parametros[nombre] = valor;
            return nombre;
        }

        /// <summary>A parameter list for IN (...): "NULL" when there is no value (it matches nothing).</summary>
        public string Lista<T>(IEnumerable<T> valores)
        {
            var nombres = valores.Distinct().Select(v => Param(v)).ToList();
            return nombres.Count == 0 ? "NULL" : string.Join(", ", nombres);
        }

        public FiltroSql Y(string condicion)
        {
            _Condiciones.Add(condicion);
            return this;
        }

        public FiltroSql YSi(bool aplicar, string condicion)
        {
            if (aplicar)
                _Condiciones.Add(condicion);
            return this;
        }

        public string Where => _Condiciones.Count == 0 ? "1 = 1" : string.Join(" AND ", _Condiciones.Select(c => "(" + c + ")"));

        /// <summary>The text to search for with LIKE ... ESCAPE '\': a part of the field.</summary>
        public string Contiene(string texto)
        {
            return Param("%" + texto.Trim().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%");
        }
    }
}
