// Stand-in for the DevExpress suite (DevExpress.Utils): written from the callers in src/.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
