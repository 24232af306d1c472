/*
 * A WPF user control that lists, uploads, downloads, deletes and describes the files attached to
 * one entity through an ArchivosCommonMgr. It works in two modes: when Actual is already saved or
 * IDDocumento is nonzero, calls go straight to the database and blob storage keyed by
 * IDTipoEntidad and IDDocumento. Otherwise files wait in the manager's in-memory pending lists,
 * and the NewDocID setter hands over the id once it exists. btnRefrescar_Click rebuilds the grid
 * from whichever source applies, and most actions end by calling it. Selection fills the parallel
 * arrays PathActuales and FileStreams, which upload reads index by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Interfaces;
using MileLio.Entities.Archivos;
using MileLio.Commons.Utils;
using Microsoft.Win32;
using MileLio.Common.BL;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for ArchivosControl.xaml
    /// </summary>
    public partial class ArchivosControl : UserControl
    {
        /// <summary>
        /// Page number passed to ObtenerArchivosDeDocumento. It starts at 0; the next button raises
        /// it by one, and the back button never lets it drop below 1.
        /// </summary>
        private int _PaginaActual;
        /// <summary>
        /// Parallel to _PathActual: the stream at index i is the content of the file named at index
        /// i, as both come from the same dialog.
        /// </summary>
        private Stream[] _FileStreams;
        private string[] _PathActual;
        private string _TipoEntidad;
        /// <summary>
        /// True while the open-file dialog is showing, so leaving the popup with the mouse does not
        /// schedule it to close during selection.
        /// </summary>
        private bool estaSeleccionando;

        /// <summary>
        /// Counts only files not marked as deleted; it is shown in txtCantidad.
        /// </summary>
        private int _ElementosCargados;
        /// <summary>
        /// Counts every record the current page returned, deleted ones included, so the next button
        /// can tell whether the page was full.
        /// </summary>
        private int _RegistrosPagina;
        
        private ArchivosCommonMgr _ArchivosManager;

        /// <summary>
        /// Replaced by a new list on each refresh; FileAmount reads it, and FileNameExists reads
        /// the grid's source, which is the same list.
        /// </summary>
        private List<ArchivoSelectionData> LstArchivos { get; set; }

        /// <summary>
        /// Static, so every instance shares one value; it is set when IDTipoEntidad changes and
        /// again at each upload, and it becomes the first segment of a stored file's path.
        /// </summary>
        public static string TipoEntidad { get; set; }

        public string[] PathActuales
        {
            get { return _PathActual; }
            set { _PathActual = value; }
        }

        public Stream[] FileStreams
        {
            get { return _FileStreams; }
            set { _FileStreams = value; }
        }

        public int PaginaActual
        {
            get { return _PaginaActual; }
            set { _PaginaActual = value; }
        }

        public int ElementosCargados
        {
            get { return _ElementosCargados; }
            set { _ElementosCargados = value; }
        }

        public long IDTipoEntidad
        {
            get { return (long)this.GetValue(IDTipoEntidadProperty); }
            set { this.SetValue(IDTipoEntidadProperty, value); }
        }

        public int FileAmount
        {
            get
            {
                return LstArchivos.Count;
            }
        }

        /// <summary>
        /// The getter returns the ID of Actual. The setter forwards a nonzero id to the manager
        /// only when the manager exists and is initialized; a zero is ignored.
        /// </summary>
        public long NewDocID
        {
            get
            {
                return Actual.ID;
            }
            set
            {
                if (ArchivosManager == null) return; 
                else if (ArchivosManager.Initialized == false) return;
                else if (value != 0)
                {
                    ArchivosManager.InsertNewDocID(value);
                    
                }
            }
        }

        public long IDDocumento
        {
            get { return (long) this.GetValue(IDDocumentoProperty); }
            set { this.SetValue(IDDocumentoProperty, value); }
        }

        public IIPointApp App
        {
            get { return (IIPointApp) this.GetValue(AppProperty); }
            set { this.SetValue(AppProperty, value); }
        }
        public ISTEntity Actual
        {
            get { return (ISTEntity) this.GetValue(ActualProperty); }
            set { this.SetValue(ActualProperty, value); }
        }


        #region Dependency properties

        /// <summary>
        /// Its change callback is empty, so changing the document id does not reload the grid by
        /// itself; callers use RefreshData.
        /// </summary>
        public static readonly DependencyProperty IDDocumentoProperty =
            DependencyProperty.Register("IDDocumento", typeof (long), typeof (ArchivosControl),
                                        new PropertyMetadata(0L, IDDocumentoPropertyChanged));

        /// <summary>
        /// Each change resolves the entity's name into the static TipoEntidad through the manager.
        /// </summary>
        public static readonly DependencyProperty IDTipoEntidadProperty =
            DependencyProperty.Register("IDTipoEntidad", typeof (long), typeof (ArchivosControl),
                                        new PropertyMetadata(0L, IDTipoEntidadPropertyChanged));
        

        public static readonly DependencyProperty AppProperty =
            DependencyProperty.Register("App", typeof (IIPointApp), typeof (ArchivosControl));

        public static readonly DependencyProperty ActualProperty =
            DependencyProperty.Register("Actual", typeof(ISTEntity), typeof(ArchivosControl));

        #endregion

        #region Constructor

        public ArchivosControl()
        {
            // In the designer only the XAML is loaded, so no manager is created and LstArchivos
            // stays null.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                InitializeComponent();
            }
            else
            {
                try
                {
                    // Each control has its own manager, so the pending files of one are kept apart
                    // from another's. If construction fails it stays null, and each handler returns
                    // early on null or on Initialized false.
                    ArchivosManager = new ArchivosCommonMgr("ipointblobcontainer");
                }
                catch (Exception)
                {
                    ArchivosManager = null;
                }

                InitializeComponent();
                estaSeleccionando = false;
                LstArchivos = new List<ArchivoSelectionData>();


                // Binds the grid to an empty list so it has a source before the first refresh.
                archivosGrid.ItemsSource = LstArchivos;
            }
        }
        public ArchivosCommonMgr ArchivosManager
        {
            get { return _ArchivosManager; }
            set { _ArchivosManager = value; }
        }


        #endregion

        #region Events
        public event EventHandler Load;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Loads the list on load and hides the download button when no saved document id is set.
        /// </summary>
        private void ArchivosControl_Load(object o, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                e.Handled = true;
                return;
            }

            btnRefrescar_Click(o, e);
            if (IDDocumento <= 0)
            {
                btnDownload.IsVisible = false;
            }

        }

        /// <summary>
        /// Unlike the NewDocID setter, this neither checks the manager for null or Initialized nor
        /// filters out a zero id.
        /// </summary>
        public void GotIDEvent(long entityID)
        {
            ArchivosManager.InsertNewDocID(entityID);
        }

        public void RefreshData()
        {
            btnRefrescar_Click(null, null);
        }

        /// <summary>
        /// Rebuilds the grid rows: saved documents are read one page at a time from the manager;
        /// new ones are read from its FilesToAdd list. In both cases rows marked Borrado are left
        /// out.
        /// </summary>
        private void btnRefrescar_Click(object sender, RoutedEventArgs e)
        {
            VaciarGridControl();
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            // The facade must be set before any manager query below.
            ArchivosManager.Facade = App.Facade;
            ElementosCargados = 0;
            _RegistrosPagina = 0;
            txtCantidad.Content = ElementosCargados;
            var list = new List<ArchivoSelectionData>();

            // Example: a new entity with IDDocumento 0 takes the pending branch; a saved entity,
            // or any entity with IDDocumento 5, queries storage.
            if (!Actual.IsNewEntity() || IDDocumento != 0)
            {
                var listaArchivos = ArchivosManager.ObtenerArchivosDeDocumento(IDTipoEntidad, IDDocumento, PaginaActual);
                foreach (var archivo in listaArchivos)
                {
                    _RegistrosPagina++;
                    if (archivo.Borrado == false)
                    {
                        var archselect = new ArchivoSelectionData(archivo.IDArchivo, archivo.UsrCreacion, archivo.Nombre, archivo.Descripcion, archivo.FechaCreacion);
                        ElementosCargados++;
                        list.Add(archselect);
                    }
                }
            }
            else
            {
                foreach (var archivo in ArchivosManager.FilesToAdd)
                {
                    if (archivo.Borrado == false)
                    {
                        var archselect = new ArchivoSelectionData(archivo.IDArchivo, archivo.UsrCreacion, archivo.Nombre, archivo.Descripcion, archivo.FechaCreacion);
                        ElementosCargados++;
                        list.Add(archselect);
                    }
                }
            }

            txtCantidad.Content = ElementosCargados;
            // Both the field and the grid source get the new list, so FileNameExists and
            // FileAmount see the rows just loaded.
            LstArchivos = list;
            archivosGrid.ItemsSource = list;
        }

        /// <summary>
        /// Example: a page that returned 100 records, 3 of them deleted, shows 97 rows but still
        /// advances; a page with 99 records stays put.
        /// </summary>
        private void btnSiguiente_Click(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            // Moves to the next page only when the page shown held exactly 100 records.
            if (_RegistrosPagina == 100)
            {
                PaginaActual++;
                txtPagina.Content = PaginaActual;
                btnRefrescar_Click(null, null);
            }
        }

        /// <summary>
        /// Example: on page 1 the value drops to 0 and is clamped back to 1; on page 3 it becomes
        /// 2. Both branches reload the grid.
        /// </summary>
        private void btnAtras_Click(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            PaginaActual--;
            if (PaginaActual <= 0)
            {
                PaginaActual = 1;
                txtPagina.Content = PaginaActual;
                btnRefrescar_Click(null, null);
            }
            else
            {
                txtPagina.Content = PaginaActual;
                btnRefrescar_Click(null, null);
            }
        }

        private void btnSeleccion_Click(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            txtInformacion.Text = "";
            // Cleared first so that a cancelled dialog leaves it null, and Button_Click then skips
            // the upload.
            PathActuales = null;
            OpenFileDialog opfileD = new OpenFileDialog();
            estaSeleccionando = true;

            opfileD.Filter = "All files|*.*";
            opfileD.Multiselect = true;


            bool? result = opfileD.ShowDialog();
            estaSeleccionando = false;
            if (result.GetValueOrDefault())
            {
                // SafeFileNames holds names without their folders; these names are what gets
                // stored and compared for duplicates.
                PathActuales = opfileD.SafeFileNames;
                foreach (var path in PathActuales)
                {
                    // Puts " - " between names but none after the last. Example: a.txt and b.txt
                    // append " a.txt - b.txt"; the text is cleared only on upload or cancel.
                    var comma = path == PathActuales[PathActuales.Length - 1] ? "" : " - ";
                    txtNombreArchivo.Text += " " + path + comma;
                }
                // OpenFiles returns the streams in the same order as the names, which keeps the
                // two arrays aligned.
                FileStreams = opfileD.OpenFiles();
                estaSeleccionando = false;
            }
        }


        /// <summary>
        /// Uploads each selected file whose name is not already in the grid and shows a message for
        /// each duplicate. SubirArchivo is async void, so each call returns at its first await and
        /// the loop moves on. For saved documents the database row is added before that await; the
        /// pending path has no await and finishes inside the call.
        /// </summary>
        private void btnSubir_Click(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            if (PathActuales == null || FileStreams == null) return;

            for (int i = 0; i < PathActuales.Length; i++)
            {
                if (!FileNameExists(PathActuales[i]))
                {
                    SubirArchivo(FileStreams[i], PathActuales[i], DateTime.Now);
                }
                else
                {
                    using (var wait = new WaitCursorHelper(this))
                        MessageHandler.ShowInformationMessage(Application.Current.MainWindow, "Ya existe un archivo con el mismo nombre", wait);
                }
            }

            btnRefrescar_Click(null, null);
            // Only the streams are cleared, so a later upload without a new selection stops at the
            // null check above.
            FileStreams = null;

            txtDescArchivo.Text = String.Empty;
            txtNombreArchivo.Text = String.Empty;
        }

        /// <summary>
        /// Uses string equality, so the check is exact and case-sensitive, and it only sees the
        /// rows of the page currently loaded.
        /// </summary>
        private bool FileNameExists(string name)
        {
            var list = archivosGrid.ItemsSource as List<ArchivoSelectionData>;
            if (list.Exists(x => x.NombreDelArchivo == name))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Discards the current selection so a later upload has no streams to use.
        /// </summary>
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;
            PathActuales = new string[10];
            FileStreams = null;
            
            txtNombreArchivo.Text = "";
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resets only the counter; the grid rows themselves are replaced at the end of the
        /// refresh.
        /// </summary>
        private void VaciarGridControl()
        {
            ElementosCargados = 0;
        }

        /// <summary>
        /// Stores one file either in the database and blob storage or in the manager's pending
        /// lists. A failed connection test throws into the catch block, which shows a generic error
        /// message.
        /// </summary>
        private async void SubirArchivo(Stream File, string filename, DateTime tiempo)
        {
            try
            {
                ArchivosManager.Facade = App.Facade;
                TipoEntidad = ArchivosManager.ObtenerNombreEntidad(IDTipoEntidad);
                
                // Tests the field, not the File parameter.
                if (FileStreams != null)
                {
                    if (!Actual.IsNewEntity() || IDDocumento != 0)
                    {
                        var tick = tiempo.Ticks;
                        // Example: with entity name T, IDDocumento 42, ticks 638000000000000000
                        // and file a.pdf, the path is T\42\638000000000000000a.pdf; the tick
                        // prefix keeps same-named uploads apart.
                        var pathreal = TipoEntidad + "\\" + IDDocumento + "\\" + tick + filename;
                        if (ArchivosManager.TestAzureConnection())
                        {
                            // The database row is written before the blob upload starts.
                            ArchivosManager.AddToDB(IDDocumento, IDTipoEntidad, tiempo, filename, txtDescArchivo.Text, tick, pathreal);
                            await ArchivosManager.SubirBlobAsync(File, pathreal);
                        }
                        else
                            throw new Exception();

                    }
                    else
                    {
                        if (ArchivosManager.TestAzureConnection())
                        {
                            var tickString = tiempo.Ticks.ToString();
                            // Uses 0 in place of the document id, since none exists yet; the tick
                            // string also keys the pending stream below.
                            var pathtemp = TipoEntidad + "\\0\\" + tickString + filename;
                            ArchivosManager.StoreFileInMemory(pathtemp, filename, txtDescArchivo.Text, tiempo, tickString);
                            ArchivosManager.StoreFileEntityInMemory(IDTipoEntidad);
                            ArchivosManager.StorePendingFileStream(File, tickString);
                        }
                        else
                            throw new Exception();
                    }

                    using (var wait = new WaitCursorHelper(this))
                        MessageHandler.ShowInformationMessage(Application.Current.MainWindow, "Se subió con éxito", wait);
                }
                else
                {
                    using (var wait = new WaitCursorHelper(this))
                        MessageHandler.ShowErrorMessage(Application.Current.MainWindow, "No se seleccionó el archivo", wait);
                }
            
            }
            catch (Exception)
            {
                using (var wait = new WaitCursorHelper(this))
                    MessageHandler.ShowErrorMessage(Application.Current.MainWindow, "Hubo un error con subir el archivo", wait);
            }
        }

        #endregion
        #region DependencyRoutedEvents
        /// <summary>
        /// A static callback: it reaches the instance through o. With a null manager, the ?.
        /// operator sets TipoEntidad to null.
        /// </summary>
        private static void IDTipoEntidadPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var valor = (long)e.NewValue;
            TipoEntidad = ((ArchivosControl)o).ArchivosManager?.ObtenerNombreEntidad(valor);
        }

        private static void IDDocumentoPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
        /// <summary>
        /// A double-click downloads the selected file only for an entity that is already saved.
        /// </summary>
        private void FileGrid_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tableGrid.SelectedRows.Count > 0)
                if (!Actual.IsNewEntity())
                    btnDownload_ItemClick(sender, e);
        }

        /// <summary>
        /// Asks for confirmation, then deletes the first selected row. Saved documents lose the
        /// blob and then the database row. Pending files are removed from FileEntityToAdd,
        /// FilesToAdd (matched by name and creation time) and PendingFileStream.
        /// </summary>
        private void btnBorrar_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {

                if (ArchivosManager == null) return;
                if (ArchivosManager.Initialized == false) return;

                using (var wait = new WaitCursorHelper(this))
                {
                    var confirmMessageBox = MessageHandler.ShowConfirmationMessage(Application.Current.MainWindow, "¿Desea borrar el archivo?", wait, "Si", "No");
                    if (confirmMessageBox)
                    {
                        if (!Actual.IsNewEntity() || IDDocumento != 0)
                        {
                            var arch = (ArchivoSelectionData) tableGrid.SelectedRows[0];
                            ArchivosManager.DeleteFromAzure(IDDocumento, IDTipoEntidad, arch);
                            ArchivosManager.DeleteFromDB(IDDocumento, IDTipoEntidad, arch);
                        }
                        else
                        {
                            var arch = (ArchivoSelectionData) tableGrid.SelectedRows[0];
                            ArchivosManager.FileEntityToAdd.RemoveAt(0);
                            var file = ArchivosManager.FilesToAdd.Find(x => x.Nombre == arch.NombreDelArchivo && x.FechaCreacion == arch.FechaDeSubida);
                            ArchivosManager.FilesToAdd.Remove(file);
                            ArchivosManager.PendingFileStream.RemoveAll(ps => ps.Ticks == file.Dato5);
                        }
                        

                    }



                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }

            // Outside the try block, so the grid reloads even when the deletion was declined or
            // failed.
            btnRefrescar_Click(null, null);

        }

        /// <summary>
        /// Downloads the selected blob and writes it to a path the user picks.
        /// </summary>
        private async void btnDownload_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Actual.IsNewEntity() || IDDocumento != 0)
                {
                    var arch = (ArchivoSelectionData) tableGrid.SelectedRows[0];
                    var savefile = new SaveFileDialog();
                    string extension = Path.GetExtension(arch.NombreDelArchivo);
                    // Example: for report.final.pdf the extension is .pdf, so the filter is
                    // "PDF|*.pdf" and the suggested name, split at the first dot, is report.
                    string stringext = extension.ToUpper().Replace(".", string.Empty) + "|*" + extension;
                    savefile.Filter = stringext;
                    var nombre = @arch.NombreDelArchivo;

                    // The download is awaited before the save dialog opens, so the stream is ready
                    // when the user confirms.
                    var stream = await ArchivosManager.DownloadFromAzure(IDDocumento, IDTipoEntidad, arch);
                    savefile.FileName = nombre.Split('.')[0];
                    if (savefile.ShowDialog().GetValueOrDefault())
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            stream.CopyTo(memoryStream);
                            memoryStream.Position = 0;
                            // Copying into a MemoryStream lets WriteAllBytes write the whole file
                            // in a single call.
                            System.IO.File.WriteAllBytes(savefile.FileName, memoryStream.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Chains selection and upload; the upload is skipped when the dialog was cancelled,
        /// because PathActuales is then null.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            btnSeleccion_Click(sender, e);
            if (PathActuales != null)
                btnSubir_Click(sender, e);
        }

        /// <summary>
        /// Closing runs on a worker thread so the one-second delay does not block the UI.
        /// </summary>
        private void SeleccionPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!estaSeleccionando)
            {
                Thread thread = new Thread(ClosePopup);
                thread.Start();
            }
        }

        private void ClosePopup()
        {
            Thread.Sleep(1000);
            // The popup belongs to the UI thread, so the change is marshalled through the
            // Dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                SeleccionPopup.IsOpen = false;
            });
        }

        /// <summary>
        /// Saves an edited description: for saved documents only rows with a nonzero Ref are
        /// updated; pending files are matched by name.
        /// </summary>
        private void TextEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ArchivosManager == null) return;
            if (ArchivosManager.Initialized == false) return;

            var txtInfo = sender as TextEdit;
            var cell = txtInfo.DataContext as EditGridCellData;
            var archsel = cell.Row as ArchivoSelectionData;
            var textContent = txtInfo.Text;
            archsel.Descripcion = textContent;
            if (!Actual.IsNewEntity() || IDDocumento != 0)
            {
                if (archsel.Ref != 0)
                {
                    ArchivosManager.UpdateDescription(archsel.Ref, archsel.Descripcion);
                }
            }
            else
            {
                ArchivosManager.UpdatePendingFileDescription(archsel.NombreDelArchivo, archsel.Descripcion);
            }

        }

        /// <summary>
        /// Fills the editor with the row's description when the cell's editor loads.
        /// </summary>
        private void TextEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var txtInfo = sender as TextEdit;
            var cell = txtInfo.DataContext as EditGridCellData;
            var archsel = cell.Row as ArchivoSelectionData;
            if (archsel != null)
            {
                txtInfo.Text = archsel.Descripcion;
            }
        }

    }
}
