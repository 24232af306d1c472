/*
 * Declares two enums: three states numbered implicitly from 0, and EXPANDED = 0 with COLLAPSED
 * therefore taking 1.
 */
using System.Windows.Controls;
using MileLio.Entities;
using MileLio.Commons.UI.ValidationRules;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.BaseWindows
{
    public enum EditState
    {
        Browsing,
        Updating,
        Inserting
    }

    public enum ExpanderAction
    {
        EXPANDED = 0,      // Expandido
        COLLAPSED     // No expandido
    }
}
