/*
 * Defines the contract, built on ICasoUso, for a window that lists entities and manages which of
 * them are selected. The selection is read through the untyped SelectedItems list and changed
 * through the add, remove, set, contains and clear members, while GetFilteredItems returns rows as
 * EntitySelectionData, the same type CreateDataFromEntity builds from a single ISTEntity. Button
 * and bar-item handlers cover view, edit, create, remove, close, select and switching among
 * CasoUsoGridView entries, and the Show flags are settable per window. SelectionType enumerates
 * None, Single and Multiple.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Interfaces;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.BaseWindows;

namespace MileLio.Commons.UI.Interfaces
{
    /// <summary>
    /// The two flags tell the receiver whether the object was created or removed; the caller's
    /// WaitCursorHelper is handed over as the last argument.
    /// </summary>
    public delegate void NotifyCallback(Object o, Boolean isCreation, Boolean isRemoval, WaitCursorHelper wait);

    public enum SelectionType
    {
        None, 
        Single,
        Multiple
    }

    public interface IEntitySelectionWindow : ICasoUso
    {
        void Attached();

        bool ShowPopup(Window owner, WaitCursorHelper waitCursor);

        /// <summary>
        /// Exposed with a getter only; the interface offers AddToSelectedItems,
        /// RemoveFromSelectedItems and ClearSelectedItems for changing the selection.
        /// </summary>
        IList SelectedItems { get; }

        void SetSelectedItem(Object CurrentItem);

        void ClearSelectedItems();

        void FocusedRowHandleChanged(object sender, DevExpress.Xpf.Grid.FocusedRowHandleChangedEventArgs e);

        bool GetHasValidationErrors();

        void AddToSelectedItems(Object Item);

        void RemoveFromSelectedItems(Object Item);

        bool ContainsSelectedItems(Object item);

        void RefreshObject(Object item);

        void ClearFilter();

        /// <summary>
        /// Takes the caller's wait cursor and returns a concrete List of EntitySelectionData rather
        /// than the untyped IList used for the selection.
        /// </summary>
        List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait);

        void AfterFilterdItemsSet();

        FrameworkElement ValidationContainer { get; set; }

        void BtnView_Click(object sender, RoutedEventArgs e);
        void BtnEdit_Click(object sender, RoutedEventArgs e);
        void BtnCreate_Click(object sender, RoutedEventArgs e);
        /// <summary>
        /// Unlike the other button handlers, returns a bool, giving the caller the outcome of the
        /// removal.
        /// </summary>
        bool BtnRemove_Click(object sender, RoutedEventArgs e);

        void BPublicView_ItemClick(object sender, ItemClickEventArgs e);
        void BPrivateView_ItemClick(object sender, ItemClickEventArgs e);

        CasoUsoGridView SelectedCasoUsoGridView { get; set; }

        /// <summary>
        /// ObservableCollection raises change notifications, so UI bound to it sees views that are
        /// added or removed.
        /// </summary>
        ObservableCollection<CasoUsoGridView> ListaObsCasoUsoGridView { get; set; }

        void SetManinGridForCasosUsoGridView(GridControl mainGrid);

        void NewView_ItemClick(object sender, ItemClickEventArgs e);
        void BRemoveView_ItemClick(object sender, ItemClickEventArgs e);
        void CmbView_SelectedIndexChanged(object sender, RoutedEventArgs e);
        void BPublicView_Loaded(object sender, RoutedEventArgs e);
        void BPrivateView_Loaded(object sender, RoutedEventArgs e);
        void BNewView_Loaded(object sender, RoutedEventArgs e);
        void BRemoveView_Loaded(object sender, RoutedEventArgs e);
        void LookUpEditExtended_Loaded(object sender, RoutedEventArgs e);
        void BtnClose_Click(object sender, RoutedEventArgs e);
        void BtnSelect_Click(object sender, RoutedEventArgs e);

        EntitySelectionData CreateDataFromEntity(ISTEntity entity);

        /// <summary>
        /// Returns a bool for the outcome and takes the wait cursor, mirroring the removal button
        /// handler's bool result.
        /// </summary>
        bool DeleteEntity(EntitySelectionData entity, WaitCursorHelper wait);

        void SetTitleElementVisibility();

        Type SelectionEntityType { get; }

        bool ShowEditEntityControl { get; set; }

        bool ShowNewEntityControl { get; set; }

        bool ShowRemoveButton { get; set; }

        bool ShowViewFichaControl { get; set; }

        bool ShowClearButton { get; set; }

        /// <summary>
        /// Nullable, so an implementation can report no TipoReporte at all.
        /// </summary>
        TipoReporte? ReportType { get; }

        string MakeTitle();

        /// <summary>
        /// Both this and EntityEdited receive the entity together with its EntitySelectionData row
        /// and the caller's wait cursor.
        /// </summary>
        void EntityCreated(ISTEntity entity, EntitySelectionData data, WaitCursorHelper wait);

        void EntityEdited(ISTEntity entity, EntitySelectionData data, WaitCursorHelper wait);
    }
}
