// Stand-in for the DevExpress suite (DevExpress.XtraEditors.DXErrorProvider): written from the callers in src/.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType
    {
        Critical
    }
}
