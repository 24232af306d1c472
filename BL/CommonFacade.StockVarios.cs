using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// What the stock screens share with others: document types, customers by ID, authorisations,
    /// printer mappings and report layouts, and the import of text files.
    /// </summary>
    public partial class CommonFacade
    {
        #region Document types, customers, authorisations

        /// <summary>
        /// The active document types of the kind (all when none), of the session's company or of
        /// none, by name; the system's internal ones (InternoSistema) are not offered.
        /// </summary>
        public List<TipoDocumento> GetTiposDocumento(TipoDoc? tipo = null, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            f.Y("Activo = 1").Y("InternoSistema = 0");
            if (tipo.HasValue)
                f.Y("Tipo = " + f.Param(tipo.Value));
            if (Empresa != null)
                f.Y("IDEmpresa IS NULL OR IDEmpresa = " + f.Param(Empresa.ID));
            return GetObjects<TipoDocumento>(f.Where, f.Parametros, queryHelper, false, false, x => x.RolesAutorizados).OrderBy(x => x.Nombre).ToList();
        }

        /// <summary>The wholesale customer with its company data and addresses; null when there is none.</summary>
        public ClienteMayorista GetClienteMayoristaByID(long idCliente, QueryHelper queryHelper = null)
        {
            return GetObjectByID<ClienteMayorista>(idCliente, queryHelper, false, x => x.DatosEmpresa.Direcciones[0].Direccion);
        }

        /// <summary>The retail end customer with its addresses and loyalty cards; null when there is none (employees: GetEmpleadoByID).</summary>
        public ClienteFinalRetail GetClienteRetailByID(long idCliente, QueryHelper queryHelper = null)
        {
            return GetObjectByID<ClienteFinalRetail>(idCliente, queryHelper, false, x => x.Direcciones, x => x.Fidelizaciones[0].TarjetaFidelizacion);
        }

        /// <summary>The employee with its addresses and loyalty cards; null when there is none.</summary>
        public Empleado GetEmpleadoByID(long idCliente, QueryHelper queryHelper = null)
        {
            return GetObjectByID<Empleado>(idCliente, queryHelper, false, x => x.Direcciones, x => x.Fidelizaciones[0].TarjetaFidelizacion);
        }

        /// <summary>
        /// Records an authorisation that a user gave for an action on an entity (a delivery note
        /// that is remitted without stock, for one); dated now when it has no date.
        /// </summary>
        public void SaveAutorizacion(Autorizacion autorizacion, QueryHelper queryHelper = null)
        {
            if (autorizacion == null)
                throw new ErrorDeProgramacionException("No hay autorización para guardar.");
            if (autorizacion.UsuarioAutorizaAccion == null)
                throw new BusinessException("La autorización debe indicar el usuario que autoriza.");
            if (string.IsNullOrWhiteSpace(autorizacion.Entidad))
                throw new ErrorDeProgramacionException("La autorización debe indicar la entidad autorizada.");
            if (autorizacion.Fecha == default(DateTime))
                autorizacion.Fecha = DateTime.Now;
            SaveObject(autorizacion, queryHelper);
        }

        #endregion

        #region Printers and report layouts

        /// <summary>The printer mapping of the document type (or negative code) at the point of sale; null when there is none.</summary>
        public MapeoImpresoraLocal FindMapeoImpresora(long idTipoDocumento, long idPOS, QueryHelper queryHelper = null)
        {
            return LeerMapeos("IDTipoDocumento = @idTipoDocumento AND IDPOS = @idPOS", new { idTipoDocumento, idPOS }, queryHelper).FirstOrDefault();
        }

        /// <summary>The mapping of the point of sale's product label printer; null when there is none.</summary>
        public MapeoImpresoraLocal GetMapeoImpresoraEtiquetas(long idPOS, QueryHelper queryHelper = null)
        {
            return LeerMapeos("EsEtiquetas = 1 AND IDPOS = @idPOS", new { idPOS }, queryHelper).FirstOrDefault();
        }

        public ReporteLayout GetReporteLayoutById(long idReporteLayout, QueryHelper queryHelper = null)
        {
            return GetEmptyObjectByID<ReporteLayout>(idReporteLayout, queryHelper);
        }

        /// <summary>
        /// The stored report layouts of the kind (or of the second kind; of every kind when none is
        /// given) whose name starts with the text, by name; without incluirLayout their layout is
        /// not read. The report classes of the program are not stored, so soloDB does not change
        /// the result.
        /// </summary>
        public List<IReporteLayout> GetAllReprteLayout(string ReporteName, TipoReporte? TipoReporte, bool soloDB = false, bool incluirLayout = true, TipoReporte? segundoTipoReporte = null,
            QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            var tipos = new[] { TipoReporte, segundoTipoReporte }.Where(x => x.HasValue).Select(x => x.Value).ToList();
            if (TipoReporte.HasValue)
                f.Y($"TipoReporte IN ({f.Lista(tipos)})");
            if (!string.IsNullOrWhiteSpace(ReporteName))
                f.Y($"upper(Nombre) LIKE {f.Param(ReporteName.Trim().ToUpperInvariant().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%")} ESCAPE '\\'");
            var layouts = GetObjects<ReporteLayout>(f.Where, f.Parametros, queryHelper, true, !incluirLayout);
            if (!incluirLayout)
                layouts.ForEach(x => x.Layout = null);
            return layouts.OrderBy(x => x.Nombre).Cast<IReporteLayout>().ToList();
        }

        private List<MapeoImpresoraLocal> LeerMapeos(string where, object parametros, QueryHelper queryHelper)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<MapeoImpresoraLocal>(ctx, $@"SELECT IDReporteLayout, NombreImpresoraSistema, ImplImprimible
                    FROM MapeoImpresoraLocal WHERE {where} ORDER BY IDMapeoImpresoraLocal", parametros);
        }

        #endregion

        #region Import of text files

        /// <summary>The import formats of the kind, by name.</summary>
        public List<DataImportFormat> GetAllDataImportFormats(DataImportType tipo, QueryHelper queryHelper = null)
        {
            return GetObjects<DataImportFormat>("DataImportType = @tipo", new { tipo }, queryHelper, true, false).OrderBy(x => x.Nombre).ToList();
        }

        /// <summary>
        /// The rows of a text file read with the format: lines of delivery notes
        /// (RemitoSelectionData.RemitoLineaSelectionData) for the kinds of lists of articles,
        /// whole delivery notes (RemitoSelectionData, the consecutive lines of the same
        /// NumeroDocumento make one) for REMITOS, issued cheques (ChequeEmitidoSelectionData) for
        /// ChequesEmitidos. Blank lines are skipped; a line that cannot be read stops the import,
        /// or is skipped with omitirLineasInvalidas.
        /// </summary>
        public List<object> ParseDataFile(string ruta, DataImportFormat formato, bool omitirLineasInvalidas = false)
        {
            if (formato == null || string.IsNullOrWhiteSpace(formato.Campos))
                throw new BusinessException("El formato de importación no define sus campos.");
            if (!File.Exists(ruta))
                throw new BusinessException($"No existe el archivo {ruta}.");
            var campos = formato.Campos.Split(';').Select(x => x.Trim()).ToList();
            var separador = string.IsNullOrEmpty(formato.Separador) ? ";" : formato.Separador.Replace("\\t", "\t");
            var remitos = formato.DataImportType == DataImportType.REMITOS;
            var tipoFila = remitos || formato.DataImportType != DataImportType.ChequesEmitidos
                ? typeof(RemitoSelectionData.RemitoLineaSelectionData)
                : typeof(ChequeEmitidoSelectionData);
            var propiedades = campos.Select(c =>
            {
                if (c.Length == 0)
                    return null;
                var p = (remitos ? typeof(RemitoSelectionData).GetProperty(c) : null) ?? tipoFila.GetProperty(c);
                if (p == null || !p.CanWrite)
                    throw new BusinessException($"El formato {formato.Nombre} tiene el campo {c}, que no se puede importar.");
                return p;
            }).ToList();

            var filas = new List<object>();
            RemitoSelectionData remito = null;
            var lineas = File.ReadAllLines(ruta, Encoding.UTF8);
            for (var n = formato.TieneEncabezado ? 1 : 0; n < lineas.Length; n++)
            {
                if (string.IsNullOrWhiteSpace(lineas[n]))
                    continue;
                var valores = lineas[n].Split(new[] { separador }, StringSplitOptions.None);
                var fila = Activator.CreateInstance(tipoFila);
                var cabezal = remitos ? new RemitoSelectionData() : null;
                try
                {
                    if (valores.Length < propiedades.Count(p => p != null))
                        throw new FormatException("faltan campos");
                    for (var i = 0; i < propiedades.Count && i < valores.Length; i++)
                        if (propiedades[i] != null)
                            propiedades[i].SetValue(propiedades[i].DeclaringType == typeof(RemitoSelectionData) ? cabezal : fila, ValorImportado(valores[i].Trim().Trim('"'), propiedades[i].PropertyType));
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is TargetInvocationException)
                {
                    if (omitirLineasInvalidas)
                        continue;
                    throw new BusinessException($"La línea {n + 1} del archivo no se puede leer: {ex.Message}");
                }
                if (!remitos)
                {
                    filas.Add(fila);
                    continue;
                }
                if (remito == null || !string.Equals(remito.NumeroDocumento, cabezal.NumeroDocumento, StringComparison.OrdinalIgnoreCase))
                {
                    remito = cabezal;
                    remito.SerieYNroInterno = remito.NumeroDocumento;
                    remito.Lineas = new List<RemitoSelectionData.RemitoLineaSelectionData>();
                    filas.Add(remito);
                }
                remito.Lineas.Add((RemitoSelectionData.RemitoLineaSelectionData)fila);
            }
            return filas;
        }

        private static object ValorImportado(string texto, Type tipo)
        {
            var t = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (texto.Length == 0)
                return t == typeof(string) || Nullable.GetUnderlyingType(tipo) != null ? null : Activator.CreateInstance(t);
            if (t == typeof(string))
                return texto;
            if (t == typeof(DateTime))
                return DateTime.ParseExact(texto, new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd/MM/yyyy", "dd/MM/yyyy HH:mm", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            if (t == typeof(bool))
                return texto == "1" || texto.Equals("S", StringComparison.OrdinalIgnoreCase) || texto.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum)
                return Enum.Parse(t, texto, true);
            if (t == typeof(double) || t == typeof(decimal) || t == typeof(float))
                texto = texto.Contains(",") && !texto.Contains(".") ? texto.Replace(",", ".") : texto.Replace(",", "");
            return Convert.ChangeType(texto, t, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
