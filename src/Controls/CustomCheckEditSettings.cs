/*
 * Extends the grid's check-box editor settings so that each check box it sets up is enabled only
 * when editing is allowed. It checks the owning column's setting first and falls back to the grid
 * view's setting. Any exception goes to the shared handler instead of escaping the editor setup.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Utils;
using System;

namespace MileLio.Commons.UI.Controls
{
		public class CustomCheckEditSettings : DevExpress.Xpf.Editors.Settings.CheckEditSettings
		{
				protected override void AssignToEditCore(DevExpress.Xpf.Editors.IBaseEdit edit)
				{
						try
						{
								base.AssignToEditCore(edit);
								CheckEdit checkEdit = edit as CheckEdit;
								if (checkEdit == null)
												return;

								GridColumn column = this.Parent as GridColumn;
								if (column != null)
								{
										GridControl grid = column.Parent as GridControl;
										if (grid != null)
										{
												// The column setting wins when it is explicit: True
												// enables and False disables. Only Default falls
												// back to the view, so AllowEditing=Default on an
												// editable view gives true.
												bool isAllowEditing = (column.AllowEditing != DevExpress.Utils.DefaultBoolean.Default) ?
														(column.AllowEditing != DevExpress.Utils.DefaultBoolean.True ? false : true) :
														grid.View.AllowEditing;

												checkEdit.IsEnabled = isAllowEditing;

										}
								}
						}
						catch (Exception ex)
						{
								ExceptionHandler.HandleException(ex, this);
						}
				}

		}
}
