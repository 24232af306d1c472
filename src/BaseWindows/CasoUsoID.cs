namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Identifies the use case an application object was created for; null when it was created
    /// for none.
    /// </summary>
    public class CasoUsoID
    {
    }
}
