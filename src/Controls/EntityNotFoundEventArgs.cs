/*
 * Event data carrying the source object and a settable Handled flag.
 */
using System;

namespace MileLio.Commons.UI.Controls
{
	public class EntityNotFoundEventArgs : EventArgs
	{
		public bool Handled { get; set; }
		public object Source { get; private set; }
		public EntityNotFoundEventArgs(object source)
		{
			this.Source = source;
		}
	}
}
