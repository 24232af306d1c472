using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// A search screen for entities of type T. Its view holds an EntitySelection control, which
    /// shows the rows that GetFilteredItems returns and calls back here for every action. In
    /// Single and Multiple mode the screen ends by selecting rows, which SelectedItem and
    /// SelectedItems then hold.
    /// </summary>
    public class EntitySelectionWindow<T> : CasoUso, IEntitySelectionWindow where T : ISTEntity, new()
    {
        private readonly List<EntitySelectionData> _selectedItems = new List<EntitySelectionData>();
        private EntitySelection _selectionControl;
        private bool _allowEdit;

        public EntitySelectionWindow()
        {
        }

        public EntitySelectionWindow(IIPointApp app, SelectionType mode)
            : base(app)
        {
            SelectionMode = mode;
            AllowEdit = true;
            // The view's EntitySelection exists once the derived constructor has loaded the XAML.
            Initialized += (a, b) =>
            {
                try
                {
                    AttachSelectionControl();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this);
                }
            };
        }

        #region Configuration

        public SelectionType SelectionMode { get; private set; }

        public Type SelectionEntityType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Shows or hides the edit and create actions together; each can still be set on its own
        /// afterwards.
        /// </summary>
        public bool AllowEdit
        {
            get { return _allowEdit; }
            set
            {
                _allowEdit = value;
                ShowEditEntityControl = value;
                ShowNewEntityControl = value;
            }
        }

        public bool ShowEditEntityControl { get; set; }

        public bool ShowNewEntityControl { get; set; }

        public bool ShowRemoveButton { get; set; }

        public bool ShowViewFichaControl { get; set; }

        public bool ShowClearButton { get; set; }

        /// <summary>
        /// When true, a single selection also opens the chosen entity for viewing.
        /// </summary>
        public bool DoViewOnSelect { get; set; }

        /// <summary>
        /// Null: the screen has no report type.
        /// </summary>
        public virtual TipoReporte? ReportType
        {
            get { return null; }
        }

        public FrameworkElement ValidationContainer { get; set; }

        /// <summary>
        /// The EntitySelection control of the view.
        /// </summary>
        public EntitySelection SelectionControl
        {
            get
            {
                if (_selectionControl == null)
                    AttachSelectionControl();
                return _selectionControl;
            }
        }

        private void AttachSelectionControl()
        {
            if (_selectionControl != null)
                return;

            _selectionControl = FindSelectionControl(this);
            if (_selectionControl == null)
                return;

            _selectionControl.BrowserController = this;
            _selectionControl.SelectionMode = SelectionMode;
            ApplyTitle();
        }

        private static EntitySelection FindSelectionControl(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                EntitySelection found = child as EntitySelection;
                if (found != null)
                    return found;

                DependencyObject element = child as DependencyObject;
                if (element != null)
                {
                    found = FindSelectionControl(element);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return _selectionControl != null ? _selectionControl.ContentTitle : null; }
        }

        /// <summary>
        /// The view's Title when it gives one; else the title names the entity type, and in None
        /// mode, where the screen only browses, it is the plain selection one.
        /// </summary>
        public virtual string MakeTitle()
        {
            if (!string.IsNullOrEmpty(Title))
                return Title;
            if (SelectionMode == SelectionType.None)
                return Properties.Labels.EntitySelectionWindow_NoneType_Title;
            return string.Format(Properties.Labels.EntitySelectionWindow_Title, typeof(T).Name);
        }

        private void ApplyTitle()
        {
            Titulo = MakeTitle();
            if (_selectionControl != null)
                _selectionControl.ScreenTitle = Titulo;
        }

        #endregion

        #region Search

        /// <summary>
        /// Each returned EntitySelectionData is a row of the grid.
        /// </summary>
        public virtual List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        public virtual void AfterFilterdItemsSet()
        {
        }

        /// <summary>
        /// Resets the filter fields of the screen.
        /// </summary>
        public virtual void ClearFilter()
        {
        }

        public virtual bool GetHasValidationErrors()
        {
            return ValidationContainer != null && ValidationService.GetHasValidationError(ValidationContainer);
        }

        /// <summary>
        /// Runs the search as the search button does; with focusGrid the grid takes the focus
        /// afterwards. Before the grid is loaded the search waits for it.
        /// </summary>
        public void ExecuteSearch(WaitCursorHelper wait = null, bool focusGrid = true)
        {
            EntitySelection selection = SelectionControl;
            if (selection == null)
                return;

            selection.DoSearch(wait);
            if (focusGrid && selection.GridData != null)
                selection.GridData.View.Focus();
        }

        public void RefreshGridData()
        {
            EntitySelection selection = SelectionControl;
            if (selection != null && selection.GridData != null)
                selection.GridData.RefreshData();
        }

        /// <summary>
        /// Empties the grid and the selection.
        /// </summary>
        public void ClearFilteredItems()
        {
            EntitySelection selection = SelectionControl;
            if (selection != null)
                selection.SetFilteredItems(null);
            ClearSelectedItems();
        }

        public virtual EntitySelectionData CreateDataFromEntity(ISTEntity entity)
        {
            throw new NotImplementedException("Método virtual obligatorio");
        }

        /// <summary>
        /// Reloads the entity from the database before its row is rebuilt.
        /// </summary>
        public void RefreshObject(object item)
        {
            if (item is T)
                Facade.Refresh((T)item, _QueryHelper);
        }

        public virtual void EntityCreated(ISTEntity entity, EntitySelectionData data, WaitCursorHelper wait)
        {
        }

        public virtual void EntityEdited(ISTEntity entity, EntitySelectionData data, WaitCursorHelper wait)
        {
        }

        public virtual void FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
        }

        #endregion

        #region Selection

        /// <summary>
        /// The focused row, or the chosen one once the screen ended with a selection.
        /// </summary>
        public EntitySelectionData<T> SelectedItem { get; private set; }

        public IList SelectedItems
        {
            get { return _selectedItems; }
        }

        public List<EntitySelectionData<T>> SelectedItemsList
        {
            get { return _selectedItems.OfType<EntitySelectionData<T>>().ToList(); }
        }

        public void SetSelectedItem(object currentItem)
        {
            SelectedItem = currentItem as EntitySelectionData<T>;
        }

        public void AddToSelectedItems(object item)
        {
            EntitySelectionData data = item as EntitySelectionData;
            if (data == null || _selectedItems.Contains(data))
                return;

            data.IsMultiSelected = true;
            _selectedItems.Add(data);
        }

        public void RemoveFromSelectedItems(object item)
        {
            EntitySelectionData data = item as EntitySelectionData;
            if (data == null)
                return;

            data.IsMultiSelected = false;
            _selectedItems.Remove(data);
        }

        public bool ContainsSelectedItems(object item)
        {
            EntitySelectionData data = item as EntitySelectionData;
            return data != null && _selectedItems.Contains(data);
        }

        public void ClearSelectedItems()
        {
            foreach (EntitySelectionData data in _selectedItems)
                data.IsMultiSelected = false;
            _selectedItems.Clear();
        }

        /// <summary>
        /// Called with the chosen rows when the screen ends with a selection.
        /// </summary>
        protected virtual void OnSelect(List<EntitySelectionData<T>> items)
        {
            CasoResult = true;
        }

        /// <summary>
        /// Single mode takes the focused row; Multiple mode takes the checked rows. Nothing chosen
        /// leaves the screen open.
        /// </summary>
        public void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper wait = WaitCursor())
            {
                if (SelectionMode == SelectionType.Single)
                {
                    SetSelectedItem(SelectionControl.GridData.GetFocusedRow());
                    ClearSelectedItems();
                    if (SelectedItem != null)
                        _selectedItems.Add(SelectedItem);
                }

                List<EntitySelectionData<T>> items = SelectedItemsList;
                if (items.Count == 0)
                    return;

                OnSelect(items);

                if (DoViewOnSelect && SelectionMode == SelectionType.Single)
                    ViewEntity(SelectedItem.ID, wait);

                if (IsPopup)
                    Close(wait);
            }
        }

        public void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper wait = WaitCursor())
            {
                Close(wait);
            }
        }

        /// <summary>
        /// Host hook for a screen docked in the main window: it is about to be shown.
        /// </summary>
        public void Attached()
        {
            EntitySelection selection = SelectionControl;
            ApplyTitle();
            if (selection != null)
                selection.Opened();
        }

        #endregion

        #region View, edit, create and remove

        public virtual EntityEditForm NewEditForm()
        {
            return App.NewEditForm<T>();
        }

        /// <summary>
        /// Opens the edit form for the entity with that ID, or for a new one when id is null; the
        /// grid follows the changes the form reports.
        /// </summary>
        protected virtual void ShowEditForm(long? id, WaitCursorHelper wait)
        {
            EntityEditForm form = NewEditForm();
            if (form == null)
                return;

            if (form.Select<T>(id, wait))
                form.ShowForm(SelectionControl.Update, this, IsPopup, wait);
        }

        private void ViewEntity(long id, WaitCursorHelper wait)
        {
            CasoUso view = App.NewViewForm<T>(id);
            if (view != null)
                view.ShowPopup(ContainerWindow, wait);
        }

        private EntitySelectionData FocusedRow
        {
            get
            {
                EntitySelection selection = SelectionControl;
                if (selection == null || selection.GridData == null)
                    return null;
                return selection.GridData.GetFocusedRow() as EntitySelectionData;
            }
        }

        public void BtnView_Click(object sender, RoutedEventArgs e)
        {
            EntitySelectionData row = FocusedRow;
            if (row == null)
                return;

            using (WaitCursorHelper wait = WaitCursor())
            {
                ViewEntity(row.ID, wait);
            }
        }

        public void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            EntitySelectionData row = FocusedRow;
            if (row == null)
                return;

            using (WaitCursorHelper wait = WaitCursor())
            {
                ShowEditForm(row.ID, wait);
            }
        }

        public void BtnCreate_Click(object sender, RoutedEventArgs e)
        {
            using (WaitCursorHelper wait = WaitCursor())
            {
                ShowEditForm(null, wait);
            }
        }

        /// <summary>Shows the whole text of the clicked cell (the link of a long-text column's cell).</summary>
        protected void TextColumnViewText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string texto = ((sender as FrameworkContentElement)?.DataContext as EditGridCellData)?.Value as string;
                if (string.IsNullOrWhiteSpace(texto))
                    return;

                MessageHandler.ShowInformationMessage(ContainerWindow, texto);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Asks for confirmation, deletes the focused row's entity and drops the row; returns
        /// whether it was removed.
        /// </summary>
        public bool BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            EntitySelectionData row = FocusedRow;
            if (row == null)
                return false;

            using (WaitCursorHelper wait = WaitCursor())
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "¿Desea eliminar el registro seleccionado?", wait))
                    return false;

                if (!DeleteEntity(row, wait))
                    return false;

                RemoveFromSelectedItems(row);
                IList items = SelectionControl.ItemsSource;
                if (items != null)
                    items.Remove(row);
                return true;
            }
        }

        /// <summary>
        /// Deletes the row's entity through the facade; returns whether it was deleted.
        /// </summary>
        public virtual bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait)
        {
            if (entity == null)
                return false;

            T toDelete = Facade.GetObjectByID<T>(entity.ID, _QueryHelper);
            if (toDelete == null)
                return false;

            Facade.DeleteObject(toDelete, _QueryHelper);
            return true;
        }

        #endregion
    }
}
