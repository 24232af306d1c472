/*
 * Enum inside a region, its two members explicitly numbered 0 and 1.
 */
using MileLio.Commons.Utils;


namespace MileLio.Commons.UI.Misc
{
    #region Tipos de Datos Visuales
   
    public enum TipoConsultaSerieLote
    {
        UTILIZADOS = 0,
        DISPONIBLES = 1
    }
    #endregion
}
