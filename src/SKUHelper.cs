/*
 * Adds hidden, read-only unbound columns to a DevExpress grid, both a fixed set and one per
 * CategoriaProducto, and lets callers or a bar submenu switch which of them are visible. The
 * constructor caches CategoriaProducto, Temporada and UnidadGestion entities from PrincipalBase
 * into dictionaries keyed by ID, creates every column at once, and hooks two grid events. Loaded
 * builds the submenu of management units, and CustomUnboundColumnData forwards to the abstract
 * method through which a subclass fills the cell values. Picking a submenu entry hides all
 * category columns and Talle, then shows only those belonging to the picked unit.
 */
#region Usings

using MileLio.Common.BL;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using static MileLio.Commons.Properties.EntitiesFields;

#endregion

namespace MileLio.Commons.UI
{
    /// <summary>
    /// Base class for grid helpers; a subclass must supply CustomUnboundColumnData, since every
    /// column added here is unbound and gets no value from the data source.
    /// </summary>
    public abstract class SKUHelper
    {
        #region Constants

        /// <summary>
        /// Every column this class creates has a FieldName that starts with this prefix, and all
        /// later lookups through Grid.Columns build their keys the same way, so changing it changes
        /// every key at once.
        /// </summary>
        public const string ColumnPrefix = "SKUHelper_";

        /// <summary>
        /// Used both as the field name suffix and as the visible header of TemporadaCodColumn.
        /// </summary>
        public const string Temporada_Codigo = "Temporada Cod.";
        /// <summary>
        /// Field name suffix for EsSaldoColumn, whose header comes from Property_EsSaldo instead.
        /// </summary>
        public const string ES_SALDO_FIELDNAME = "EsSaldo";

        #endregion

        #region Privated fields

        /// <summary>
        /// Diccionario de Categorias
        /// </summary>
        protected Dictionary<long, CategoriaProducto> _Categorias;

        /// <summary>
        /// Diccionario de Temporadas
        /// </summary>
        protected Dictionary<long, Temporada> _Temporadas;

        /// <summary>
        /// GridControl
        /// </summary>
        protected GridControl _Grid;

        /// <summary>
        /// Diccionario de UnidadesGestion
        /// </summary>
        protected Dictionary<long, UnidadGestion> _UnidadesGestion;

        /// <summary>
        /// Submenu that receives one button link per UnidadGestion plus a clear entry; when null,
        /// no menu is built.
        /// </summary>
        protected BarSubItem _ShowCategories;

        /// <summary>
        /// Owns the BarButtonItems; the links added to _ShowCategories refer to these items by
        /// Name, so each item must be registered here before its link.
        /// </summary>
        protected BarManager _BarManager;

        #endregion        

        #region Custom columns

        /// <summary>
        /// CustomUnboundColumnDataEvent handler
        /// </summary>        
        /// <param name="e">Event params</param>
        protected abstract void CustomUnboundColumnData(GridColumnDataEventArgs e);

        #endregion

        #region Class properties

        /// <summary>
        /// Read-only access to the grid the columns were added to; ExceptionHandler also receives
        /// it.
        /// </summary>
        public GridControl Grid
        {
            get { return _Grid; }
        }

        /// <summary>
        /// These column properties are set only once, inside LoadCategoriesColumns during
        /// construction, and keep references to the columns created there.
        /// </summary>
        public GridColumn TalleColumn { get; private set; }
        public GridColumn CalidadColumn { get; private set; }
        public GridColumn EsSaldoColumn { get; private set; }
        public GridColumn TemporadaColumn { get; private set; }
        public GridColumn ProveedorColumn { get; private set; }
        public GridColumn TemporadaCodColumn { get; private set; }
        public GridColumn UGColumn { get; private set; }
        public GridColumn TagOnColumn { get; private set; }
        public GridColumn BloqueadoColumn { get; private set; }
        public GridColumn ImportadoColumn { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// All columns exist as soon as the constructor returns, but the submenu only appears once
        /// the grid raises Loaded.
        /// </summary>
        public SKUHelper(GridControl grid, BarSubItem showCategories, BarManager barManager)
        {
            _Grid = grid;

            // ToDictionary throws on a duplicate ID, so each source collection must hold unique
            // IDs.
            _Categorias = PrincipalBase.AllCategoriasProducto.ToDictionary(x => x.ID);
            _Temporadas = PrincipalBase.AllTemporadas.ToDictionary(x => x.ID);
            // This same PrincipalBase collection is passed again to CommonFacade in Update, while
            // the item-click handler passes the cached dictionary values.
            _UnidadesGestion = PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias.ToDictionary(x => x.ID);

            _ShowCategories = showCategories;
            _BarManager = barManager;

            // Loaded can be raised more than once for a WPF element, which is why AddMenuItem
            // skips buttons whose Name is already registered.
            _Grid.Loaded += Grid_Loaded;
            _Grid.CustomUnboundColumnData += Grid_CustomUnboundColumnData;

            // Runs before any Loaded event, so the columns are present when the grid first shows.
            LoadCategoriesColumns();
        }

        #endregion        

        #region Events methods             
        
        /// <summary>
        /// Builds the submenu; a failure is reported through ExceptionHandler rather than thrown
        /// out of the event.
        /// </summary>
        private void Grid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                LoadColumnCustomizationMenu();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, Grid);
            }
        }        

        /// <summary>
        /// The grid raises this for each unbound cell it needs; exceptions from the subclass are
        /// caught here so one bad row does not escape the event.
        /// </summary>
        private void Grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            { 
                CustomUnboundColumnData(e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, Grid);
            }
        }

        /// <summary>
        /// Handles both the clear entry and the unit entries: the clear button has no Tag, so ug is
        /// null and every category column and Talle end up hidden.
        /// </summary>
        private void ShowCategories_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The editor is closed before columns are hidden.
                _Grid.View.HideEditor(); //Para evitar XtraException

                // If the clicked item is not a BarButtonItem, btn is null and the next line
                // throws, which the catch below reports.
                BarButtonItem btn = e.Item as BarButtonItem;

                UnidadGestion ug = btn.Tag as UnidadGestion;

                // Resets first, so the outcome never depends on which unit was chosen before.
                _Categorias.Values.ToList().ForEach(x => ChangeCategoryColumnVisibility(x.Nombre, false));
                ChangeCategoryColumnVisibility(Entity_Talle, false);

                // Only the categories that CommonFacade returns for this unit are shown; Talle is
                // shown only when the unit uses sizes.
                if (ug != null)
                {
                    List<CategoriaProducto> curCategories = CommonFacade.GetCategoriasDeUnidadGestion(ug, _UnidadesGestion.Values.ToList());
                    curCategories.ForEach(x => ChangeCategoryColumnVisibility(x.Nombre, true));
                    if (ug.UsaTalles)
                        ChangeCategoryColumnVisibility(Entity_Talle, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, Grid);
            }
        }

        /// <summary>
        /// Takes a bare name such as a category Nombre or Entity_Talle, without the prefix;
        /// GetColumnFieldName adds ColumnPrefix and strips spaces, dots and dashes.
        /// </summary>
        private void ChangeCategoryColumnVisibility(string fieldname, bool visible)
        {
            try
            {
                // If no column has that key, column is null and the assignment throws; the
                // exception is reported here, so a caller looping over many names still reaches
                // the rest.
                GridColumn column = Grid.Columns[GetColumnFieldName(fieldname)];

                column.Visible = visible;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, Grid);
            }
        }

        /// <summary>
        /// A null ug makes the clear entry named bsClear; any other unit gets a button named bs
        /// plus its cleaned Nombre and carries the unit in Tag for ShowCategories_ItemClick.
        /// </summary>
        private void AddMenuItem(UnidadGestion ug)
        {
            BarButtonItem subItem;

            if (ug == null)
            {
                subItem = new BarButtonItem() { Name = "bsClear", Content = ControlsLabels.SKUHelper_ClearCategories };
            }
            else
            {
                // The name is cleaned of spaces, dots, dashes, slashes and escape characters
                // before use.
                subItem = new BarButtonItem()
                {
                    Name = "bs" + ug.Nombre
                            .QuitSpaces_Dots_Dash_Slash()
                            .RemoveEscapeCharacters()
                            .ToUniversalCharacters(),
                    Content = ug.Nombre,
                    Tag = ug
                };
            }

            //Chequeo si existe el boton antes de loadearlo
            //Para evitar casi imposible error de MileLio.Commons.UI.SKUHelper Error on GetColumnFieldName  at LoadColumnCustomizationMenu
            if (_BarManager.Items.Where(x => x.Name == subItem.Name).Any())
                return; //Salgo del metodo

            // Subscribed only after the duplicate check, so a repeated Loaded never attaches the
            // handler twice.
            subItem.ItemClick += ShowCategories_ItemClick;

            // Must come before the link is added, since BarButtonItemLink finds its item through
            // BarItemName.
            _BarManager.Items.Add(subItem);

            // Links appear in call order: LoadColumnCustomizationMenu adds the clear entry first.
            _ShowCategories.ItemLinks.Add(new BarButtonItemLink() { BarItemName = subItem.Name });

            // The separator keeps the clear entry apart from the unit entries that follow.
            if (ug == null)
                _ShowCategories.ItemLinks.Add(new BarItemLinkSeparator());
        }        


        #endregion

        #region Private methods

        /// <summary>
        /// All columns start hidden and read-only; categories get FieldName ColumnPrefix plus
        /// NombreWithoutSpaces, so a category whose NombreWithoutSpaces is ColorBase gets
        /// SKUHelper_ColorBase.
        /// </summary>
        private void LoadCategoriesColumns()
        {
            // Name is ColumnPrefix plus the cleaned full field name, so the prefix appears twice
            // in Name while FieldName carries it once.
            CalidadColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Entity_Calidad,
                Name = GetColumnFieldName(ColumnPrefix + Entity_Calidad),
                Header = Entity_Calidad,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String,
            };
            Grid.Columns.Add(CalidadColumn);

            // Boolean columns show their value through an application resource; FindResource
            // throws if the key is absent, which would fail the constructor.
            EsSaldoColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + ES_SALDO_FIELDNAME,
                Name = GetColumnFieldName(ColumnPrefix + ES_SALDO_FIELDNAME),
                Header = Property_EsSaldo,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.Boolean,
                CellTemplate =
                     System.Windows.Application.Current.FindResource("RedonlyCheckEditColumnCellTemplate")
                        as System.Windows.DataTemplate
            };
            Grid.Columns.Add(EsSaldoColumn);

            // SortMode Value sorts Talle by the cell value rather than by its displayed text.
            TalleColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Entity_Talle,
                Name = GetColumnFieldName(ColumnPrefix + Entity_Talle),
                Header = Entity_Talle,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String,
                SortMode = DevExpress.XtraGrid.ColumnSortMode.Value
            };
            Grid.Columns.Add(TalleColumn);

            TemporadaColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Entity_Temporada,
                Name = GetColumnFieldName(ColumnPrefix + Entity_Temporada),
                Header = Entity_Temporada,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String
            };
            Grid.Columns.Add(TemporadaColumn);

            // Narrower than the other columns, 30 against 100.
            TemporadaCodColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Temporada_Codigo,
                Name = GetColumnFieldName(ColumnPrefix + Temporada_Codigo),
                Header = Temporada_Codigo,
                Visible = false,
                MinWidth = 10,
                Width = 30,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String
            };
            Grid.Columns.Add(TemporadaCodColumn);

            ProveedorColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Entity_Proveedor,
                Name = GetColumnFieldName(ColumnPrefix + Entity_Proveedor),
                Header = Entity_Proveedor,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String
            };
            Grid.Columns.Add(ProveedorColumn);
            // When the parameter is off, the column stays hidden and is also removed from the
            // column chooser, so users cannot turn it on themselves.
            if (!PrincipalBase.SKUFilterAllowFilterByProveedorParam)
                ProveedorColumn.Visible = ProveedorColumn.ShowInColumnChooser = false;

            UGColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Entity_UnidadGestion,
                Name = GetColumnFieldName(ColumnPrefix + Entity_UnidadGestion),
                Header = Entity_UnidadGestion,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.String
            };
            Grid.Columns.Add(UGColumn);

            TagOnColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Property_TagOn,
                Name = GetColumnFieldName(ColumnPrefix + Property_TagOn),
                Header = Property_TagOn,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.Boolean,
                CellTemplate =
                     System.Windows.Application.Current.FindResource("RedonlyCheckEditColumnCellTemplate")
                        as System.Windows.DataTemplate
            };
            Grid.Columns.Add(TagOnColumn);

            BloqueadoColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + SKU_Bloqueado,
                Name = GetColumnFieldName(ColumnPrefix + SKU_Bloqueado),
                Header = SKU_Bloqueado,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.Boolean,
                CellTemplate =
                     System.Windows.Application.Current.FindResource("RedonlyCheckEditColumnCellTemplate")
                        as System.Windows.DataTemplate
            };
            Grid.Columns.Add(BloqueadoColumn);

            ImportadoColumn = new GridColumn()
            {
                FieldName = ColumnPrefix + Property_Importado,
                Name = GetColumnFieldName(ColumnPrefix + Property_Importado),
                Header = Property_Importado,
                Visible = false,
                MinWidth = 10,
                Width = 100,
                AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                UnboundType = UnboundColumnType.Boolean,
                CellTemplate =
                     System.Windows.Application.Current.FindResource("RedonlyCheckEditColumnCellTemplate")
                        as System.Windows.DataTemplate
            };
            Grid.Columns.Add(ImportadoColumn);


            // One column per cached category; Tag keeps the category ID and Header shows the
            // unchanged Nombre.
            foreach (CategoriaProducto cp in _Categorias.Values)
            {
                GridColumn column = new GridColumn()
                {
                    FieldName = ColumnPrefix + cp.NombreWithoutSpaces,
                    Name = GetColumnFieldName(ColumnPrefix + cp.NombreWithoutSpaces),
                    Tag = cp.ID,
                    Header = cp.Nombre,
                    Visible = false,
                    MinWidth = 10,
                    Width = 100,
                    AllowEditing = DevExpress.Utils.DefaultBoolean.False,
                    UnboundType = UnboundColumnType.String
                };
                Grid.Columns.Add(column);
            }

            // Called after every column is in place, so the final set of columns is passed to the
            // grid helper.
            GridControlHelper.ReloadTableViewEditableColumnsStyle(_Grid);
        }

        /// <summary>
        /// Looks up by FieldName pattern; a category without a column gives null here and throws,
        /// since nothing checks for it.
        /// </summary>
        public void SetColumnVisibile(CategoriaProducto categoria)
        {
            (Grid.Columns[ColumnPrefix + categoria.NombreWithoutSpaces]).Visible = true;
        }

        /// <summary>
        /// Unlike the single-column setters, a missing category column is skipped instead of
        /// throwing.
        /// </summary>
        public void SetCategoriasColumnsVisibility(bool visible)
        {
            foreach (CategoriaProducto cp in _Categorias.Values)
            {
                GridColumn col = Grid.Columns[ColumnPrefix + cp.NombreWithoutSpaces];
                if (col != null) col.Visible = visible;
            }
        }

        /// <summary>
        /// Changes only whether users can pick category columns from the chooser, not their current
        /// visibility.
        /// </summary>
        public void SetCategoriasColumnsColumnChooserVisibility(bool showInColumnChooser)
        {
            foreach (CategoriaProducto cp in _Categorias.Values)
            {
                GridColumn col = Grid.Columns[ColumnPrefix + cp.NombreWithoutSpaces];
                if (col != null) col.ShowInColumnChooser = showInColumnChooser;
            }
        }

        /// <summary>
        /// The same lookup by ColumnPrefix plus the field constant, repeated by the setters below;
        /// each assumes its column exists and throws on null.
        /// </summary>
        public void SetColumnTalleVisibile()
        {
            (Grid.Columns[ColumnPrefix + Entity_Talle]).Visible = true;
        }

        public void SetColumnTemporadaVisibile()
        {
            (Grid.Columns[ColumnPrefix + Entity_Temporada]).Visible = true;
        }

        public void SetColumnCalidadVisibile()
        {
            (Grid.Columns[ColumnPrefix + Entity_Calidad]).Visible = true;
        }

        public void SetColumnUnidadGestionVisibile()
        {
            (Grid.Columns[ColumnPrefix + Entity_UnidadGestion]).Visible = true;
        }

        public void SetColumnTagOnVisibile()
        {
            (Grid.Columns[ColumnPrefix + Property_TagOn]).Visible = true;
        }

        public void SetColumnBloqueadoVisibile()
        {
            (Grid.Columns[ColumnPrefix + SKU_Bloqueado]).Visible = true;
        }

        public void SetColumnImportadoVisibile()
        {
            (Grid.Columns[ColumnPrefix + Property_Importado]).Visible = true;
        }

        public void SetColumnProveedorVisible()
        {
            (Grid.Columns[ColumnPrefix + Entity_Proveedor]).Visible = true;
        }

        /// <summary>
        /// Carga los submenu items para la seleccion de columnas por unidad de gestion
        /// </summary>
        private void LoadColumnCustomizationMenu()
        {
            // With no submenu or no bar manager, the grid works without the menu and the click
            // handler is never wired.
            if (_ShowCategories != null && _BarManager != null)
            {
                // The clear entry is added first so that it heads the submenu, followed by its
                // separator.
                AddMenuItem(null);

                // Units follow in the order the dictionary enumerates them.
                _UnidadesGestion.Values.ToList().ForEach(x => AddMenuItem(x));
            }            
        }

        /// <summary>
        /// Actualiza la visibilidad de las columnas de acuerdo a la unidad de gestion seleccionada
        /// Sólo foco en las categorias
        /// </summary>
        /// <param name="ug">Unidad de gestion seleccionada</param>
        public void Update(UnidadGestion ug)
        {
            // A null ug leaves this list empty, so the loop hides every category column.
            List<EstructuraUnidadGestion> curEstructuras = new List<EstructuraUnidadGestion>();
            if (ug != null)
                curEstructuras = CommonFacade.GetAllEstructurasUnidadGestionForSKU(ug.GetEntityID(), PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias);

            foreach (CategoriaProducto cp in _Categorias.Values)
            {
                // A category with no matching column gives null and the assignment below throws.
                GridColumn column = Grid.Columns[ColumnPrefix + cp.NombreWithoutSpaces];
                var curEstructura = curEstructuras.Where(x => x.Categoria.Equals(cp));
                // A column is shown when at least one structure of the unit refers to this
                // category through Equals; two matching structures give the same result as one.
                column.Visible = (curEstructura.Count() > 0);
            }
        }

        /// <summary>
        /// Devuelve el nombre de la unidad de gestion dado su id
        /// </summary>
        /// <param name="idUnidadGestion">ID Unidad de gestion</param>
        /// <returns>Nombre de la unidad de gestion</returns>
        public string GetUnidadGestionNombre(long idUnidadGestion)
        {
            // TryGetValue leaves ug null on a missing ID, so an unknown ID falls through to the
            // fixed text.
            UnidadGestion ug = null;
            _UnidadesGestion.TryGetValue(idUnidadGestion, out ug);
            if (ug != null)
                return ug.Nombre;

            // For example, ID 5 with no matching unit in the cache returns N/A rather than
            // throwing.
            return "N/A";
        }


        /// <summary>
        /// Devuelve el nombre del campo de la columna limpiado para usar como la columna
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private string GetColumnFieldName(string fieldName)
        {
            // The result keeps ColumnPrefix in front, so a caller that passes an already prefixed
            // name gets the prefix twice, as the Name values in LoadCategoriesColumns do.
            return ColumnPrefix + fieldName.QuitSpaces_Dots_Dash(); //Quito guiones, espacios y puntos
        }

        #endregion
    }
}
