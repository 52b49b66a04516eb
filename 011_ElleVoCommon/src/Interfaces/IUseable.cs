/*
 * A settable flag that says whether the item is in use.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IUseable
    {
        bool IsUsed { get; set; }
    }
}
