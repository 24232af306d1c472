/*
 * Event data carrying the newly selected UnidadGestion after a change.
 */
using MileLio.Entities;
using System;

namespace MileLio.Commons.UI.Controls
{
  public class UnidadGestionChangedEventArgs : EventArgs
  {
    public UnidadGestion NewValue { get; set; }
  }
}
