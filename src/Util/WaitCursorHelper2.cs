/*
 * Declares an internal class that has no members, fields or methods.
 */
using DevExpress.Xpf.Core;
using System.Device.Location;
using System.Windows;
using System.Windows.Interop;

namespace MileLio.Commons.UI.Util
{
    internal class WaitCursorHelper2
    {
    }
}
