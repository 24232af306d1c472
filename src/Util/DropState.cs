/*
 * Numbering starts at 1, so default(DropState), value 0, matches neither member.
 */
namespace MileLio.Commons.UI.Util
{
    public enum DropState
    {
        CanDrop = 1,
        CannotDrop = 2
    }
}
