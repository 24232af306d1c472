/*
 * Contract, extending ICasoUso, for a screen with new, edit, delete, save, cancel and close
 * actions over a list of items. WindowStateChanged receives the EditState values Browsing,
 * Updating and Inserting, and SaveISTEntity and DeleteISTEntity take the ISTEntity plus the
 * caller's wait cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Interfaces
{
    public interface IMantenimientoBasico : ICasoUso
    {
        event EventHandler GridLoaded;

        void ReInitializeMto();

        void Close_Click(object sender, RoutedEventArgs e);
        void Save_Click(object sender, RoutedEventArgs e);
        void Cancel_Click(object sender, RoutedEventArgs e);
        void BarNewItemClicked();
        void BarEditItemClicked();
        void BarDeleteItemClicked();
        void UpdateControls();

        void WindowStateChanged(EditState state);

        void ActualChanged();

        /// <summary>
        /// Untyped IList, so the element type is not fixed by the contract.
        /// </summary>
        IList GetItemsList();

        void RowSelected();

        void EnableControl(Control c, Boolean b);

        /// <summary>
        /// Both this and NewItemCopy return object, leaving the concrete type to the
        /// implementation.
        /// </summary>
        Object NewItem();

        Object NewItemCopy();

        bool IsModificationControlEnabled { get; set; }

        bool IsModified { get; set; }

        QueryHelper _QueryHelper { get; }

        void DeleteISTEntity(ISTEntity entity, WaitCursorHelper wait);

        void SaveISTEntity(ISTEntity entity, WaitCursorHelper wait);

        Type SelectionEntityType { get; }

        /// <summary>
        /// Lowercase name as declared; exposes the MtoBasicoControl through a getter only.
        /// </summary>
        MtoBasicoControl control { get; }
    }

}
