namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Names of the containers under which the files attached to each kind of entity are kept.
    /// </summary>
    public static class FileContainers
    {
        public const string ClienteFinalRetail = "ClienteFinalRetail";
    }
}
