/*
 * Keeps files attached to documents in two places: a row in the Archivo table, reached through the
 * Facade's contexts, and the content in a blob container, reached over HTTP. Direccion builds
 * every address from UrlAlmacenamiento, the container and the stored path. For a document not
 * saved yet, the three Store methods fill three lists: FilesToAdd and FileEntityToAdd are paired
 * by position, and PendingFileStream is matched to a file by the ticks kept in Archivo.Dato5.
 * InsertNewDocID then uploads and records each file and empties the lists. UrlAlmacenamiento must
 * be set before construction, and Facade before any record method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MileLio.Commons.Exceptions;
using MileLio.Entities.Archivos;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The files attached to documents: their records (Archivo) in the database and their content
    /// in a container of the file store, a blob service at the address that the program sets from
    /// its settings (UrlAlmacenamiento): PUT, GET and DELETE {url}/{container}/{path}, and
    /// GET {url}/{container}?restype=container to see that it answers. The files of a document
    /// not saved yet wait in memory until InsertNewDocID gives them its ID.
    /// </summary>
    public class ArchivosCommonMgr
    {
        /// <summary>
        /// Page size used as the LIMIT in ObtenerArchivosDeDocumento.
        /// </summary>
        public const int ArchivosPorPagina = 100;

        /// <summary>
        /// One client is shared by every instance; when the 60-second timeout runs out, the call
        /// ends with a TaskCanceledException.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Trimmed in the constructor and escaped as a single path segment in each address.
        /// </summary>
        private readonly string _Contenedor;

        /// <summary>The file store's address (from the program's settings).</summary>
        public static string UrlAlmacenamiento { get; set; }

        public ArchivosCommonMgr(string contenedor)
        {
            if (string.IsNullOrWhiteSpace(contenedor))
                throw new ErrorDeProgramacionException("Falta el contenedor de los archivos.");
            _Contenedor = contenedor.Trim();
            // Read only once, here: setting UrlAlmacenamiento later does not change instances that
            // already exist.
            Initialized = !string.IsNullOrWhiteSpace(UrlAlmacenamiento);
        }

        /// <summary>False when the file store's address is not set: then nothing can be attached.</summary>
        public bool Initialized { get; }

        /// <summary>
        /// Record methods go through FacadeRequerida, which throws while this is null;
        /// ObtenerNombreEntidad falls back to a made-up name instead.
        /// </summary>
        public CommonFacade Facade { get; set; }

        public List<Archivo> FilesToAdd { get; } = new List<Archivo>();

        /// <summary>
        /// One kind of entity per entry of FilesToAdd, at the same index; InsertNewDocID uses the
        /// first entry when this list is shorter.
        /// </summary>
        public List<long> FileEntityToAdd { get; } = new List<long>();

        /// <summary>
        /// Content waiting for the document's ID, found by the ticks the file holds in Dato5.
        /// </summary>
        public List<ArchivoPendiente> PendingFileStream { get; } = new List<ArchivoPendiente>();

        #region File store

        /// <summary>
        /// Example: ruta "Tipo\12\5a b.pdf" becomes {url}/{container}/Tipo/12/5a%20b.pdf; a null
        /// ruta gives {url}/{container}?restype=container, which TestAzureConnection uses.
        /// </summary>
        private Uri Direccion(string ruta)
        {
            var baseUrl = (UrlAlmacenamiento ?? "").Trim().TrimEnd('/');
            var partes = (ruta ?? "").Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString);
            return new Uri(baseUrl + "/" + Uri.EscapeDataString(_Contenedor) + (ruta == null ? "?restype=container" : "/" + string.Join("/", partes)));
        }

        /// <summary>Whether the file store answers for the container.</summary>
        public bool TestAzureConnection()
        {
            if (!Initialized)
                return false;
            try
            {
                // Blocks the caller until the store answers or the timeout runs out.
                using (var respuesta = Http.GetAsync(Direccion(null)).ConfigureAwait(false).GetAwaiter().GetResult())
                    return respuesta.IsSuccessStatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // Only network failures and timeouts count as not answering; any other exception
                // reaches the caller.
                return false;
            }
        }

        public async Task SubirBlobAsync(Stream contenido, string ruta)
        {
            // Rewinds a stream that was already read, so the whole content is uploaded; a stream
            // that cannot seek is sent from its current position.
            if (contenido.CanSeek)
                contenido.Position = 0;
            // Disposing the StreamContent also disposes contenido, so the caller's stream cannot
            // be reused after the upload.
            using (var cuerpo = new StreamContent(contenido))
            using (var pedido = new HttpRequestMessage(HttpMethod.Put, Direccion(ruta)) { Content = cuerpo })
            {
                // The blob service needs this header on a PUT that creates a blob.
                pedido.Headers.Add("x-ms-blob-type", "BlockBlob");
                using (var respuesta = await Http.SendAsync(pedido).ConfigureAwait(false))
                    if (!respuesta.IsSuccessStatusCode)
                        throw new BusinessException($"El almacenamiento de archivos no guardó {ruta} ({(int)respuesta.StatusCode}).");
            }
        }

        public async Task<Stream> DownloadFromAzure(long idDocumento, long idTipoEntidad, ArchivoSelectionData archivo)
        {
            // The path comes from the file's record, so a file of another document fails before
            // any request is sent.
            var ruta = Ruta(idDocumento, idTipoEntidad, archivo);
            var respuesta = await Http.GetAsync(Direccion(ruta)).ConfigureAwait(false);
            if (!respuesta.IsSuccessStatusCode)
            {
                respuesta.Dispose();
                throw new BusinessException($"No se encontró el archivo {archivo.NombreDelArchivo} en el almacenamiento.");
            }
            // Copied into memory so the response can be disposed; the caller gets a seekable
            // stream at position 0 and owns it.
            var copia = new MemoryStream();
            using (respuesta)
                await respuesta.Content.CopyToAsync(copia).ConfigureAwait(false);
            copia.Position = 0;
            return copia;
        }

        public void DeleteFromAzure(long idDocumento, long idTipoEntidad, ArchivoSelectionData archivo)
        {
            var ruta = Ruta(idDocumento, idTipoEntidad, archivo);
            // A 404 is accepted, so deleting content that is already gone does not fail.
            using (var respuesta = Http.DeleteAsync(Direccion(ruta)).ConfigureAwait(false).GetAwaiter().GetResult())
                if (!respuesta.IsSuccessStatusCode && (int)respuesta.StatusCode != 404)
                    throw new BusinessException($"El almacenamiento de archivos no borró {archivo.NombreDelArchivo} ({(int)respuesta.StatusCode}).");
        }

        #endregion

        #region Records

        private CommonFacade FacadeRequerida => Facade ?? throw new ErrorDeProgramacionException("ArchivosCommonMgr sin Facade.");

        private string Ruta(long idDocumento, long idTipoEntidad, ArchivoSelectionData archivo)
        {
            // The record must match the file, the document and the kind of entity; a missing row
            // or a null Ruta raises the BusinessException.
            using (var ctx = FacadeRequerida.AbrirContexto())
                return ctx.Escalar("SELECT Ruta FROM Archivo WHERE IDArchivo = @id AND IDDocumento = @doc AND IDTipoEntidad = @tipo",
                    new { id = archivo.Ref, doc = idDocumento, tipo = idTipoEntidad }) as string
                    ?? throw new BusinessException($"El archivo {archivo.NombreDelArchivo} no es de este documento.");
        }

        /// <summary>The name of the kind of entity (its files are kept under it).</summary>
        public string ObtenerNombreEntidad(long idTipoEntidad)
        {
            // Without a Facade, kind 7 gives "Entidad7", so the same name is used every time.
            if (Facade == null)
                return "Entidad" + idTipoEntidad.ToString(CultureInfo.InvariantCulture);
            using (var ctx = Facade.AbrirContexto())
                return ctx.Escalar("SELECT Nombre FROM TipoEntidad WHERE IDTipoEntidad = @id", new { id = idTipoEntidad }) as string
                    ?? "Entidad" + idTipoEntidad.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The page (from 1; 100 a page) of the files of the document, in the order they were added, the deleted ones included.</summary>
        public List<Archivo> ObtenerArchivosDeDocumento(long idTipoEntidad, long idDocumento, int pagina)
        {
            // Example: pagina 3 gives an offset of 200, so rows 201 to 300 by IDArchivo; a page of
            // 0 or below reads as page 1.
            return FacadeRequerida.GetObjects<Archivo>($@"IDArchivo IN (SELECT IDArchivo FROM Archivo WHERE IDTipoEntidad = @tipo AND IDDocumento = @doc
                    ORDER BY IDArchivo LIMIT {ArchivosPorPagina} OFFSET @salto)",
                new { tipo = idTipoEntidad, doc = idDocumento, salto = (Math.Max(pagina, 1) - 1) * ArchivosPorPagina }, null, true, true);
        }

        public void AddToDB(long idDocumento, long idTipoEntidad, DateTime fecha, string nombre, string descripcion, long ticks, string ruta)
        {
            if (string.IsNullOrWhiteSpace(nombre))
                throw new BusinessException("El archivo no tiene nombre.");
            // The creating user is stored as 0 when the context has no user.
            using (var ctx = FacadeRequerida.AbrirContexto())
                ctx.Ejecutar(@"INSERT INTO Archivo (IDTipoEntidad, IDDocumento, Nombre, Descripcion, Ruta, FechaCreacion, UsrCreacion)
                    VALUES (@idTipoEntidad, @idDocumento, @nombre, @descripcion, @ruta, @fecha, @usuario)",
                    new { idTipoEntidad, idDocumento, nombre, descripcion, ruta, fecha, usuario = ctx.Usuario?.ID ?? 0 });
        }

        public void DeleteFromDB(long idDocumento, long idTipoEntidad, ArchivoSelectionData archivo)
        {
            // Only marks the row as deleted: it stays in the table and in
            // ObtenerArchivosDeDocumento. The content is removed separately by DeleteFromAzure.
            using (var ctx = FacadeRequerida.AbrirContexto())
                ctx.Ejecutar("UPDATE Archivo SET Borrado = 1 WHERE IDArchivo = @id AND IDDocumento = @doc AND IDTipoEntidad = @tipo",
                    new { id = archivo.Ref, doc = idDocumento, tipo = idTipoEntidad });
        }

        public void UpdateDescription(long idArchivo, string descripcion)
        {
            using (var ctx = FacadeRequerida.AbrirContexto())
                ctx.Ejecutar("UPDATE Archivo SET Descripcion = @descripcion WHERE IDArchivo = @id", new { descripcion, id = idArchivo });
        }

        #endregion

        #region Files of a document not saved yet

        public void StoreFileInMemory(string rutaTemporal, string nombre, string descripcion, DateTime fecha, string ticks)
        {
            // The ticks in Dato5 tie this file to its stream and become the prefix of its stored
            // name.
            FilesToAdd.Add(new Archivo { Nombre = nombre, Descripcion = descripcion, FechaCreacion = fecha, Ruta = rutaTemporal, Dato5 = ticks });
        }

        public void StoreFileEntityInMemory(long idTipoEntidad)
        {
            FileEntityToAdd.Add(idTipoEntidad);
        }

        public void StorePendingFileStream(Stream contenido, string ticks)
        {
            PendingFileStream.Add(new ArchivoPendiente(contenido, ticks));
        }

        public void UpdatePendingFileDescription(string nombre, string descripcion)
        {
            // Matches by name, so every waiting file with that name gets the description.
            foreach (var archivo in FilesToAdd.Where(x => x.Nombre == nombre))
                archivo.Descripcion = descripcion;
        }

        /// <summary>
        /// The document was saved with this ID: its waiting files are recorded and stored under it
        /// (kind of entity\ID\ticks name) and no longer wait.
        /// </summary>
        public void InsertNewDocID(long idDocumento)
        {
            for (int i = 0; i < FilesToAdd.Count; i++)
            {
                var archivo = FilesToAdd[i];
                // With an empty FileEntityToAdd this is 0, and ObtenerNombreEntidad names that
                // kind.
                var idTipoEntidad = FileEntityToAdd.Count > i ? FileEntityToAdd[i] : FileEntityToAdd.FirstOrDefault();
                var pendiente = PendingFileStream.FirstOrDefault(x => x.Ticks == archivo.Dato5);
                // A file whose ticks match no stream is neither uploaded nor recorded, and the
                // Clear below drops it.
                if (pendiente == null)
                    continue;
                // Example: kind "Tipo", document 12, ticks "5" and name "a.pdf" give
                // "Tipo\12\5a.pdf"; Direccion turns the backslashes into slashes.
                var ruta = ObtenerNombreEntidad(idTipoEntidad) + "\\" + idDocumento.ToString(CultureInfo.InvariantCulture) + "\\" + archivo.Dato5 + archivo.Nombre;
                // The upload runs before the insert, so a failed upload throws before any row
                // points at it. Any exception stops the loop and leaves all three lists untouched,
                // including the files already stored.
                SubirBlobAsync(pendiente.Stream, ruta).ConfigureAwait(false).GetAwaiter().GetResult();
                AddToDB(idDocumento, idTipoEntidad, archivo.FechaCreacion, archivo.Nombre, archivo.Descripcion,
                    long.Parse(archivo.Dato5, CultureInfo.InvariantCulture), ruta);
            }
            // Clearing the lists is what ends the waiting; the streams are not disposed here.
            FilesToAdd.Clear();
            FileEntityToAdd.Clear();
            PendingFileStream.Clear();
        }

        #endregion
    }
}
