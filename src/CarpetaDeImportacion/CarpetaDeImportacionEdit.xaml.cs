/*
 * Edit form for an import folder, built on the generic entity edit form. An existing folder is
 * loaded by ID and may be deleted. A new one starts with today's opening date and the state
 * "Abierta" and cannot be deleted. Saving and deleting both act on the folder held in Actual
 * through the facade and the form's query helper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.CarpetaDeImportacion
{
    /// <summary>
    /// Edits an import folder: number, DUA, description, state, dates, exchange rate and
    /// nationalization ratio. A new folder opens today.
    /// </summary>
    public partial class CarpetaDeImportacionEdit : EntityEditForm<CarpetaImportacion>
    {
        /// <summary>
        /// The state choices offered. NewItem gives a new folder the first of them, so its string
        /// there must stay spelled exactly like this entry.
        /// </summary>
        public List<string> Estados { get; } = new List<string> { "Abierta", "Cerrada" };

        public CarpetaDeImportacionEdit(IIPointApp app)
            : base(app)
        {
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        protected override CarpetaImportacion RetrieveSelectedEntity(long id)
        {
            // CanDelete is set both here and in NewItem, so whichever ran last decides whether
            // deleting is offered: true for a stored folder, false for a new one.
            CanDelete = true;
            return Facade.GetObjectByID<CarpetaImportacion>(id, _QueryHelper);
        }

        protected override CarpetaImportacion NewItem(WaitCursorHelper wait)
        {
            CanDelete = false;
            // DateTime.Today has no time part, so the opening date of a new folder is midnight of
            // the current day.
            return new CarpetaImportacion { FechaApertura = DateTime.Today, Estado = "Abierta" };
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            Facade.SaveCarpetaImportacion(Actual, _QueryHelper);
        }

        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            // Deletes by Actual.ID alone, so the ID of the loaded folder is all that reaches the
            // facade.
            Facade.EliminarCarpetaImportacion(Actual.ID, _QueryHelper);
        }

        protected override Button DeleteButton
        {
            get { return BtnDelete; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement> { TxtNumeroCarpeta }; }
        }
    }
}
