/*
 * Lists the stored images as thumbnails and adds new ones from a file the user picks: the file's
 * bytes and a PNG thumbnail decoded from them are saved through the facade, and the new image goes
 * to the top of the list. In selection mode the list allows several choices unless the limit is
 * one. The select button checks the count against maxImagenes and closes with the chosen images in
 * SelectedItems. With a limit of one a double click selects as well.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// The stored images, as thumbnails, where new ones are added from a file. As a selection
    /// (isSelection) it ends with the images chosen, at most maxImagenes of them (0: any number).
    /// </summary>
    public partial class MtoImagenes : CasoUso
    {
        /// <summary>
        /// Width in pixels the thumbnails are decoded to; with only the width set, the height keeps
        /// the image's proportions.
        /// </summary>
        private const int LadoThumbnail = 120;

        private readonly bool _isSelection;
        private readonly int _maxImagenes;

        public ObservableCollection<ImagenSelectionData> Imagenes { get; private set; }

        public List<ImagenSelectionData> SelectedItems { get; private set; }

        public MtoImagenes(IIPointApp app, bool isSelection = false, QueryHelper qHelper = null, int maxImagenes = 0)
            : base(app)
        {
            if (qHelper != null)
            {
                // The caller's context is used, and the page is told not to dispose it when it
                // closes.
                _QueryHelper = qHelper;
                DisposeContextOnClosed = false;
            }
            IsModificationControlEnabled = false;
            _isSelection = isSelection;
            _maxImagenes = maxImagenes;
            SelectedItems = new List<ImagenSelectionData>();
            // An ObservableCollection, so the Insert in BtnAgregar_Click shows up in the list
            // without a reload.
            Imagenes = new ObservableCollection<ImagenSelectionData>(Facade.GetImagenes(_QueryHelper));
            Titulo = Labels.MtoImagenes_Title;
            InitializeComponent();

            BtnSeleccionar.Visibility = isSelection ? Visibility.Visible : Visibility.Collapsed;
            // A limit of 0 means any number, so it allows several choices as well; only a limit of
            // 1 forces a single choice.
            LstImagenes.SelectionMode = isSelection && maxImagenes != 1 ? SelectionMode.Extended : SelectionMode.Single;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        private void BtnAgregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var dialogo = new OpenFileDialog { Filter = "Imágenes|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
                    // The wait cursor is suspended while the modal file dialog is open and
                    // restored afterwards.
                    wait.TemporaryDispose();
                    bool elegido = dialogo.ShowDialog(ContainerWindow) == true;
                    wait.TemporaryUnDispose();
                    if (!elegido)
                        return;

                    byte[] imagen = File.ReadAllBytes(dialogo.FileName);
                    byte[] thumbnail;
                    // A file that cannot be decoded shows the load error and nothing is saved.
                    try
                    {
                        thumbnail = CrearThumbnail(imagen);
                    }
                    catch (Exception)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.MtoImagenes_LoadError, wait);
                        return;
                    }

                    ImagenSelectionData nueva = Facade.AgregarImagen(imagen, thumbnail, _QueryHelper);
                    Imagenes.Insert(0, nueva);
                    LstImagenes.SelectedItem = nueva;
                    MessageHandler.ShowInformationMessage(ContainerWindow, Labels.MtoImagenes_AsociacionOK, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private static byte[] CrearThumbnail(byte[] imagen)
        {
            var bitmap = new BitmapImage();
            using (var origen = new MemoryStream(imagen))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the MemoryStream can be
                // disposed right after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.DecodePixelWidth = LadoThumbnail;
                bitmap.StreamSource = origen;
                bitmap.EndInit();
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var destino = new MemoryStream())
            {
                encoder.Save(destino);
                return destino.ToArray();
            }
        }

        private void LstImagenes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click acts as the select button only when a single image is allowed.
            if (_isSelection && _maxImagenes == 1)
                BtnSeleccionar_Click(sender, e);
        }

        private void BtnSeleccionar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var elegidas = LstImagenes.SelectedItems.Cast<ImagenSelectionData>().ToList();
                    if (!elegidas.Any())
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, "Debe seleccionar una imagen.", wait);
                        return;
                    }
                    // The count is checked only with a limit above 0: with a limit of 3 and 4
                    // chosen, the message shows and the page stays open.
                    if (_maxImagenes > 0 && elegidas.Count > _maxImagenes)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString("Puede seleccionar hasta {0} imágenes.", _maxImagenes), wait);
                        return;
                    }
                    SelectedItems = elegidas;
                    CasoResult = true;
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
