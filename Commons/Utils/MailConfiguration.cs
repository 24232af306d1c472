namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The settings of the mail server that the program sends mail through; the program sets it
    /// when it starts.
    /// </summary>
    public class MailConfiguration
    {
    }
}
