/*
 * Turns a missing long into zero through an extension method.
 */
namespace MileLio.Commons.Utils
{
    public static class NullableUtils
    {
        public static long CeroIfNull(this long? value)
        {
            return value ?? 0;
        }
    }
}
