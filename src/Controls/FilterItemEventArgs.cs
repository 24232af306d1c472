/*
 * Filter event data whose Accepted flag defaults to true.
 */
using System;

namespace MileLio.Commons.UI.Controls
{
	public class FilterItemEventArgs : EventArgs
	{

		public FilterItemEventArgs()
		{
			Accepted = true;
		}

		public bool Accepted { get; set; }
	}
}
