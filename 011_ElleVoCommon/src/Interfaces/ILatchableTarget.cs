/*
 * A target that also reports whether it can be latched.
 */
namespace ElleVo.Common.Interfaces
{
    public interface ILatchableTarget : ITarget
    {
        bool IsLatchable { get; }
    }
}
