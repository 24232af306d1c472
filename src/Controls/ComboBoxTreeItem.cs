/*
 * Builds one top-level entry of a tree-shaped combo box from any source object. It reads the
 * entry's label, enabled state, visibility and children by reflection on the property names it is
 * given. Children that pass the filter become sub-items built with the second-level paths.
 */
using MileLio.Commons.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;

namespace MileLio.Commons.UI.Controls
{
  public class ComboBoxTreeItem : IComboBoxItreeItem
  {
    public object Source { get; set; }
    public string Display { get; set; }
    public List<ComboBoxTreeSubItem> Items { get; set; }
    public bool IsEnabled { get; set; }
    public bool Visible { get; set; }

    #region constructor

    /// <summary>
    /// The item paths apply to this level; subitem paths go to each child, while the filter,
    /// visible and enabled paths serve both levels.
    /// </summary>
    public ComboBoxTreeItem(CompositeCollection compCollection, object source, string itemDisplayPath, string subitemDisplayPath,
      string itemDisplayMember, string subitemDisplayMember, string itemsPath, string subitemsPath,
      int firstLevelEnabled, EventHandler<FilterItemEventArgs> filterItem,
      string visiblePath, string enabledPath)
    {
      // Only zero enables the item; 1 starts it disabled, and the enabled property below can turn
      // it off but never back on.
      IsEnabled = firstLevelEnabled == 0;
      Source = source;
      Items = new List<ComboBoxTreeSubItem>();

      if (!StringUtils.IsNullOrWhiteSpace(enabledPath))
      {
        // A missing property is ignored, while a found one must hold a bool or the cast throws.
        PropertyInfo prop = Source.GetType().GetProperty(enabledPath);

        if (prop != null)
        {
          bool hability = (bool)prop.GetValue(source, null);
          if (!hability)
            IsEnabled = false;
        }
      }
      if (!string.IsNullOrEmpty(itemDisplayPath))
      {
        PropertyInfo displayProp = Source.GetType().GetProperty(itemDisplayPath);
        if (displayProp == null)
          throw new ArgumentException("No se encontró la propiedad " + itemDisplayPath + " en el tipo " + source.GetType().FullName);
        object displayValue = displayProp.GetValue(Source, null);
        // With path Owner and member Name, the label is source.Owner.Name.ToString().
        if (string.IsNullOrEmpty(itemDisplayMember))
          Display = displayValue.ToString();
        else
        {
          PropertyInfo memberProp = displayValue.GetType().GetProperty(itemDisplayMember);
          if (memberProp == null)
            throw new ArgumentException("No se encontró la propiedad " + itemDisplayMember + " en el tipo " + displayValue.GetType().FullName);
          Display = memberProp.GetValue(displayValue, null).ToString();
        }
      }
      else
      {
        Display = source.ToString();
      }
      if (!string.IsNullOrEmpty(itemsPath))
      {
        // A missing property, or a value that is not enumerable, leaves Items empty.
        PropertyInfo itemsProp = Source.GetType().GetProperty(itemsPath);
        if (itemsProp != null)
        {
          if (itemsProp.GetValue(source, null) is System.Collections.IEnumerable children)
          {
            foreach (object child in children)
            {
              // Each child gets fresh arguments, so one filter decision cannot carry over to the
              // next.
              FilterItemEventArgs args = new FilterItemEventArgs();
              if (filterItem != null)
                filterItem(child, args);
              if (args.Accepted)
                Items.Add(new ComboBoxTreeSubItem(compCollection, child, subitemDisplayPath, subitemDisplayMember, subitemsPath, firstLevelEnabled, 1, filterItem, visiblePath, enabledPath));
            }
          }
        }
      }
      // If the path is given but the property is absent, Visible keeps its default of false.
      if (!StringUtils.IsNullOrWhiteSpace(visiblePath))
      {
        PropertyInfo prop = Source.GetType().GetProperty(visiblePath);

        if (prop != null)
          Visible = (bool)prop.GetValue(source, null);
      }
      else Visible = true;
      // The item joins the collection only after its label, state and children are set.
      compCollection.Add(this);
    }

    #endregion constructor

    public override string ToString()
    {
      return Display;
    }

  }
}
