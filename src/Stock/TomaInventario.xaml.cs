/*
 * Loads an inventory with its warehouse and its count lines. The user changes the counted units in
 * the grid, or adds one unit for each scanned barcode, and the lines are saved through the facade
 * by the inventory's id. SoloLectura is fixed in the constructor. It is true when the caller asks
 * for it or when the inventory already has a regularisation date, and it disables input, both
 * buttons and saving. Regularising first stores the count, then opens the regularisation screen
 * with the same lines and closes this one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// The count of an inventory: each SKU of its warehouse with its stock when the count started
    /// and the units counted, typed in the grid or added one by one by scanning their code. The
    /// count is saved, or saved and taken to its regularisation. A regularised inventory (or one
    /// opened read-only) is only shown.
    /// </summary>
    public partial class TomaInventario : CasoUso
    {
        /// <summary>
        /// The save calls take this id rather than the loaded entity.
        /// </summary>
        private readonly EntityID<Inventario> _idInventario;

        public Inventario Inventario { get; private set; }

        public ObservableCollection<InventarioSKUSelectionData> Lineas { get; private set; }

        public bool SoloLectura { get; private set; }

        public TomaInventario(IIPointApp app, EntityID<Inventario> inventario, bool soloLectura)
            : base(app)
        {
            _idInventario = inventario;
            Inventario = Facade.GetObjectByID<Inventario>(inventario.ID, _QueryHelper, false, x => x.Deposito);
            // A regularisation date makes the screen read-only whatever the caller passed.
            SoloLectura = soloLectura || Inventario.FechaRegularizacion.HasValue;
            Lineas = new ObservableCollection<InventarioSKUSelectionData>(Facade.GetLineasInventario(inventario, _QueryHelper));
            Titulo = "Toma de inventario";
            InitializeComponent();

            // Set after InitializeComponent, because the named controls exist only from then on.
            TxtCodigo.IsEnabled = !SoloLectura;
            ColContada.ReadOnly = SoloLectura;
            BtnGuardar.IsEnabled = !SoloLectura;
            BtnRegularizar.IsEnabled = !SoloLectura;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // In read-only mode nothing is stored, and the method returns true, as it does after a
            // real save.
            if (SoloLectura)
                return true;
            Facade.SaveConteoInventario(_idInventario, Lineas.ToList(), _QueryHelper);
            return true;
        }

        private void TxtCodigo_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter with some non-blank text starts a lookup.
            if (e.Key != Key.Enter || StringUtils.IsNullOrWhiteSpace(TxtCodigo.Text))
                return;
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // The code is trimmed for the lookup, but the not-found message shows the text
                    // as typed.
                    SKUEmpresa sku = Facade.GetSKUEmpresaByCodigoBarras(TxtCodigo.Text.Trim(), queryHelper: _QueryHelper);
                    if (sku == null)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, StringUtils.FormatString("No se encontró el artículo {0}.", TxtCodigo.Text), wait);
                        return;
                    }
                    // A SKU already listed gets one more unit. A SKU that is not listed is first
                    // added as a new line, whose ID and IDSKUEmpresa are both the SKU's id.
                    InventarioSKUSelectionData linea = Lineas.FirstOrDefault(x => x.IDSKUEmpresa == sku.ID);
                    if (linea == null)
                    {
                        linea = new InventarioSKUSelectionData
                        {
                            ID = sku.ID,
                            IDSKUEmpresa = sku.ID,
                            CodigoSKU = sku.CodigoInterno != null ? sku.CodigoInterno.CodigoBarras : null,
                            Nombre = sku.SKU != null ? sku.SKU.Nombre : null
                        };
                        Lineas.Add(linea);
                    }
                    linea.CantidadContada++;
                    // ObservableCollection reports only added and removed items, not a changed
                    // count inside a line, so the grid is refreshed here.
                    GrdLineas.RefreshData();
                    IsModified = true;
                    // The box is cleared only after a successful scan, so an unknown code stays in
                    // it to be corrected.
                    TxtCodigo.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or the update goes to the shared handler instead of
                // escaping the key event.
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnRegularizar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // The count is stored before the regularisation screen opens. IsModified is
                    // then cleared, so the Close below does not meet pending changes.
                    Facade.SaveConteoInventario(_idInventario, Lineas.ToList(), _QueryHelper);
                    IsModified = false;
                    // The new screen gets the loaded inventory and a new list holding the same
                    // line objects.
                    App.Attach(new RegularizacionInventario(App, Inventario, Lineas.ToList()), ContainerWindow, wait);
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
