/*
 * Provides the placeholder entry of the tree combo box, labelled from resource strings for the
 * Empty or All option, starting enabled and visible, with Source and Items left null.
 */
using System.Collections.Generic;

namespace MileLio.Commons.UI.Controls
{
  public class ComboBoxTreeNullItem : IComboBoxItreeItem
  {
    public object Source { get; set; }
    public string Display { get; set; }
    public List<ComboBoxTreeSubItem> Items { get; set; }
    public bool IsEnabled { get; set; }
    public bool Visible { get; set; }

    public override string ToString()
    {
      return Display;
    }
    #region constructor

    /// <summary>
    /// Any other enum value leaves Display null, so ToString returns null.
    /// </summary>
    public ComboBoxTreeNullItem(ComboBoxTree.NullItemEnum nullItem)
    {
      switch (nullItem)
      {
        case ComboBoxTree.NullItemEnum.Empty:
          Display = UI.Properties.ControlsLabels.NullItemEnum_Empty;
          break;

        case ComboBoxTree.NullItemEnum.All:
          Display = UI.Properties.ControlsLabels.NullItemEnum_All;
          break;
      }
      IsEnabled = true;
      Visible = true;
    }

    #endregion constructor
  }
}
