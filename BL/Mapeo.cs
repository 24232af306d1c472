/*
 * Derives, by reflection over an entity type and the cached Esquema, what is needed to store and
 * load that type. This covers the table, key column, scalar columns and, lazily, the navigations
 * to other entities. The constructor fixes table, key and columns; NombresDeClases and
 * Navegaciones are computed on first use and then kept. A navigation that cannot be mapped is
 * stored with an Error text instead of failing. The type therefore still maps, and the error is
 * raised only when that navigation is requested through Navegacion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;

namespace MileLio.Common.BL
{
    /// <summary>
    /// How an entity class is stored, one rule for every type:
    /// - table: the topmost class of its hierarchy whose name is a table of the schema (subclasses
    ///   sharing it are told apart by a Discriminador column holding the class name);
    /// - key: column ID&lt;Table&gt;, read through ISTEntity.ID and written to the ID&lt;Table&gt; and ID
    ///   properties;
    /// - columns: the scalar properties (string, numbers, bool, DateTime, enums as integers,
    ///   nullables) that have a column of the same name;
    /// - a reference X to another entity: column ID&lt;X&gt; (through the property of that name, or
    ///   kept aside when the class has none), or a property ID&lt;TargetType&gt;... when that is
    ///   the only one;
    /// - a list of entities C: the rows of C's table whose ID&lt;Table&gt; column is this object's key;
    ///   when C's table has no such column, the pairs of the table &lt;Table&gt;_&lt;List&gt;
    ///   (ID&lt;Table&gt;, ID&lt;C's table&gt;).
    /// </summary>
    internal class Mapeo
    {
        public const string ColumnaDiscriminador = "Discriminador";

        private readonly Esquema _Esquema;
        /// <summary>
        /// Null until Navegaciones is first read.
        /// </summary>
        private Dictionary<string, Navegacion> _Navegaciones;
        private List<string> _NombresDeClases;

        public Type Tipo { get; }
        public Type Raiz { get; }
        public string Tabla { get; }
        public string ColumnaClave { get; }
        public bool TieneDiscriminador { get; }
        public List<PropertyInfo> PropiedadesClave { get; }
        public Dictionary<string, PropertyInfo> Columnas { get; }

        public Mapeo(Type tipo, Esquema esquema)
        {
            _Esquema = esquema;
            Tipo = tipo;
            // For example, for Derived : Base where only Base has a table, Raiz is Base, Tabla is
            // "Base" and ColumnaClave is "IDBase".
            Raiz = RaizDe(tipo, esquema);
            Tabla = Raiz.Name;
            ColumnaClave = "ID" + Tabla;
            TieneDiscriminador = esquema.TieneColumna(Tabla, ColumnaDiscriminador);
            // Both ID<Table> and ID are collected when present, so SetClave writes the same key to
            // each.
            PropiedadesClave = new[] { ColumnaClave, "ID" }
                .Select(n => Propiedad(tipo, n))
                .Where(p => p != null && p.CanWrite && EsEscalar(p.PropertyType))
                .ToList();
            Columnas = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers, read-only or write-only properties and non-scalar types never become
                // columns.
                if (p.GetIndexParameters().Length > 0 || !p.CanRead || !p.CanWrite || !EsEscalar(p.PropertyType))
                    continue;
                // Key properties are excluded here; the key is handled through ColumnaClave and
                // PropiedadesClave.
                if (string.Equals(p.Name, ColumnaClave, StringComparison.OrdinalIgnoreCase) || p.Name == "ID")
                    continue;
                // GetProperties can list a hidden base property next to the one hiding it.
                // ContainsKey keeps a single entry, and Propiedad resolves it to the most derived
                // declaration.
                if (esquema.TieneColumna(Tabla, p.Name) && !Columnas.ContainsKey(p.Name))
                    Columnas[p.Name] = Propiedad(tipo, p.Name);
            }
        }

        public bool TieneTabla => _Esquema.TieneTabla(Tabla);

        /// <summary>The names of the type and its subclasses, as the Discriminador column holds them.</summary>
        public List<string> NombresDeClases
        {
            get
            {
                if (_NombresDeClases == null)
                    _NombresDeClases = Tipo.Assembly.GetTypes().Where(t => Tipo.IsAssignableFrom(t)).Select(t => t.Name).ToList();
                return _NombresDeClases;
            }
        }

        public Dictionary<string, Navegacion> Navegaciones
        {
            get
            {
                if (_Navegaciones == null)
                    _Navegaciones = CrearNavegaciones();
                return _Navegaciones;
            }
        }

        public Navegacion Navegacion(string nombre)
        {
            if (!Navegaciones.TryGetValue(nombre, out var nav))
                throw new ErrorDeProgramacionException($"{Tipo.Name}.{nombre} no es una referencia ni una lista de entidades.");
            if (nav.Error != null)
                throw new ErrorDeProgramacionException(nav.Error);
            return nav;
        }

        public long GetClave(object entidad)
        {
            // ISTEntity.ID takes precedence. Otherwise the first key property is used, giving 0
            // when there is no key property or its value is null.
            if (entidad is ISTEntity e)
                return e.ID;
            var p = PropiedadesClave.FirstOrDefault();
            return p == null ? 0 : Convert.ToInt64(p.GetValue(entidad) ?? 0L);
        }

        public void SetClave(object entidad, long clave)
        {
            foreach (var p in PropiedadesClave)
                p.SetValue(entidad, ConversorValores.Leer(clave, p.PropertyType));
        }

        public static Type RaizDe(Type tipo, Esquema esquema)
        {
            Type raiz = tipo;
            // raiz is overwritten while walking up, so the topmost class with a table wins. When
            // no class has a table, the type itself is returned.
            for (var t = tipo; t != null && t != typeof(object); t = t.BaseType)
                if (esquema.TieneTabla(t.Name))
                    raiz = t;
            return raiz;
        }

        public static bool EsEntidad(Type tipo)
        {
            return tipo.IsClass && tipo != typeof(string) && typeof(ISTEntity).IsAssignableFrom(tipo);
        }

        public static Type TipoElementoLista(Type tipo)
        {
            // string is excluded because it enumerates chars. Only an IEnumerable<T> whose T is an
            // entity counts as a list.
            if (tipo == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(tipo))
                return null;
            // GetInterfaces on IEnumerable<T> itself does not return IEnumerable<T>, so that exact
            // type is checked first.
            var enumerable = tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? tipo
                : tipo.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var elemento = enumerable?.GetGenericArguments()[0];
            return elemento != null && EsEntidad(elemento) ? elemento : null;
        }

        public static bool EsEscalar(Type tipo)
        {
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(byte[]);
        }

        /// <summary>The most derived declaration of a property (a subclass may hide its base's).</summary>
        public static PropertyInfo Propiedad(Type tipo, string nombre)
        {
            for (var t = tipo; t != null; t = t.BaseType)
            {
                // Looking one level at a time with DeclaredOnly avoids the AmbiguousMatchException
                // a plain GetProperty can throw when a subclass hides a property with new.
                var p = t.GetProperty(nombre, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }

        private Dictionary<string, Navegacion> CrearNavegaciones()
        {
            var navs = new Dictionary<string, Navegacion>();
            var props = Tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => Propiedad(Tipo, p.Name))
                .Distinct()
                .ToList();
            // Reference navigations need a setter; list navigations need only a getter.
            var referencias = props.Where(p => EsEntidad(p.PropertyType) && p.CanWrite).ToList();
            var listas = props.Where(p => TipoElementoLista(p.PropertyType) != null).ToList();

            // A name such as IDCliente for a reference named Cliente is reserved for that
            // reference, so another reference's fallback search cannot claim it.
            var fkDirectas = new HashSet<string>(referencias.Select(r => "ID" + r.Name));
            foreach (var r in referencias)
                navs[r.Name] = CrearReferencia(r, props, fkDirectas);
            foreach (var l in listas)
                navs[l.Name] = CrearLista(l);
            return navs;
        }

        private Navegacion CrearReferencia(PropertyInfo propiedad, List<PropertyInfo> props, HashSet<string> fkDirectas)
        {
            var nav = new Navegacion { Propiedad = propiedad, TipoDestino = propiedad.PropertyType };
            var tablaDestino = RaizDe(propiedad.PropertyType, _Esquema).Name;
            // First choice is a scalar property named ID plus the reference name, e.g. IDVendedor
            // for Vendedor.
            var fk = props.FirstOrDefault(p => p.Name == "ID" + propiedad.Name && EsEscalar(p.PropertyType));
            if (fk == null)
            {
                // The fallback is a scalar property backed by a column whose name starts with ID
                // plus the target type name or its root table name. It must not be the key or
                // another reference's direct FK. It is taken only when exactly one property
                // matches, so an ambiguous case keeps the default.
                var candidatas = props.Where(p => EsEscalar(p.PropertyType) && !fkDirectas.Contains(p.Name) && p.Name != ColumnaClave
                    && (p.Name.StartsWith("ID" + propiedad.PropertyType.Name) || p.Name.StartsWith("ID" + tablaDestino))
                    && _Esquema.TieneColumna(Tabla, p.Name)).ToList();
                if (candidatas.Count == 1)
                    fk = candidatas[0];
            }
            // When no property is found, the column is still ID plus the reference name and
            // PropiedadFK stays null, so the FK value has no property of its own.
            nav.ColumnaFK = fk != null ? fk.Name : "ID" + propiedad.Name;
            nav.PropiedadFK = fk != null && fk.CanWrite ? fk : null;
            // The missing-column check comes first, so when both checks fail only that error is
            // recorded.
            if (!_Esquema.TieneColumna(Tabla, nav.ColumnaFK))
                nav.Error = $"La tabla {Tabla} no tiene la columna {nav.ColumnaFK} de {Tipo.Name}.{propiedad.Name}.";
            else if (!_Esquema.TieneTabla(tablaDestino))
                nav.Error = $"No hay tabla para {propiedad.PropertyType.Name} ({Tipo.Name}.{propiedad.Name}).";
            return nav;
        }

        private Navegacion CrearLista(PropertyInfo propiedad)
        {
            var tipoHijo = TipoElementoLista(propiedad.PropertyType);
            var tablaHijo = RaizDe(tipoHijo, _Esquema).Name;
            var nav = new Navegacion { Propiedad = propiedad, TipoDestino = tipoHijo, EsLista = true };
            if (!_Esquema.TieneTabla(tablaHijo))
            {
                nav.Error = $"No hay tabla para {tipoHijo.Name} ({Tipo.Name}.{propiedad.Name}).";
                return nav;
            }
            // Three layouts are tried in order: the child table's ID<Table> column, then a single
            // back-reference on the child, then a junction table named Table_Property. The first
            // that fits wins.
            if (_Esquema.TieneColumna(tablaHijo, "ID" + Tabla))
            {
                nav.ColumnaFKHijo = "ID" + Tabla;
                nav.Propia = true;
                return nav;
            }
            // A back-reference is a child entity property whose type can hold this type and whose
            // ID<name> column exists in the child table.
            var inversas = tipoHijo.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => EsEntidad(p.PropertyType) && p.PropertyType.IsAssignableFrom(Tipo) && _Esquema.TieneColumna(tablaHijo, "ID" + p.Name))
                .ToList();
            if (inversas.Count == 1)
            {
                nav.ColumnaFKHijo = "ID" + inversas[0].Name;
                // Here Propia follows the column's NOT NULL flag, whereas a direct ID<Table>
                // column always sets it.
                nav.Propia = _Esquema.EsNoNula(tablaHijo, nav.ColumnaFKHijo);
                return nav;
            }
            // For example, property Etiquetas on table Producto looks for table Producto_Etiquetas
            // with columns IDProducto and the child table's ID column.
            var intermedia = Tabla + "_" + propiedad.Name;
            if (_Esquema.TieneColumna(intermedia, "ID" + Tabla) && _Esquema.TieneColumna(intermedia, "ID" + tablaHijo))
            {
                nav.TablaIntermedia = intermedia;
                nav.ColumnaHijoIntermedia = "ID" + tablaHijo;
                return nav;
            }
            nav.Error = $"{tablaHijo} no tiene la columna ID{Tabla} ni hay tabla {intermedia} para {Tipo.Name}.{propiedad.Name}.";
            return nav;
        }
    }
}
