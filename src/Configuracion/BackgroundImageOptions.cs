/*
 * Enum with two explicitly numbered members, 0 and 1; C# permits the trailing comma after the
 * last.
 */
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using System.Windows;

namespace MileLio.Commons.UI.Configuracion
{
    public enum BackgroundImageOptions
    {
        STREACH_NONE = 0,
        STREACH_UNIFORM = 1,
    }
}
