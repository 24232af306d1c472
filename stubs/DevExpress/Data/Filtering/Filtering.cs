// Stand-in for the DevExpress suite (DevExpress.Data.Filtering): written from the callers in src/.
namespace DevExpress.Data.Filtering
{
    /// <summary>A filter criterion; src/ only reads it back as text.</summary>
    public class CriteriaOperator
    {
    }

    public enum FilterCondition
    {
        Contains
    }
}
