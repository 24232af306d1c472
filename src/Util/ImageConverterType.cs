/*
 * Three explicitly numbered members; the default value 0 is DEFAULT_IMAGE_IF_EMPTY.
 */
namespace MileLio.Commons.UI.Util
{
    public enum ImageConverterType
    {
        DEFAULT_IMAGE_IF_EMPTY = 0,
        NO_IMAGE_IF_EMPTY = 1,
        EMPTY_USER_IMAGE = 2
    }
}
