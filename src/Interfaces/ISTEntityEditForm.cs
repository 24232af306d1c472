/*
 * Contract for a form that saves or deletes an entity, exposes its delete Button and the elements
 * to focus and validate, and offers Select, returning a bool, for an ISTEntity.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.UI.Interfaces
{
    public interface ISTEntityEditForm
    {
        void SaveEntity();

        Button DeleteButton { get; }

        List<FrameworkElement> ControlsToFocus { get; }

        List<FrameworkElement> ValidationElements { get; }

        void DeleteEntity();

        bool Select(ISTEntity entity);
    }
}
